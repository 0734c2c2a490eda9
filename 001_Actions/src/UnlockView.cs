/*
 * Holds UI references for an unlock screen: upgrade, description and back buttons; name,
 * description, requirement and price texts; icon and overlay images; a stat grid; and price
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnlockView : AbstractGameObject
{
	public Button upgrade;

	public Button openDesc;

	public Button back;

	public Image resource;

	public Image attentionStar;

	public Text price;

	public Text name;

	public Text description;

	public Text require;

	public Image icon;

	public Image openDescIcon;

	public Image lockedOverlay;

	public AbstractGrid stats;

	public GameObject content;

	public List<UnlockPrice> prices;

	public void Fill(Unlock info)
	{
	}
}
