using UnityEngine;

public static class RectTransformUtils
{
	/// <summary>
	/// Sets the size in both axes, keeping the anchors and the pivot.
	/// </summary>
	public static void SetSize(this RectTransform rect, float width, float height)
	{
		rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
		rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
	}
}
