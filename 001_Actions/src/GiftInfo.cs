/*
 * Serializable gift record; Apply reports its items to analytics first, then applies each item to
 * the body with 0 as the second argument.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

[Serializable]
public class GiftInfo
{
	public string uid;
	public string name;
	public string desc;
	public string path;
	public List<RewardBase> items = new List<RewardBase>();
	public string needCompleteNode;
	public DateTime needRegisterBefore = DateTime.MaxValue;


	public void		 Apply(PrimalBody body)
	{
		AnalyticsUtils.SendGift(items);
		items.ForEach(i => i.Apply(body, 0));
	}
}
