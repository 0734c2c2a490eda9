/*
 * Row view for a stat showing its name, value and added value; SetOffset moves the stat content to
 * the given x and always sets y to 10.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatView : AbstractGameObject {

	public Text name;
	public Text stat;
	public Text addStat;

	public RectTransform contentStats;


	public void SetOffset(float offsetX)
	{
		contentStats.anchoredPosition = new Vector3(offsetX, 10, 0);
	}
}
