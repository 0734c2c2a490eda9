using System;
using System.Collections.Generic;

/// <summary>
/// Shop prices and packs from the design data, read by TraderController.
/// </summary>
[Serializable]
public class ShopGameData
{
	[Serializable]
	public class CrystalPack
	{
		/// <summary>
		/// The store product id.
		/// </summary>
		public string id;
		public int count;
		public int benefitPercent;
		public int withoutBenefitCount;
	}

	public List<CrystalPack> crystalPacks = new List<CrystalPack>();

	public int BronzeChestCost;
	public int SilverChestCost;
	public int GoldChestCost;
	public int CrystalChestCost;
	public int BoosterCost;

	/// <summary>
	/// Resource pack size by player level (level 1 is index 0).
	/// </summary>
	public List<int> resourceCountOfLevel = new List<int>();

	/// <summary>
	/// Resource pack: default size, base price, and price step per earlier purchase.
	/// </summary>
	public UniRx.Tuple<int, int, int> ResourceRate;

	/// <summary>
	/// Hours between card offer rotations.
	/// </summary>
	public float CardRotationTime;

	/// <summary>
	/// Card prices by player level (level 1 is index 0), for a card not yet owned and one owned.
	/// </summary>
	public List<int> newCostForNewCard = new List<int>();
	public List<int> newCostForOldCard = new List<int>();
}
