/*
 * Plays reward effects for a battle slot. These are an experience popup over a UI node, scattered
 * resource drops from a world node, then a counter that ticks up the resource total and fades out.
 * Spawn is a coroutine; it first kills the previous fade and scale tweens so a new run can reuse
 * the counter. Drop views come from two InstantiationPool instances and are recycled after fixed
 * delays. Warmup fills those pools ahead of use.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;

public class ResourceSpawner : MonoBehaviour {
	public Transform[] nodes;
	public RectTransform[] uiNodes;
	public Transform collectorNode;

	public RectTransform resIconRect;
	public Image resIcon;

	public Text resCount;
	public CanvasGroup resCounterCanvas;

	public InstantiationPool<DropIcon> resDrops = new InstantiationPool<DropIcon>();
	public InstantiationPool<DropIcon> expDrops = new InstantiationPool<DropIcon>("Prefabs/UI/Effects/ResourceDrop");

	private Tween fadeTween;
	private Tween scaleTween;

	/// <summary>
	/// Creates one drop for each CollorType value 0 to 3 and one experience drop, recycling each at
	/// once so the pools already hold instances when Spawn asks for them.
	/// </summary>
	public void Warmup() {
		// warmup drops
		for (int i=0;i<4;i++) {
			var drop = resDrops.Create("Prefabs/Collectibles/Drop_"+((CollorType)i));
			drop.Recycle();
			drop.transform.SetParent(this.transform);
		}

		var expDrop = expDrops.Create();
		expDrop.transform.SetParent(this.transform);
		expDrop.Recycle();
	}


	/// <summary>
	/// slot indexes both uiNodes and nodes, so it must be valid for both arrays.
	/// </summary>
	public IEnumerator Spawn(RewardPack reward, int slot) {
		var totalCount = 0;

		// Drop angles start at a random value in [0, 2π) and spread out from there by currentStep
		// and subidivisionCount.
		var startingAngle = Random.Range(0,2*Mathf.PI);
		var currentStep = 0;
		var subidivisionCount = 1;

		if (fadeTween != null) fadeTween.Kill();
		if (scaleTween != null) scaleTween.Kill();

		var exp = reward.items.FirstOrDefault(val => val is RewardExperience) as RewardExperience;
		if (exp != null && exp.count > 0) {
			var drop = expDrops.Create();
			drop.icon.SetSprite(TagEnum.resource, "XP");
			drop.transform.SetParent(uiNodes[slot].transform,false);
			drop.RecycleWithDelay(0.9f);
			drop.count.gameObject.SetActive(true);
			drop.count.text = "+"+exp.count;
			drop.transform.localPosition = new Vector3(0,120,0);
			drop.transform.localScale = Vector3.one*1.5f;


		}

		foreach (var r in reward.items.OfType<RewardResources>()) {
			if (r.content.count > 0) {

				var pieces = Random.Range(2,5);
				resIcon.SetSprite(TagEnum.resource, r.content.iconName());


				for (var i=0;i<pieces;i++) {
					// With subidivisionCount 1, stepSize is π/2, so steps 0 and 1 give offsets 0
					// and 0.75π; currentStep keeps counting across resources until the check below
					// resets it.
					var stepSize = Mathf.PI/Mathf.Pow(2,subidivisionCount);
					var angle = startingAngle+currentStep*1.5f*stepSize;



					var view = resDrops.Create("Prefabs/Collectibles/Drop_"+r.content.color);
					view.collectorNode = collectorNode;
					view.Fill(r, angle);
					view.transform.SetParent(nodes[slot].transform, false);
					view.transform.localPosition = new Vector3(0,3,0);
					view.RecycleWithDelay(1.3f);
					yield return new BattleWait(0.075f);
					currentStep++;
				}

				// Checked only after all pieces of one resource, so currentStep can overshoot. For
				// example, at count 1 with 3 pieces, currentStep reaches 3 ≥ 2, resets to 0, and
				// the next resource uses stepSize π/4.
				if (currentStep >= Mathf.Pow(2, subidivisionCount)) {
					currentStep = 0;
					subidivisionCount++;
				}

				totalCount += r.content.Count;
			}
		}

		// With no positive resource count the counter stays hidden and the coroutine ends here.
		if (totalCount < 1) {
			yield break;
		}
		yield return new BattleWait(1);
		resIconRect.localScale = new Vector3(0.7f,0.7f,0.7f);
		resCount.text = string.Empty;

		resCounterCanvas.alpha = 1;

		var totalReward = 0f;

		foreach (var r in reward.items.OfType<RewardResources>()) {
			SoundManager.PlaySoundUI("BattleResCounter");
			// The piece count is rerolled independently of the drops above, and this loop does not
			// skip zero counts. Each tick adds count/pieces, so the shown total reaches the full
			// count: for example, 10 over 3 ticks shows +4, +7, +10.
			var pieces = Random.Range(2,5);

			for (var i=0;i<pieces;i++) {
				totalReward += (float)r.content.count/pieces;
				resCount.text = "+"+Mathf.Ceil(totalReward);
				// Stored so the next Spawn can kill it before restarting.
				scaleTween = resIconRect.DOPunchScale(new Vector3(0.7f,0.7f,0.7f), 0.15f, 10);
				yield return new BattleWait(0.1f);
			}
		}

		yield return new BattleWait(0.5f);

		fadeTween = resCounterCanvas.DOFade(0,0.3f);
	}

	/// <summary>
	/// Hides the counter initially and derives resIconRect from resIcon, replacing any assigned
	/// value.
	/// </summary>
	void Start() {
		resCounterCanvas.alpha = 0;
		resIconRect = resIcon.GetComponent<RectTransform>();
	}
}
