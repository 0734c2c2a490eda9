using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows UI objects and fills texts, directly or following cells.
/// </summary>
public static class ReactiveUI
{
	/// <summary>
	/// Does nothing for a missing object, and leaves one already in that state alone.
	/// </summary>
	public static void SetActiveSafe(this GameObject obj, bool active)
	{
		if (obj == null)
			return;
		if (obj.activeSelf != active)
			obj.SetActive(active);
	}

	public static void SetActiveSafe(this Component component, bool active)
	{
		if (component == null)
			return;
		component.gameObject.SetActiveSafe(active);
	}

	/// <summary>
	/// Skips the call when the object is already in that state.
	/// </summary>
	public static void SetActiveFast(this GameObject obj, bool active)
	{
		if (obj.activeSelf != active)
			obj.SetActive(active);
	}

	public static void SetActiveFast(this Component component, bool active)
	{
		component.gameObject.SetActiveFast(active);
	}

	public static IDisposable SetActive(this GameObject obj, ICell<bool> active)
	{
		return active.Bind(val => obj.SetActiveSafe(val));
	}

	/// <summary>
	/// Shows the UI text of the localization key.
	/// </summary>
	public static void SetLocale(this Text text, string key)
	{
		text.text = Localization.GetLocale(key, LocalizationDataType.ui);
	}

	/// <summary>
	/// Greys the image out (1) or gives it its colours back (0) through its material's isGrey;
	/// the change is immediate, the duration is not animated.
	/// </summary>
	public static void SetBlackAndWhite(this Image image, float grey, float duration = 0f)
	{
		image.material.SetFloat("isGrey", grey);
	}

	/// <summary>
	/// Gives the image a copy of its material, so material changes no longer reach the images
	/// sharing the original.
	/// </summary>
	public static void MakeUniqueMaterial(this Image image)
	{
		image.material = new Material(image.material);
	}

	/// <summary>
	/// Drives the image's highlight sweep (its material's timeOffset) from the cell.
	/// </summary>
	public static IDisposable SetHighlight(this Image image, ICell<float> time)
	{
		image.MakeUniqueMaterial();
		return time.Bind(val => image.material.SetFloat("timeOffset", val));
	}

	/// <summary>
	/// Keeps the image's fill amount at the cell's value.
	/// </summary>
	public static IDisposable SetFill(this Image image, ICell<double> fill)
	{
		return fill.Bind(val => image.fillAmount = (float) val);
	}

	public static IDisposable SetFill(this Image image, ICell<float> fill)
	{
		return fill.Bind(val => image.fillAmount = val);
	}

	public static void SetContent(this Text text, string content)
	{
		text.text = content;
	}

	public static IDisposable SetContent<T>(this Text text, ICell<T> content)
	{
		return content.Bind(val => text.text = val == null ? string.Empty : val.ToString());
	}
}
