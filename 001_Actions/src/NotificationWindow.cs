/*
 * Collects quest progress updates and plays them as stacked cards while the menu is in the Random
 * category. Init watches each quest: super quests as a whole, others per subquest. Push queues
 * unique pairs of quest id and subquest index. Entering Random starts ShowQuestNotification, which
 * waits for pending game commands to finish and then shows each queued pair two seconds apart.
 * Each new card sends _update, which moves earlier cards down. Leaving Random recycles the cards
 * on screen and queues their pairs again, and opening the Quests popup empties the queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;

public class NotificationWindow : InstanceBehaviour
{
	public static NotificationWindow instance;

	public Transform content;

	/// <summary>
	/// Pending pairs: Push keeps duplicates out, and ShowQuestNotification removes each one once
	/// its card starts.
	/// </summary>
	readonly List<UniRx.Tuple<string, int>> _questIds = new List<UniRx.Tuple<string, int>>();

	readonly InstantiationPool<PoolEntry> _pool = new InstantiationPool<PoolEntry>("Prefabs/UI/Quest/QuestPrefab");
	readonly EmptyStream _update = new EmptyStream();
	/// <summary>
	/// One action per card on screen, run when the menu leaves Random and removed when the card
	/// finishes on its own.
	/// </summary>
	readonly List<Action> _recycleOnStop = new List<Action>();
    public ConnectionCollector connections = new ConnectionCollector();

	private void Awake()
	{
		instance = this;
	}

	public void Init()
	{
        GameController.instance.reactiveBody.Bind(val =>
        {
            if (val == null) return;
            // A new body replaces the old one, so the old quest listeners are dropped before the
            // new quests are bound.
            connections.DisconnectAll();

            foreach (var quest in val.questController.quests)
            {
                BindQuests(quest);
            }

            connections.add = val.questController.quests.ObserveAdd().Listen(q => BindQuests(q.Value));
        });

		MainMenu.getCurrentState.Bind(val =>
		{
            content.SetActiveSafe(val.category == MenuCategory.Random);
            if (val.category == MenuCategory.Random)
            {
                StartCoroutine(ShowQuestNotification());
            }
            else
            {
                StopAllCoroutines();
                foreach (var recycle in _recycleOnStop.ToList())
                {
                    recycle();
                }
                _recycleOnStop.Clear();
            }
        });

        PopupController.inst.current.Where(val => val == PopupType.Quests).Listen(() => _questIds.Clear());
	}

    private void BindQuests(Quest quest)
    {
        if (quest.questType == QuestType.Super)
        {
            connections.add = quest.progress.ListenUpdates(st =>
            {
                Push(quest._id);
            });
        }
        else
        {
            foreach (var subQuest in quest.subquests)
            {
                // Copies are taken per iteration, and the subquest index is looked up with IndexOf
                // at each update rather than stored.
                var innerSub = subQuest;
                var innerQuest = quest;
                connections.add = subQuest.progress.ListenUpdates(st =>
                {
                    Push(innerQuest._id, quest.subquests.IndexOf(innerSub));
                });
            }
        }
    }

	void Push(string id, int subQuestIndex = 0)
	{
        if (_questIds.FirstOrDefault(val => val.Item1 == id && val.Item2 == subQuestIndex) == null)
        {
            _questIds.Add(new UniRx.Tuple<string, int>(id, subQuestIndex));
        }
	}

	IEnumerator ShowQuestNotification()
	{
		yield return new WaitForSeconds(0.5f);
		// The inner loop also keeps waiting while the menu is outside Random; if no commands are
		// pending at the first check, the cards start at once.
		if (GameController.instance.commandQueue.Count > 0 || GameController.instance.currentlyExecuting.Count > 0)
		{
			while (GameController.instance.commandQueue.Count > 0 || GameController.instance.currentlyExecuting.Count > 0 || MainMenu.getCurrentState.value.category!=MenuCategory.Random)
			{
				yield return new WaitForSeconds(0.5f);
			}
		}

		// Loops over a copy because pairs are removed and may be pushed again during the
		// two-second waits.
		var copy = _questIds.ToList();
		foreach (var pair in copy)
		{
			_update.Send();
			StartCoroutine(Show(pair));
			_questIds.Remove(pair);
			yield return new WaitForSeconds(2);
		}
	}

	IEnumerator Show(UniRx.Tuple<string, int> pair)
	{
		var quest = primalBody.questController.quests.FirstOrDefault(val => val._id == pair.Item1);

        if (quest == null || quest.subquests.Count == 0)
        {
            yield break;
        }

		var prefab = _pool.Create(null);
		// If the coroutine is stopped partway through, this recycles the card and queues the pair
		// again so it is shown later.
		Action recycleOnStop = () => { prefab.Recycle(); Push(pair.Item1, pair.Item2); };
		_recycleOnStop.Add(recycleOnStop);
        prefab.SetActiveSafe(true);
		prefab.transform.SetParent(content);
		Utils.ResetTransform(prefab.transform);
		var questUI = prefab.GetComponent<QuestUI>();
		var anchorPos = questUI.GetComponent<RectTransform>();
		anchorPos.anchoredPosition = new Vector2(0, 0);
		questUI.connections.add = _update.Listen(() =>
		{
			// Every later card sends _update, so each card already showing slides 210 units
			// further down.
			anchorPos.DOLocalMoveY(anchorPos.anchoredPosition.y - 210, 0.4f);
		});
		questUI.SimpleFill(quest, pair.Item2);
		var isSuperQuest = quest.questType == QuestType.Super;
		if (isSuperQuest)
		{
			Localization.Localize(questUI.questName, "quest.super.header");
			Localization.Localize(questUI.questDesc, quest.state.value == QuestProgress.Complete ? "quest.super.desc.finish" : "quest.super.desc");
            if (quest.state.value != QuestProgress.Complete)
            {
				questUI.chestImage.SetSprite(TagEnum.quest_ui, "subquest_reward");
            }
			questUI.icon.SetSprite(TagEnum.quest_ui, "Icon_win");
		}

		yield return new WaitForSeconds(0.1f);
		questUI.animator.SetTrigger("appear");
		yield return new WaitForSeconds(0.4f);
		// Super quests are also read through subquests at pair.Item2, which Push gives as 0 for
		// them.
		questUI.animator.SetTrigger(quest.subquests[pair.Item2].state.value == QuestProgress.Complete ? "to_complete" : "idle");
		yield return new WaitForSeconds(2.5f);
		questUI.animator.SetTrigger("disappear");
        yield return new WaitForSeconds(0.5f);
		_recycleOnStop.Remove(recycleOnStop);
		prefab.Recycle();
	}
}
