using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Clicks and toggles of UI controls as streams. A click stream given a sound name plays it as a
/// UI sound on each click it passes on.
/// </summary>
public static class ZergEngineTools
{
	public static IEmptyStream ClickStream(this Button button, string sound = null)
	{
		return new AnonymousEmptyStream(action =>
		{
			UnityAction onClick = () =>
			{
				if (!string.IsNullOrEmpty(sound))
					SoundManager.PlaySoundUI(sound);
				action();
			};
			button.onClick.AddListener(onClick);
			return new DisposableAction(() => button.onClick.RemoveListener(onClick));
		});
	}

	/// <summary>
	/// Each click on the toggle, whichever way it turns it.
	/// </summary>
	public static IEmptyStream ClickStream(this Toggle toggle, string sound = null)
	{
		return new AnonymousEmptyStream(action => toggle.ToggleStream().Listen(_ =>
		{
			if (!string.IsNullOrEmpty(sound))
				SoundManager.PlaySoundUI(sound);
			action();
		}));
	}

	public static IEmptyStream ClickStreamTap(this Button button)
	{
		return button.ClickStream("TapButton");
	}

	public static IDisposable BindClick(this Button button, Action action)
	{
		return button.ClickStream().Listen(action);
	}

	/// <summary>
	/// Clicks on any UI object without a button of its own (an icon, a panel).
	/// </summary>
	public static IDisposable BindClick(this Component component, Action action)
	{
		return component.gameObject.GetOrAddComponent<ClickCatcher>().click.Listen(action);
	}

	/// <summary>
	/// Calls the action on each pointer press on the trigger's object.
	/// </summary>
	public static IDisposable OnPointerDown(this EventTrigger trigger, Action action)
	{
		var entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };
		entry.callback.AddListener(_ => action());
		trigger.triggers.Add(entry);
		return new DisposableAction(() => trigger.triggers.Remove(entry));
	}

	/// <summary>
	/// Each change of the toggle, with its new state.
	/// </summary>
	public static IStream<bool> ToggleStream(this Toggle toggle)
	{
		return new StreamAPI.AnonymousStream<bool>(action =>
		{
			UnityAction<bool> onChange = val => action(val);
			toggle.onValueChanged.AddListener(onChange);
			return new DisposableAction(() => toggle.onValueChanged.RemoveListener(onChange));
		});
	}
}
