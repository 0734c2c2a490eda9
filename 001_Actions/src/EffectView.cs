using UnityEngine;
using UnityEngine.UI;


//! Place for a debuff on board
public class EffectView : AbstractGameObject
{
	/// <summary>
	/// Icon, background, fill, cooldown text and id for one effect slot.
	/// </summary>
	public Image icon;
	public Image bg;
	public Image iconFill;
	public Text cooldown;
	public string id;
}
