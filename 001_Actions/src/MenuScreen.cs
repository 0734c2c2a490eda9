/*
 * Base class for menu screens. Show turns the object on or off and drops the connections collected
 * while it was last shown, so subclasses can add per-show subscriptions to collector.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MenuScreen : InstanceBehaviour
{
	public MenuCategory category;
	public CanvasGroup canvas;
	public Stream<MenuState> selection = new Stream<MenuState>();
	public List<MenuScreen> submenus = new List<MenuScreen>();
	public List<MenuCategory> sideMenuTabs = new List<MenuCategory>();
	public ConnectionCollector collector = new ConnectionCollector();

	public virtual void Awake()
	{
		// GetComponentsInChildren includes this object itself, so submenus contains the screen
		// too.
		submenus = GetComponentsInChildren<MenuScreen>(true).ToList();
		canvas = gameObject.GetOrAddComponent<CanvasGroup>();
	}

	public virtual void Show(bool state, string id = "")
	{
		collector.DisconnectAll();
		gameObject.SetActive(state);
	}

	public virtual void Select(string target)
	{
		// When no submenu has the target name, submenu is null and the next line throws.
		var submenu = submenus.FirstOrDefault(val => val.name == target);
		submenu.Show(true);
	}

	void OnDestroy()
	{
		collector.DisconnectAll();
	}

	public virtual void Reset()
	{
	}
}
