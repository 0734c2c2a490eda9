/*
 * UI references for one resource: an icon, a count text and a buy button.
 */
using UnityEngine.UI;

public class ResourceView : AbstractGameObject
{
	public Image icon;
	public Text count;
	public Button buy;
}
