/*
 * Plays scripted cutscenes step by step and records in persisted state whether one is running.
 * DummyDialogueController runs only the step actions, with no characters, bubbles or dimming.
 * DialogueControllerStateData carries the running cutscene's name and active flag; after a restart
 * it replays a cutscene marked for restore once a menu category is shown. DialogueController.Play
 * drives the full presentation for each step: dim, highlight, character view, tutorial card,
 * speech bubble, a skippable wait and the step's actions. Afterwards it restores the UI, runs
 * queued after-cutscene callbacks and clears the active flag.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MsgPack.Serialization;
using UniRx;
using System;
using Random = UnityEngine.Random;
using System.Diagnostics;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class DummyDialogueController
{
    /// <summary>
    /// Each step activates all its actions and waits 0.05 s; then, for each action, it starts the
    /// coroutine part in the background and waits for the blocking part. A post action's blocking
    /// part is started but not awaited; without a post action the routine waits half a second.
    /// </summary>
    public IEnumerator ApplyRawLogics(CutsceneDescription cutscene, InstanceController ic)
    {
        if (cutscene == null) yield break;
        
        ic.root.dialogueControllerStateData.active.value = true;
        ic.root.dialogueControllerStateData.currentDialogue = cutscene.name;
        //  Далее по стэйтам.
        foreach (var step in cutscene.steps)
        {
            foreach (var a in step.customActions) a.Activate(ic);
            yield return new BattleWait(0.05);
            foreach (var act in step.customActions)
            {
                ic.whatevewExecuter.Execute(new CoroProcess(act.ActivateCoro(ic), null));
                yield return new CoroProcess(act.ActivateBlocking(ic), null);
            }
        }

        if(cutscene.postAction != null)
        {
            cutscene.postAction.Activate(ic);
            ic.whatevewExecuter.Execute(cutscene.postAction.ActivateBlocking(ic), null);
        }
        else
        {
            yield return ic.view.GetWait(.5f);
        }

        ic.root.dialogueControllerStateData.active.value = false;
    }

    /// <summary>
    /// An unknown name gives a null cutscene, so the routine ends at once without touching the
    /// state.
    /// </summary>
    public IEnumerator PlayDialogue(string cutscene, InstanceController ic)
    {
        var cs = GameData.instance.cutscenes.FirstOrDefault(val => val.name == cutscene);
        return ApplyRawLogics(cs, ic);
    }
}

//Данные которые пишутся на сервере
[Serializable]
public class DialogueControllerStateData
{
    [MessagePackMember(0)]
    [MsgPack.Serialization.MessagePackRuntimeType]public string currentDialogue;
    [MessagePackMember(1)]
    public Cell<bool> active = new Cell<bool>();
    
    /// <summary>
    /// Acts only when the saved state says a cutscene was running and that cutscene allows restore
    /// after restart.
    /// </summary>
    public void RestoreDialogue(PrimalBody primalBody)
    {
        if(!active.value) return;
        var lastCutscene = primalBody.gameData.cutscenes.FirstOrDefault(val => val.name == currentDialogue);
        if(lastCutscene == null || !lastCutscene.restoreAfterRestart) return;
        IDisposable menuCategoryDisposable = null;
        var restored = false;
        // Ждем момента когда убежал центральный, а на его месте остался пустой или что-нибудь иное.
        menuCategoryDisposable = MainMenu.getCurrentState.Bind(val =>
        {
            if(restored || val.category == MenuCategory.None) return;
            restored = true;
            if(menuCategoryDisposable!=null) menuCategoryDisposable.Dispose();
            GameController.instance.PushCommand(new SwitchMenu(lastCutscene.restoreMenuCategory), false, false);
            GameController.instance.PushCommand(new PlayCutscene(lastCutscene.name, false, true), false, false);
        });
        // A menu already open restores during Bind, before the disposable is assigned.
        if(restored) menuCategoryDisposable.Dispose();
    }
}

public class DialogueController : InstanceBehaviour
{

	public BubbleController bubbles;
	public static DialogueController inst;
	public DialogueView currentDialogueView;


	/// <summary>
	/// The static inst is what DoAfterCutscene reaches; it points at the most recently awakened
	/// instance.
	/// </summary>
	public void Awake()
	{
		inst = this;
	}
	BattleCardView tutorialCard;

	public void Start()
	{
		tutorialCard = ObjectLocator<BattleCardViewLocator>.Get("tutorial_card").GetComponent<BattleCardView>();

		// Without a body yet, the state is taken and restored on each reactiveBody update.
		if (primalBody != null)
		{
			stateData = primalBody.dialogueControllerStateData;
			stateData.RestoreDialogue(primalBody);
		}
		else
		{
			GameController.instance.reactiveBody.ListenUpdates(body =>
			{
				this.stateData = body.dialogueControllerStateData;
				stateData.RestoreDialogue(body);
			});
		}
	}

	/// <summary>
	/// Looks up by trimmed name and returns null, not an empty routine, when none matches.
	/// </summary>
	public IEnumerator Play(string cutscene, bool keepDim = false)
	{
		var c = primalBody.gameData.cutscenes.FirstOrDefault(val=>val.name == cutscene.Trim());
		if(c != null)
			return Play(c, keepDim);
		Logger.Say("#Cutscene " + cutscene + " not found!");
		return null;
	}

	ConnectionCollector collect = new ConnectionCollector();

	public List<Action<InstanceController>> afterCutsceneEnded = new List<Action<InstanceController>>();

	public DialogueControllerStateData stateData;

	/// <summary>
	/// Needs stateData set by Start, and at least one step when keepDim is false. overrideUI holds
	/// the HUD state to restore at the end; steps with overridesUI replace it.
	/// </summary>
	public IEnumerator Play(CutsceneDescription cutscene, bool keepDim = false)
	{
		var dimState = false;
		var cardState = false;
		var swapState = false;
		var sw = new Stopwatch();
		var localiticStepIndex = 1;
		var overrideUI = ic.hud != null ? ic.hud.currentUIState : UIVisibilityState.all;

		if (!keepDim && ic.hud!=null)
			ic.hud.ShowUI(cutscene.steps.First().uiOverride);
		stateData.active.value = true;
		stateData.currentDialogue = cutscene.name;
		
		foreach (var step in cutscene.steps)
		{
			// A dead player stops the remaining steps, but the cleanup after the loop still runs.
			if (ic.player.dead.value) break;

			if (!string.IsNullOrEmpty(step.sound))
				SoundManager.PlaySoundUI(step.sound);

			MainMenu.inst.uiBlocker.SetActiveFast(step.blockUIPresses);

			sw.Reset();
			sw.Start();
			if (!keepDim)
			{
				if (step.dim)
				{
					// dimState holds the previous step's dim flag, so consecutive dimmed steps set
					// the 0.4 dim only once instead of restarting the fade.
					if (!dimState)
						MainMenu.inst.dimState.value = new DimState(0.4f, 0.3f);
				}
				else
					MainMenu.inst.dimState.value = new DimState(0f, 0.3f);
			}

			if (step.showHp && !keepDim)
			{
				if (mainHud != null)
					mainHud.enemyHpCutscene.ShowMonster(ic.enemies.front, false);
			}
			else if (!keepDim && mainHud != null)
				mainHud.enemyHpCutscene.Clear();
		
			foreach (var act in step.customActions)
			{
				act.Activate(ic);
			}

			yield return new BattleWait(0.05f);
				

			Transform highlightParent = null;
			TutorialTarget highlightTarget = null;
			if (!string.IsNullOrEmpty(step.highlightObject))
			{
				// The target is looked up in the main menu first, then among the HUD cutscene
				// node's children, inactive ones included. It is reparented under the highlight
				// node for the step and moved back to highlightParent after the step's actions.
				highlightTarget = MainMenu.GetTutorialItem(step.highlightObject) ??
				                  ic.hud.cutsceneNode.GetComponentsInChildren<TutorialTarget>(true)
					                  .FirstOrDefault(val => val.tutorialId == step.highlightObject);

				highlightParent = highlightTarget.rect.parent;
				if (highlightTarget.hasCustomAnimation)
					highlightTarget.GetComponent<Animator>().SetTrigger("tutorial");
				else
					MainMenu.inst.restrictor.Highlight(true, highlightTarget.rect);

				highlightTarget.rect.SetParent(MainMenu.inst.highlightNode.transform, true);
			}
			else
			{
				MainMenu.inst.restrictor.target = null;
				MainMenu.inst.restrictor.Highlight(false, null);
			}

			// The previous character view is hidden when the speaker changes; views are matched by
			// name, so the same speaker keeps its view between steps.
			if (currentDialogueView != null && currentDialogueView.name != step.character)
				currentDialogueView.gameObject.SetActive(false);

			if (step.character != "none")
			{
				primalBody.logger.Log(step.character + ", " + step.customActions + ", " + step.animation, false);

				float time = step.duration;
				// Monsters, bosses and AdviceMedium bubbles get no character view; only the bubble
				// is shown.
				if (step.character != "monster" && !step.character.Contains("Boss") && step.bubbleType != BubbleType.AdviceMedium)
				{
					
					if (currentDialogueView == null || currentDialogueView.name != step.character)
					{
						var go = CreateActor(step.character);

						go.SetActive(true);

						currentDialogueView = go.GetComponent<DialogueView>();

						go.transform.SetParent(ObjectLocator<DialogueNodeLocator>.Get(currentDialogueView.viewParentType.ToString()).transform);
						// A new actor sits at local offset 500 for one 0.1 s wait, then moves to
						// the parent's origin.
						go.transform.localPosition = Vector3.one * 500;
						go.transform.localRotation = Quaternion.identity;
						go.name = step.character;

						yield return new BattleWait(0.1f);

						go.transform.localPosition = Vector3.zero;
					}
					currentDialogueView.anim.Play(step.animation);

					if (currentDialogueView.transformNode != null)
					{
						var scale = currentDialogueView.transformNode.localScale;
						scale.x = step.characterFlip ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
						currentDialogueView.transformNode.localScale = scale;
					}

					// A duration of exactly 1 means the animation clip length is used.
					time = step.duration == 1 ? (currentDialogueView.anim.GetClip(step.animation).length) : step.duration;
				}


				// The tutorial card stays up across steps that name a card and fades on the first
				// step that does not.
				if (!string.IsNullOrEmpty(step.card))
				{
					tutorialCard.gameObject.SetActive(true);
					tutorialCard.Fill(ic.root.MaterializeCard(step.card, true), true);
					tutorialCard.animator.ResetTrigger("Idle");
					tutorialCard.animator.SetTrigger("Appear");
					cardState = true;
					yield return ic.view.GetWait(0.5f);
				}
				else
				{
					if (cardState)
						tutorialCard.animator.SetTrigger("Fade");
					cardState = false;
				}

				// A text containing "!clear" removes bubbles and waits the step duration instead
				// of showing a bubble.
				if (!step.text.Contains("!clear"))
				{
					var cf = step.characterFlip;
					var bubblePos = step.bubblePosition;
					if (step.character != "monster" && step.character.Contains("Boss"))
					{
						var enemy = ic.enemies.aliveEnemies.FirstOrDefault(val => val.mi.id == step.character);
						if (enemy!=null)
						{
							var find = enemy.position.value;
							// A boss in position 1 flips the bubble; in position 2 the bubble keeps
							// its default height and is shifted.
							cf |= find == 1;
							bubblePos = find == 2 ? BubblePosition.none : bubblePos;
							if (find == 2)
								bubbles.ShiftPopup(find, step.bubbleType);
						}
					}

					gameController.commandProducer.Execute(
						bubbles.ShowAdvanced(
							step.text,
							step.bubbleType,
							bubblePos,
							step.character,
							cf,
							true,
							step.bubbleDelay));
				}
				else
				{
					bubbles.Clear();
					yield return ic.view.GetWait(step.duration);
				}
				
				// Touches during skipIgnoreTime are ignored; after it, a touch, a dim-node click
				// or the rest of the time ends the step. With duration 3 and skipIgnoreTime 1, the
				// step lasts 1 s plus up to 2 s more; a step with wait set ends only on input.
				yield return ic.view.GetWait(step.skipIgnoreTime);

				yield return new AnyFinished()
				{
					new WaitForStreamEvent(inputController.anyTouch),
					ic.view.GetWait(!step.wait ? time - step.skipIgnoreTime : float.MaxValue),
					new WaitForStreamEvent(ZergEngineTools.ClickStream(MainMenu.inst.dimNode.GetComponent<Button>(), "TapButton"))
				};
			}
			else
			{
				// Steps with character "none" drop the current view and just wait their duration.
				if(step.text.Contains("!clear"))
					bubbles.Clear();

				if (currentDialogueView != null)
				{
					currentDialogueView.gameObject.SetActive(false);
					currentDialogueView = null;
				}

				yield return ic.view.GetWait(step.duration);
			}

			if (step.overridesUI)
			{
				overrideUI = step.uiOverride;
				ic.hud.ShowUI(overrideUI);
			}

			// Second pass over the actions: the coroutine part runs in the background, while the
			// UI part and then the blocking part are awaited in turn.
			foreach (var act in step.customActions)
			{
				ic.whatevewExecuter.Execute(new CoroProcess(act.ActivateCoro(ic)));
				yield return new UIProcess(act.Activate(gameController), gameController);
				yield return new CoroProcess(act.ActivateBlocking(ic));
			}

			if (highlightTarget != null)
			{
				highlightTarget.rect.SetParent(highlightParent, true);
				if (highlightTarget.hasCustomAnimation)
					highlightTarget.GetComponent<Animator>().SetTrigger("idle");
			}

			MainMenu.inst.restrictor.Highlight(false, null);

			dimState = step.dim;

			sw.Stop();

			// Only steps with an analytics stage report, sending the step's elapsed time in
			// seconds rounded to two decimals.
			if (!string.IsNullOrEmpty(step.localyticsStage))
			{
				AnalyticsUtils.Tutorial(
					cutscene.localyticsName,
					Math.Round(sw.Elapsed.TotalSeconds, 2).ToString(),
					step.localyticsStage,
					cutscene.name
				);
				localiticStepIndex++;
			}

		}

		if (currentDialogueView != null)
		{
			currentDialogueView.gameObject.SetActive(false);
			currentDialogueView = null;
		}

		bubbles.Clear();
		MainMenu.inst.uiBlocker.SetActiveFast(false);
		
		if (cutscene.postAction != null)
		{
			// Queued ShowMonsterInfo commands are dropped before the post action runs, and its
			// blocking part is started without waiting.
			ic.commandsQueue.RemoveAll(action => action is Actions.ShowMonsterInfo);
			cutscene.postAction.Activate(ic);
			ic.whatevewExecuter.Execute(cutscene.postAction.ActivateBlocking(ic));
		}
		else
		{
			// Without a post action, the dim fades out over 0.5 s if the last step was dimmed,
			// then the routine waits 0.5 s.
			if (dimState && !keepDim)
				MainMenu.inst.dimState.value = new DimState(0f, 0.5f);
			yield return ic.view.GetWait(0.5f);
		}

		MainMenu.inst.restrictor.Highlight(false, null);
		if (!keepDim && ic.hud != null)
			ic.hud.ShowUI(overrideUI);

		// Callbacks registered through DoAfterCutscene run once and the list is cleared; the
		// active flag is reset last.
		foreach (var action in afterCutsceneEnded)
			action(ic);

		primalBody.logger.Log(cutscene.name + " has finished!", false);
		afterCutsceneEnded.Clear();
		MainMenu.inst.dimNode.blocksRaycasts = false;
		tutorialCard.gameObject.SetActive(false);
		collect.DisconnectAll();
		stateData.active.value = false;

	}

	public static void DoAfterCutscene(Action<InstanceController> act)
	{
		inst.afterCutsceneEnded.Add(act);
	}

	public static GameObject CreateActor(string character)
	{
		// A cached actor is matched when its name contains the character string. Otherwise a
		// prefab is loaded from Resources under Prefabs/DialogueView, instantiated and cached; a
		// missing prefab gives null.
		var cash = InstanceLoader.instance.cashedActor.FirstOrDefault(val => val.name.Contains(character));
		if (cash != null)
			return cash;

		var asset = UnityEngine.Resources.Load("Prefabs/DialogueView/" + character);
		if (asset == null)
			return null;
		else
		{
			var dia = Instantiate(asset) as GameObject;
			InstanceLoader.instance.cashedActor.Add(dia);
			return dia;
		}
	}
}
