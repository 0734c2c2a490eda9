/*
 * Shows the result popup for a finished event-slot fight. Fill looks up the wave limit and chest
 * reward table for the slot's location type, sets icons and labels, builds a 6- or 9-node wave
 * group and starts the Process coroutine. Process totals the items in ic.collectedRewards and
 * splits them evenly over the completed waves. It then walks the group's nodes, filling the
 * progress bar up to each one, swapping it for a success or fail node and counting up the
 * experience, resource and gem text. The wave group is shared by Fill, Process and OnDisable; each
 * refill or disable destroys the previous one.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class EventFightCompleteView : PopupWindow<EventSlot>
{

	public Button okButton;
	public Text titleText;
	public Text wavesText;
	public Text okButtonText;
	public Text rewardText;
	public Image nodeIcon;
	public Image resourceIcon;
	public Image progressBar;
	public Image boosterImage;
	/// <summary>
	/// Indexed in the same order as the reward table, so it needs at least as many entries as that
	/// table has rewards.
	/// </summary>
	public Image[] chestIcons;
	public Text resourseText;
	public Text expText;
	public Text gemText;
	public Transform nodeGroupParent;
	public GameObject nodeGroup9Prefab;
	public GameObject nodeGroup6Prefab;
	public GameObject successNodePrefab;
	public GameObject failNodePrefab;
	public Animator chestRewardAnimator;
	public GameObject booster;

	/// <summary>
	/// Instance of the 6- or 9-node prefab created by Fill; Process reads its children as the wave
	/// nodes.
	/// </summary>
	GameObject wavesGroup;

	/// <summary>
	/// Progress bar fill added per second, so a full bar takes about 3.3 seconds.
	/// </summary>
	private const float ProgressSpeed = 0.3f;

	public void Awake()
	{
		Localization.Localize(okButtonText, "battleResult.ok", LocalizationDataType.ui);
	}

	public override void Fill(EventSlot data)
	{
		LocalMarkerDescription desc = data.GetDesc();
		StaticGD staticData = primalBody.gameData.battleDesign;

		int maxWaves = 0;

		List<RewardByLevel> rewards = null;
		switch (desc.locationType)
		{
			case LocationType.Dungeon:
				maxWaves = staticData.DungeonMaxWaves;
				rewards = staticData.DungeonReward;
				break;
			case LocationType.RandomDeck:
				maxWaves = staticData.RandomDeckMaxWaves;
				rewards = staticData.RandomDeckReward;
				break;
			case LocationType.ChampionArena:
				maxWaves = staticData.ChampionArenaMaxWaves;
				rewards = staticData.ChampionArenaReward;
				break;
		}

		for (int i = 0; i < rewards.Count; i++)
		{
			Chest chest = primalBody.gameData.chests.First(c => c.id == rewards[i].Chest);
			chestIcons[i].SetSprite(TagEnum.campaign, chest.icon + "_small");
		}

		nodeIcon.SetSprite(TagEnum.monster_icons, data.icon);
		Localization.Localize(titleText, "nodeInfo." + desc.locationType + ".title", LocalizationDataType.ui);
		wavesText.text = string.Format(Localization.GetLocale("nodeInfo.wavesCompleted", LocalizationDataType.ui), data.waveComplete, maxWaves);

		// Destroys the group from any earlier Fill so refills do not stack node groups under the
		// parent.
		if (wavesGroup != null)
			Destroy(wavesGroup);

		// More than 6 waves selects the 9-node layout; 6 or fewer use the 6-node one.
		wavesGroup = Instantiate(maxWaves > 6 ? nodeGroup9Prefab : nodeGroup6Prefab, nodeGroupParent);
		wavesGroup.transform.localScale = Vector3.one;
		wavesGroup.transform.localPosition = Vector3.zero;

		connectionCollector.add = ZergEngineTools.ClickStream(okButton, "TapButton").Listen(AnimationClose);

		var rewardInfo = data.GetRewards();
		// Initial resource icon from the first reward group; Process replaces it when it finds a
		// resource reward.
		resourceIcon.SetSprite(TagEnum.resource, rewardInfo[0].FirstOrDefault().sprite);
		expText.text = "0";
		resourseText.text = "0";
		gemText.text = "0";
		booster.SetActiveFast(false);
		gameObject.SetActiveFast(true);
		StartCoroutine(Process(data, maxWaves, rewards));
	}

	private IEnumerator Process(EventSlot data, int maxWaves, List<RewardByLevel> rewards)
	{
		progressBar.fillAmount = 0;
		chestRewardAnimator.SetTrigger("appear");
		SoundManager.PlaySoundUI("EventNodeRewardWindow");
		// Waits for the chest appear animation before counting begins.
		yield return new WaitForSeconds(1.5f);

		var resCount = 0;
		var expCount = 0;
		var resStep = 0;
		var expStep = 0;
		var gemCount = 0;
		var gemStep = 0;
		var gemCountState = 0;
		var hasBooster = false;
		// Any item that is not a resource, gem or consumable goes to the last branch, whose direct
		// cast throws if it is not RewardExperience.
		foreach (var item in ic.collectedRewards.items)
		{
			if (item is RewardResources)
			{
				var reward = item as RewardResources;
				resourceIcon.SetSprite(TagEnum.resource, reward.content.iconName());
				resCount += reward.content.count;
			}
			else if (item is RewardGems)
			{
				var rewardGem = item as RewardGems;
				gemCount += rewardGem.count;
			}
			else if (item is RewardConsumables)
			{
				hasBooster = true;
			}
			else
			{
				var reward = (RewardExperience)item;
				expCount += reward.count;
			}
		}

		// With zero completed waves the steps stay 0, which also avoids dividing by zero.
		if (data.waveComplete > 0)
		{
			// Integer division: 100 resources over 3 waves gives a step of 33, so the counter ends
			// at 99.
			resStep = resCount / data.waveComplete;
			expStep = expCount / data.waveComplete;
			gemStep = gemCount / data.waveComplete;
		}

		// Keeps the full gem total so the last node and the fail case can show it exactly; the
		// counters then restart at zero for the count-up.
		gemCountState = gemCount;
		resCount = 0;
		expCount = 0;
		gemCount = 0;

		var waveComplete = 0;
		var chestCount = 0;
		var childCount = wavesGroup.transform.childCount;
		
		for (var i = 0; i < childCount; i++)
		{
			var child = wavesGroup.transform.GetChild(i);

			// Bar target for this node; with 6 waves, node 0 maps to 0, node 3 to 0.6 and node 5
			// to 1.0.
			var progressPoint = (float)waveComplete / (maxWaves - 1);
			while (progressBar.fillAmount < progressPoint)
			{
				progressBar.fillAmount = Mathf.Min(progressPoint, progressBar.fillAmount + ProgressSpeed * Time.deltaTime);
				yield return null;
			}

			// Hides the placeholder node; a success or fail node is placed at its local position
			// instead.
			child.SetActiveSafe(false);
			// With data.waveComplete = 2, children 0 and 1 succeed and child 2 gets the fail node,
			// which ends the loop.
			if (++waveComplete > data.waveComplete)
			{
				var failNode = Instantiate(failNodePrefab, wavesGroup.transform);
				failNode.transform.localScale = Vector3.one;
				failNode.transform.localPosition = child.localPosition;
				SoundManager.PlaySoundUI("EventNodeFail");
				expText.text = expCount.ToString();
				resourseText.text = resCount.ToString();
				// gemCount is normally below the stored total here, so the full gem total is
				// shown.
				gemText.text = gemCount < gemCountState ? gemCountState.ToString() : gemCount.ToString();
				if (hasBooster)
				{
					var reward = ic.collectedRewards.items.First(val => val is RewardConsumables) as RewardConsumables;
					var icon = primalBody.consumablePrototypes.FirstOrDefault(consumable => consumable.id == reward.rolledID).icon;
					boosterImage.SetSprite(TagEnum.consumable, icon);
					booster.SetActiveFast(true);
				}
				break;
			}

			var successNode = Instantiate(successNodePrefab, wavesGroup.transform);
			successNode.transform.localScale = Vector3.one;
			successNode.transform.localPosition = child.localPosition;
			SoundManager.PlaySoundUI("EventPreviewNodeAppear");

			// A chest animates only when the count of completed nodes equals the next reward's
			// level and ic.chestReceived is set; chestCount picks the trigger and sound suffix.
			if (waveComplete == rewards[chestCount].Level && ic.chestReceived)
			{
				chestCount++;
				chestRewardAnimator.SetTrigger("move_chest" + chestCount);
				SoundManager.PlaySoundUI("EventRewardChest" + chestCount);
				yield return new WaitForSeconds(1f);
			}
			
			expCount += expStep;
			resCount += resStep;
			gemCount += gemStep;

			expText.text = expCount.ToString();
			resourseText.text = resCount.ToString();
			// The last node shows the exact gem total instead of the rounded step sum.
			gemText.text = (i + 1) == childCount ? gemCountState.ToString() : gemCount.ToString();

			// Shows the booster icon after the final node when every wave succeeded; the fail
			// branch covers the other case.
			if ((i + 1) == childCount && hasBooster) 
			{
			var reward = ic.collectedRewards.items.First(val => val is RewardConsumables) as RewardConsumables;
			var icon = primalBody.consumablePrototypes.FirstOrDefault(consumable => consumable.id == reward.rolledID).icon;
			boosterImage.SetSprite(TagEnum.consumable, icon);
			booster.SetActiveFast(true);
			}
		}

		okButton.SetActiveSafe(true);
	}

	/// <summary>
	/// Clears the node group so the next Fill starts from an empty parent.
	/// </summary>
	public void OnDisable()
	{
		if (wavesGroup != null)
		{
			Destroy(wavesGroup);
			wavesGroup = null;
		}
	}
}
