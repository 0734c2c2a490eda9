/*
 * Keeps a player's daily-reward streak and turns a configured reward pool into a concrete reward.
 * RollReward checks how many whole days have passed since the last claim and picks a
 * DailyRewardInfo from GameData's list. BoxingReward converts the picked entry into a reward
 * object or a chest, boosting it while the streak bonus is on. ApplyReward grants it once per
 * received flag, and Finish then advances the day counters. A gap of two or more days clears the
 * bonus and restarts the streak count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MsgPack.Serialization;
using Newtonsoft.Json;
using UniRx;
using UnityEngine.Purchasing;
using Random = UnityEngine.Random;

public enum DailyRewardType
{
	None,
	Cards,
	Resources,
	Consumables,
	Chest,
	Gem
}

[Serializable]
public class DailyRewardInfo
{
	public UniRx.Tuple<string, DailyRewardType> rolledReward;
	public List<UniRx.Tuple<string, DailyRewardType>> items = new List<UniRx.Tuple<string, DailyRewardType>>();
	public List<float> chanche = new List<float>();
	
	/// <summary>
	/// Copies the item and weight lists so a roll stored on the clone leaves the shared GameData
	/// entry untouched; the list entries are the same tuple objects.
	/// </summary>
	public DailyRewardInfo CloneThis()
	{
		DailyRewardInfo Clone = new DailyRewardInfo();
		Clone.items = new List<UniRx.Tuple<string, DailyRewardType>>(items);
		if (rolledReward != null)
		{
			Clone.rolledReward = new UniRx.Tuple<string, DailyRewardType>(rolledReward.Item1, rolledReward.Item2);
		}

		Clone.chanche = chanche.ToList();

		return Clone;
	}
}

[Serializable]
[JsonObject]
public class DailyReward
{
	[MessagePackMember(0)]
	public int lastDay = 0;
	[MessagePackMember(1)]
	public bool modX2 = false;
	[MessagePackMember(2)]
	public int curDay = 0;
	[MessagePackMember(3)]
	public int needDayForMod = 2;
	[MessagePackMember(4)]
	public int curDayForMod = 0;
	[JsonIgnore]
	public int maxDayDaily = 30;

	public List<RewardBase> reward = new List<RewardBase>();
	
	public ChestStored chest;

	public bool isBaseReward;
	public bool passedOneDay = false;
	public void Finish(PrimalBody body)
	{
		// A claim on the day after the last one extends the streak, otherwise it restarts at 1;
		// with needDayForMod 2, the second consecutive claim turns modX2 on.
		curDayForMod = passedOneDay ? ++curDayForMod : 1;
		lastDay = GetDays(body);
		++curDay;
		if (modX2 == false && curDayForMod - needDayForMod >= 0)
		{
			modX2 = true;
		}
		// curDay cycles from 0 to 29; a claim on day 29 wraps it back to 0.
		if (curDay == 30)
		{
			curDay = 0;
		}
	}

	private static int GetDays(PrimalBody body)
	{
		// Whole days since a fixed reference date, so two claims on the same day give a difference
		// of 0.
		return (int)Math.Floor((body.GetNow() - new DateTime(2018, 1, 1)).TotalDays);
	}

	public DailyRewardInfo RollReward(PrimalBody body)
	{
		try
		{
			DailyRewardInfo result = null;

			var dif = GetDays(body) - lastDay;
			passedOneDay = false;
			if (dif >= 1)
			{
				passedOneDay = true;
				if (dif >= 2)
				{
					modX2 = false;
					passedOneDay = false;
				}
				// Days fall into boxes of five. curDay 7 gives dayBox 1 and a weighted roll.
				// curDay 4, 9, 14, 19 or 24 makes spec true and takes the Gem item of its box.
				// curDay 29 uses the last list entry.
				var dayBox = curDay / 5;
				var spec = curDay != 29 && (curDay + 1) % 5 == 0;
			
				if (curDay < 29 && !spec)
				{
					result = GameData.instance.dailyRewardList[dayBox].CloneThis();
				
						var rolledIndex = result.chanche.GetRandomIndexFromWeghts(body.random);
						result.rolledReward = result.items[rolledIndex];
						// Consumables are rerolled until the booster tutorial trigger is set.
						while (result.rolledReward.Item2 == DailyRewardType.Consumables && !body.tutorialCustomTrigger.boosterTutorial.value)
						{
							rolledIndex = result.chanche.GetRandomIndexFromWeghts(body.random);
							result.rolledReward = result.items[rolledIndex];
						}
				}

				if (spec)
				{
					result = body.gameData.dailyRewardList[dayBox].CloneThis();
					result.rolledReward = result.items.FirstOrDefault(item => item.Item2 == DailyRewardType.Gem);
				}

				if (curDay == 29)
				{
					result = body.gameData.dailyRewardList.Last().CloneThis();
				
					var rolledIndex = result.chanche.GetRandomIndexFromWeghts(body.random);
					result.rolledReward = result.items[rolledIndex];
					while (result.rolledReward.Item2 == DailyRewardType.Consumables && !body.tutorialCustomTrigger.boosterTutorial.value)
					{
						rolledIndex = result.chanche.GetRandomIndexFromWeghts(body.random);
						result.rolledReward = result.items[rolledIndex];
					}
				}

			}
			// Null when less than a day has passed; any exception also yields null.
			return result;
		}
		catch (Exception)
		{
			return null;
		}
	}

	public void BoxingReward(PrimalBody body, DailyRewardInfo packReward)
	{
		try
		{
			this.reward.Clear();
			isBaseReward = false;
			// The bonus doubles amounts only on days 0 to 28. Card and resource amounts also scale
			// by dailyRewardModifier raised to level minus one: amount 10, doubled, modifier 1.1
			// and level 3 give 10*2*1.21 = 24.2, truncated to 24.
			int i = modX2 && curDay < 29 ? 2 : 1;
			switch (packReward.rolledReward.Item2)
			{
				case DailyRewardType.Cards:
					RewardCards oneCard = new RewardCards();
                    var mul = Math.Pow(GameData.bd.dailyRewardModifier, body.level.value-1);
                    oneCard.coeff.Add(1);
					oneCard.RollOneCard(body, (int)(int.Parse(packReward.rolledReward.Item1) * i * mul));
					this.reward.Add(oneCard);
					isBaseReward = true;
					break;
				case DailyRewardType.Resources:
                    var mul2 = Math.Pow(GameData.bd.dailyRewardModifier, body.level.value-1);
					var resRew = new RewardResources((int)(int.Parse(packReward.rolledReward.Item1) * i * mul2));
					resRew.content.type = UpResourceType.Res0;
					resRew.content.color = (CollorType)body.random.Range(0,4);
					this.reward.Add(resRew);
					isBaseReward = true;
					break;
				case DailyRewardType.Gem:
					var rewardGem = new RewardGems();
					rewardGem.count = int.Parse(packReward.rolledReward.Item1) * i;
					this.reward.Add(rewardGem);
					isBaseReward = true;
					break;
				case DailyRewardType.Consumables:
					var rewardConsumables = new RewardConsumables();
					rewardConsumables.RollOneBoost(body, int.Parse(packReward.rolledReward.Item1) * i);
					this.reward.Add(rewardConsumables);
					isBaseReward = true;
					break;
				case DailyRewardType.Chest:
					this.chest = Utils.Clone(GameData.instance.chests.First(val => val.id == packReward.rolledReward.Item1)).Materialize();
					chest.acquiredFrom = ChestSource.DailyReward;
					// For chests the bonus raises the chest level by 2 instead of multiplying
					// contents; without the bonus, or on day 29, the level equals the player's.
					if (modX2 == false || curDay == 29) i = 0;
					chest.SetLevel(body.level.value + i);
					isBaseReward = false;
					break;
			}
		}
		catch (Exception)
		{
		}
	}

	public void ApplyReward(PrimalBody body)
	{
		// The received flag is cleared first, so a repeat call does nothing even if granting
		// fails.
		if (!body.dailyRewardReceived) return;
		body.dailyRewardReceived = false;
		var drmb = body.dailyReward;
		if (drmb.isBaseReward)
		{
			if (drmb.reward.Count == 0)
			{
				return;
			}
			try
			{
				
				AnalyticsUtils.SendDailyRewardAnalitic(body);
				this.reward[0].Apply(body);
			}
			catch (Exception er)
			{
				body.logger.Log($"dailyReward error {er.Message}", false);
			}
			finally
			{
				// Runs even when Apply throws, so the day still advances and the tutorial unlock
				// is set.
				drmb.reward.Clear();
				drmb.Finish(body);
				if (body.tutorialCustomTrigger.unlockDailyReward == false)
				{
				    body.tutorialCustomTrigger.unlockDailyReward = true;
				}
			}
		}
		else
		{
			if (drmb.chest == null)
			{
				return;
			}
			try
			{
				GameController.instance.PushCommand(new ShowPopupAndWait<ChestStored>(PopupType.ChestReward, drmb.chest), false, true);
				AnalyticsUtils.Chests("daily_reward", string.Empty, (body.dailyReward.curDay + 1).ToString(), drmb.chest.id, string.Empty);
			}
			catch (Exception er)
			{
				body.logger.Log($"dailyRewardChest error {er.Message}", false);
			}
			finally
			{
				drmb.chest = null;
				if (body.tutorialCustomTrigger.unlockDailyReward == false)
				{
				    body.tutorialCustomTrigger.unlockDailyReward = true;
				}
				drmb.Finish(body);
			}
		}
	}
}
