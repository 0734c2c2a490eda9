/*
 * Shows the daily reward calendar as a scrollable strip of day tiles and marks today. Today's
 * reward unlocks only after the player drags the strip so today's tile lines up. FillRewards sets
 * curIndexImage and the transform field, which the drag listener and Process rely on. Process runs
 * the unwrap sequence through menuProducer and then closes. Hiding the window sends close, whose
 * listener resets today's animator, sends ApplyDailyRewardSync and applies the reward to
 * primalBody.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DailyRewardView : PopupWindow<string>
{
	public OneDailyRewardView[] dailyImages;

	public RectTransform objectForScroll;
	public ScrollRectReactive reactive;

	public string[] nameSpriteBox;
	public string[] nameSpriteKnot;
	public string nameSpriteOpenBox;

	public RectTransform today;
	public GameObject gem;
	public Animator x2;

	public Text title;
	public Text text;

	public Image bar;
	public Image barDark;
	
	/// <summary>
	/// Inside this class, transform names this field, not the component's own transform: it holds
	/// today's tile, assigned in FillRewards.
	/// </summary>
	private RectTransform transform;
	
	public int	curIndexImage;

	public GameObject blockObject;

	public Texture[] particles;

	public Material mat;

	/// <summary>
	/// Highest tile index not yet hidden on the right. It is reset to maxcountImage - 1 on each
	/// fill and decremented as tiles scroll past +1300.
	/// </summary>
	private int lastIndexOff = 0;
	
	private int countImage = 10;

	private int maxcountImage = 13;
	
	private ConnectionCollector innerCollect = new ConnectionCollector();

	private OnceEmptyStream close = new OnceEmptyStream();
	
	public override void Show(bool state, string data)
	{

		if (state)
		{
			blockObject.SetActiveSafe(true);
			FillRewards();
			x2.SetActiveSafe(false);
		}
		
		base.Show(state, data);
		// Sending close on hide runs the listener registered below, which applies the reward.
		if(!state)
			close.Send();
		
		if(!state)
			return;

		close.Listen(() =>
		{
			dailyImages[curIndexImage].animator.ResetTrigger("end");
			dailyImages[curIndexImage].animator.SetTrigger("default");
			new ApplyDailyRewardSync().Send();
			primalBody.dailyReward.ApplyReward(primalBody);
		});
		
		title.text = Localization.GetLocale("daliy.title", LocalizationDataType.ui);
		
		text.text = Localization.GetLocale("daily.text", LocalizationDataType.ui);
	}
	
	void FillRewards()
	{
		var rew = primalBody.dailyReward;

		// Day of the first tile: usually two days before today, but clamped when many days remain.
		// Example with maxDayDaily 30: curDay 1 gives 0, curDay 5 gives 30 - 8 - 4 - 2 - 13 = 3,
		// and curDay 20 gives 18.
		int iday = rew.maxDayDaily - rew.curDay - 2 
		           > maxcountImage
			? rew.maxDayDaily - (maxcountImage - rew.curDay) - rew.maxDayDaily % maxcountImage -
			  (rew.curDay > 1 ? 2 : rew.curDay) - maxcountImage : 
			rew.curDay - 2;
		
		int i = 0;

		Color c = Color.white;

		Color b = Color.black;

		// True on every fifth day except index 29: curDay 4 or 9 give true, curDay 29 gives false.
		var fifthDay = (rew.curDay != 29 && (rew.curDay + 1) % 5 == 0);

		lastIndexOff = maxcountImage - 1;
		
		reactive.enabled = true;
		
		// Stops when tiles run out or days reach maxDayDaily; i keeps the count of filled tiles
		// for the hiding loop below.
		for (; i < dailyImages.Length && iday < rew.maxDayDaily; i++, iday++)
		{
			dailyImages[i].transf.SetActiveSafe(true);
			
			dailyImages[i].text.text = string.Format(Localization.GetLocale("daily.day", LocalizationDataType.ui), iday + 1);

			// Future days get a dark overlay; past days and today stay clear.
			b.a = iday > rew.curDay ? 0.34f : 0f;
			
			dailyImages[i].darkenImage.color = b;
			dailyImages[i].darkenKnot.color = b;
			
			c.a = iday == rew.curDay ? 1 : 0.7f;
			
			dailyImages[i].text.text = string.Format(Localization.GetLocale("daily.day", LocalizationDataType.ui), iday + 1);
			
			dailyImages[i].text.color = c;
			
			dailyImages[i].image.SetSprite(TagEnum.daily_ui, GetNameSprite(iday < rew.curDay, iday, nameSpriteBox));
			
			// The diamond badge marks only future fifth days; today's badge is set after the loop.
			dailyImages[i].diamondWrap.SetActiveSafe(iday != 29 && (iday + 1) % 5 == 0 && iday > rew.curDay);
			
			dailyImages[i].reward.interactable = false;
			
			if (iday < rew.curDay)
			{
				dailyImages[i].imageKnot.SetActiveSafe(false);
			}
			else
			{
				dailyImages[i].imageKnot.SetActiveSafe(true);
				dailyImages[i].imageKnot.SetSprite(TagEnum.daily_ui, GetNameSprite(iday < rew.curDay, iday, nameSpriteKnot));
			}
			if (iday == rew.curDay)
			{
				transform = dailyImages[i].transform as RectTransform;

				curIndexImage = i;

				dailyImages[i].text.text = Localization.GetLocale("daily.today", LocalizationDataType.ui);

				// Particle texture by ten-day block, with index 29 moved one step further: curDay
				// 15 uses particles[1], curDay 29 uses particles[3].
				var index = rew.curDay / 10 + (rew.curDay == 29 ? 1 : 0);
				
				mat.mainTexture = particles[index];

				dailyImages[curIndexImage].animator.SetTrigger("default");

				// Three integers centered on minus today's rounded x; for x 600 they are -601,
				// -600 and -599. A drag value whose rounded x lands there counts as reaching
				// today.
				var border = Enumerable.Range(-transform.anchoredPosition.x.RoundToInt() - 1, 3);
				
				// Drops any listener from an earlier fill, so only one stays connected.
				innerCollect.DisconnectAll();
				
				innerCollect.add = reactive.DragStream.Listen((val) =>
				{
					
					RectTransform lastImage = dailyImages[lastIndexOff].transform as RectTransform;
					
					RectTransform parentImage = lastImage.parent.transform as RectTransform;
					
					// At most one tile is hidden on the right per drag event, moving lastIndexOff
					// one step left.
					if (lastImage.anchoredPosition.x + parentImage.anchoredPosition.x > 1300)
					{
						dailyImages[lastIndexOff].transf.SetActiveSafe(false); lastIndexOff--;
					}
					
					if (border.Contains(val.x.RoundToInt()))
					{
						for (int j = curIndexImage - 1; j > -1; j--)
						{
							 lastImage = dailyImages[j].transform as RectTransform;
					
							 parentImage = lastImage.parent.transform as RectTransform;
					
							if (lastImage.anchoredPosition.x + parentImage.anchoredPosition.x < -1300)
							{
								dailyImages[j].transf.SetActiveSafe(false);
							}
						}
						
						blockObject.SetActiveSafe(false);
						
						// Disabling the scroll and disconnecting right after this call means
						// Process starts once per fill.
						gameController.menuProducer.Execute(Process(rew, dailyImages[curIndexImage].animator, fifthDay));
						
						reactive.enabled = false;
						
						innerCollect.DisconnectAll();
					}
				});
			}
		}

		gem.SetActiveSafe(fifthDay);
		// Overrides the loop for today's tile, whose badge shows only when fifthDay is true.
		dailyImages[curIndexImage].diamondWrap.SetActiveSafe(fifthDay);

		// 60 units per day minus 7: curDay 10 puts the marker at 593.
		today.anchoredPosition = new Vector2(-7 + rew.curDay * 60, today.anchoredPosition.y);

		// The product is an integer before dividing by 1793: curDay 10 gives 600 / 1793, about
		// 0.33.
		bar.fillAmount = rew.curDay * 60 / 1793f;
		barDark.fillAmount = rew.curDay * 60 / 1793f;

		if (i < dailyImages.Length)
		{
			for (; i < dailyImages.Length; i++)
			{
				dailyImages[i].transf.SetActiveSafe(false);
			}
		}
		
		objectForScroll.anchoredPosition = new Vector2(-transform.anchoredPosition.x, 0);
	}
	
	/// <summary>
	/// Base rewards show the first entry's icon and count by type; otherwise the chest's big icon
	/// with an empty count.
	/// </summary>
	void FillRewardView()
	{
		
		if (primalBody.dailyReward.isBaseReward)
		{
			var resourceCount = 0;
			
			var rew = primalBody.dailyReward.reward[0];
				
			switch (rew.typeOfReward)
			{
				case ChestRewardType.Resources:
					
					var resourceReward = rew as RewardResources;

					resourceCount = resourceReward.content.Count;

					connectionCollector.add = dailyImages[curIndexImage].rewardView.icon.SetSprite(TagEnum.resource, resourceReward.content.color + "_pack");
					
					break;
				case ChestRewardType.Gem:
					
					var gemReward = rew as RewardGems;

					resourceCount = gemReward.count;

					connectionCollector.add = dailyImages[curIndexImage].rewardView.icon.SetSprite(TagEnum.daily_ui, "Daily_crystals");
					
					break;
				case ChestRewardType.Cards:
					
					var cardReward = rew as RewardCards;

					var card = cardReward.cards.FirstOrDefault();

					var icon = primalBody.abilityPrototypes.FirstOrDefault(cards => cards.id == card.id).icon;
					
					resourceCount = card.duplicates;

					connectionCollector.add = dailyImages[curIndexImage].rewardView.icon.SetSprite(TagEnum.ability_card, icon);
					
					break;
				case ChestRewardType.Consumables:
					
					var boostReward = rew as RewardConsumables;

					resourceCount = boostReward.count;

					var icon1 = primalBody.consumablePrototypes.FirstOrDefault(consumable1 => consumable1.id == boostReward.rolledID).icon;

					connectionCollector.add =
						dailyImages[curIndexImage].rewardView.icon.SetSprite(TagEnum.consumable, icon1);
					
					break;
				
				default:
					throw new System.ArgumentOutOfRangeException();
			}
			dailyImages[curIndexImage].rewardView.count.text = $"x{Utils.CountFormat(resourceCount)}";
		}
		else
		{
			connectionCollector.add = dailyImages[curIndexImage].rewardView.icon.SetSprite(TagEnum.chest_ui, primalBody.dailyReward.chest.chestPrototype.icon + "_big");
			
			dailyImages[curIndexImage].rewardView.count.text = string.Empty;
		}
	}
	
	/// <summary>
	/// Claimed days use the open box; otherwise str is picked by tier: days 0-9 index 0, 10-19
	/// index 1, 20-28 index 2, later index 3.
	/// </summary>
	string GetNameSprite(bool receive, int iday,string[] str)
	{
		if (receive)
			return nameSpriteOpenBox;

		if (iday < 10)
			return str[0];
		else if (iday < 20)
			return str[1];
		else if (iday < 29)
			return str[2];
		else 
			return str[3];
	}

	/// <summary>
	/// Shows the x2 badge when modX2 applies before day 29, waits for a tap to unwrap, plays get
	/// and fills the reward, idles until a second tap, then plays end and closes.
	/// </summary>
	IEnumerator Process(DailyReward reward, Animator animator, bool spec)
	{
		animator.SetTrigger("default");

		x2.SetActiveSafe(reward.modX2 && reward.curDay < 29);

		if (reward.modX2 && reward.curDay < 29)
			x2.SetTrigger("appear");
		
		dailyImages[curIndexImage].reward.interactable = true;

		yield return new WaitForStreamEvent(dailyImages[curIndexImage].reward.ClickStream("TapButton"));

		SoundManager.PlaySoundUI("DailyReward_unwrap");

		if (reward.modX2 && reward.curDay < 29)
		{
			x2.ResetTrigger("appear");
			x2.SetTrigger("end");
		}
	
		animator.ResetTrigger("default");
		animator.SetTrigger("get");
		
		FillRewardView();

		if (spec)
		{
			yield return new BattleWait(0.68f);
			dailyImages[curIndexImage].diamondWrap.SetActiveSafe(false);
			// 0.68 plus 4 - 1.08 totals 3.6 seconds, matching the wait in the other branch.
			yield return new BattleWait(4 - 1.08f);
		}
		else
		{
			yield return new BattleWait(3.6f);

		}

		animator.ResetTrigger("get");
		animator.SetTrigger("idle");

		yield return new WaitForStreamEvent(dailyImages[curIndexImage].reward.ClickStream("TapButton"));

		animator.ResetTrigger("idle");
		animator.SetTrigger("end");

		yield return new BattleWait(0.3f);
		
		AnimationClose();
	}
	
}
