/*
 * Sets up two table rows. One is a plain icon-and-text row for friend invites. The other is a map
 * island cell that puts its circle, mob icon and reward images on one material copy, so SetGray
 * can grey or fade them all at once.
 */
using UnityEngine;
using UnityEngine.UI;
using Tacticsoft;

public class InviteFriendCellView : TableViewCell
{
	public Image icon;
	public Text text;
}

public class IslandPartView : TableViewCell
{
	public Image bg;
	public Image circle;
	public Image mobIcon;
	public Image shine;
	public Image completeIcon;
	public ChapterRewardView[] rewards;
	public Material cachedMaterial;

	public void Awake()
	{
		if (cachedMaterial == null)
			cachedMaterial = Instantiate(Resources.Load("Images/FX/Materials/UIGreyable")) as Material;
		foreach (var reward in rewards) {
			reward.card.material = cachedMaterial;
			reward.chest.material = cachedMaterial;
			reward.cage.material = cachedMaterial;
			circle.material = cachedMaterial;
			mobIcon.material = cachedMaterial;
		}
	}

	/// <summary>
	/// Because every image shares cachedMaterial, one call sets grey and alpha for all of them.
	/// Alpha is val when isTransparency is set, otherwise 1.
	/// </summary>
	public void SetGray(bool gray, bool isTransparency, float val = 0.5f)
	{
		cachedMaterial.SetFloat("isGrey", gray ? 1 : 0);
		cachedMaterial.color = new Color(1, 1, 1, isTransparency ? val : 1);
	}
}
