/*
 * Listens to a Button click or, when there is no Button, to Toggle changes. Both lead to
 * PlaySound. The subscription is kept in a collector and disconnected on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonSound : MonoBehaviour
{
	private ConnectionCollector connections = new ConnectionCollector();

	public string soundName;

	private void Start()
	{
		Button component = GetComponent<Button>();
		if (component != null)
		{
			// The return stops a Toggle on the same object from being subscribed as well.
			ZergEngineTools.ClickStream(component).Listen(PlaySound).AddTo(connections);
			return;
		}
		Toggle component2 = GetComponent<Toggle>();
		if (component2 != null)
		{
			ZergEngineTools.ToggleStream(component2).Listen(PlaySound).AddTo(connections);
		}

	}

	private void PlaySound()
	{
		PlaySound(val: true);
	}

	private void PlaySound(bool val)
	{
	}

	private void OnDestroy()
	{
		connections.DisconnectAll();
	}
}
