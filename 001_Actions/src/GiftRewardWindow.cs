/*
 * Popup that shows a gift's localized name and description and fills its reward slots with an icon
 * and a count for each reward type. The yes button closes it with its animation, and every close
 * sends an ApplyGiftSync through GameController. Errors while filling rewards are logged, so the
 * header and description still appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GiftRewardWindow : PopupWindow<GiftInfo>
{
	public UnityEngine.UI.Text header;
	public UnityEngine.UI.Text desc;
	public UnityEngine.UI.Text yesText;
	public UnityEngine.UI.Button yes;

	public List<GiftElementView> views;

	public void Awake()
	{
		Localization.Localize(this.yesText, "playerGiftOk", LocalizationDataType.ui);
		yes.ClickStream("TapButton").Listen(AnimationClose);
		// The sync is tied to the closed event rather than to the yes button.
		this.closed.Listen((() => GameController.instance.Sync((BaseSyncMessage)new ApplyGiftSync()) ));
	}

	public override void Show(bool s, GiftInfo data)
	{
		base.Show(s, data);
		// When hiding, only the base is called; content is filled only when showing.
		if (!s)
			return;
		Localization.Localize(header, data.name, LocalizationDataType.ui);
		string s1 = Localization.GetLocale(data.desc, LocalizationDataType.ui);
		// Turns literal backslash-n sequences in the localized text into real line breaks.
		this.desc.text = s1.Replace("\\n", "\n");

		try
		{
			FillRewards(data); 
		}
		catch (Exception err)
		{
			Logger.Say(err);
		}
	}

	void FillRewards(GiftInfo data)
	{
		List<RewardBase> rewards = data.items;


		// Slots past the reward count are hidden, and rewards past the slot count are not shown;
		// with 2 rewards and 4 slots, only slots 0 and 1 are shown and filled.
		for (int i = 0; i < views.Count; i++)
		{
			views[i].gameObject.SetActive(rewards.Count > i);
			
			if (rewards.Count <= i)
				continue;

			int count = 0;
			switch (rewards[i].typeOfReward)
			{
				case ChestRewardType.Resources:
					RewardResources resource = rewards[i] as RewardResources;
					count = resource.content.Count;
					views[i].icon.SetSprite(TagEnum.resource, resource.content.color + "_pack");
					break;
				case ChestRewardType.Experience:
					RewardExperience exp = rewards[i] as RewardExperience;
					count = exp.count;
					views[i].icon.SetSprite(TagEnum.resource, "XP");
					break;
				case ChestRewardType.Gem:
					RewardGems gems = rewards[i] as RewardGems;
					count = gems.count;
					views[i].icon.SetSprite(TagEnum.resource, "gem");
					break;
				case ChestRewardType.Cards:
					RewardCards cards = rewards[i] as RewardCards;
					// Only the first card of the reward is shown, and its duplicates field becomes
					// the count.
					CardReward card = cards.cards.FirstOrDefault();
					string icon = primalBody.abilityPrototypes.FirstOrDefault(consumable1 => consumable1.id == card.id).icon;
					count = card.duplicates;
					views[i].icon.SetSprite(TagEnum.ability_card, icon);
					break;
				case ChestRewardType.Consumables:
					RewardConsumables rewardBoost = rewards[i] as RewardConsumables;
					count = rewardBoost.count;
					string bonusSprite = primalBody.consumablePrototypes.FirstOrDefault(consumable1 => consumable1.id == rewardBoost.rolledID).icon;
					views[i].icon.SetSprite(TagEnum.consumable, bonusSprite);
					break;
				default:
					// This throw is caught in Show, so earlier slots keep their content and later
					// slots are left as they were.
					throw new ArgumentOutOfRangeException();
			}

			// For example, a count of 5 shows as x5.
			views[i].count.text = String.Format("x{0}", count);
			
		}
	}

}
