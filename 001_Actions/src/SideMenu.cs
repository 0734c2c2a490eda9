/*
 * Drives a side menu of tabbed screens. Show toggles the object and rebuilds one tab per visible
 * category from a prefab. A shared currentTab cell decides which child MenuScreen is shown. Tab
 * clicks write that cell, and every tab and menu binding reads it. Calling Show with no categories
 * hides all screens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SideMenu : MonoBehaviour
{
    public AbstractGrid tabsView;
    public List<MenuScreen> menus;
    public Cell<MenuCategory> currentTab;
    public ConnectionCollector collect = new ConnectionCollector();

    public void Awake()
    {
        menus = GetComponentsInChildren<MenuScreen>(true).ToList();
    }

    public void Reset()
    {
        foreach (var menu in menus)
        {
            menu.Reset();
        }
    }

    public void Show(bool state, IEnumerable<MenuCategory> visibleCategories = null)
    {
        gameObject.SetActive(state);

        collect.DisconnectAll();
        if (visibleCategories != null)
        {
            var availableCategories = visibleCategories.ToList();
            // The previous tab is kept while it is still visible; otherwise a fresh cell starts on
            // the first category, and First throws when the list is empty.
            if (currentTab == null || !visibleCategories.Contains(currentTab.value))
            {
                currentTab = new Cell<MenuCategory>();
                currentTab.value = availableCategories.First();
            }
            
            tabsView.Link(availableCategories, "Prefabs/UI/SideMenuTab",
                (info, o) =>
                {
                    var actualInfo = (MenuCategory) Enum.Parse(typeof(MenuCategory), info.ToString());
                    var actualView = o.GetComponent<SideMenuTab>();
                    actualView.activeText.text = actualInfo.ToString();
                    actualView.diactiveText.text = actualInfo.ToString();
                    actualView.connections.Add(actualView.button.ClickStream("TapButton").Listen(() => { currentTab.value = actualInfo; }));
                    actualView.connections.Add(currentTab.Bind(val =>
                    {
                        // The selected tab's button is disabled, and SetState receives false for
                        // it.
                        actualView.button.interactable = !(val == actualInfo);
                        actualView.SetState(actualView.button.interactable);
                    }));
                });

            collect.Add(currentTab.Bind(val =>
            {
                foreach (var menu in menus)
                {
                    // A screen shows only when Show was called with true and its category is the
                    // current tab.
                    menu.Show(state && menu.category == val, string.Empty);
                }
            }));
        }
        else
        {
            foreach (var menu in menus)
            {
                menu.Show(false, string.Empty);
            }
        }
    }
}
