/*
 * Returns the player from a finished level to the menu, then plays whatever follow-ups the result
 * earns. ApplyCoro hides the level behind a loader and a fade. When a server is in use, it waits
 * until the server is connected and an Ok message has arrived. CheckLevelComplete then rechecks
 * success against the stored map state. On success it waits for downloads and runs queued chest
 * and level-up actions, campaign triggers, cutscenes, marker unlocks and slot appear animations.
 * It ends by sending the level and result on afterLevelFinished and firing completed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnterMenu : MenuAction
{
	private bool success;

	private bool dead;

	public ILevelState level;

	public OnceEmptyStream completed = new OnceEmptyStream();

	public EnterMenu(bool _success, bool _dead, ILevelState _level)
	{
		this.success = _success;
		this.level = _level;
		this.dead = _dead;
	}

	public override IEnumerator ApplyCoro(GameController gc)
	{
		gc.loader.ShowLoader(true);
		MainMenu.inst.dimNode.blocksRaycasts = true;
		gc.instanceScene.StopAnimationsSoftly();
		gc.ui.SetActive(true);
		// Campaign levels (MarkerState) fade to the campaign menu; every other level type fades to
		// the random menu.
		yield return new FadeToMenu(this.level is MarkerState ? MenuCategory.Campaign : MenuCategory.Random);
		gc.instanceScene.Show(false);
		gc.battleTime.value = false;
		gc.suspendReconnect.value = false;
		gc.primalBody.overrideNow = null;
		gc.loader.Unload();
		if (ServerController.instance.useServer)
		{
			if (ServerController.instance.connected.value)
			{
				new PingMessage().Send();
			}
			ServerController.instance.needShowLostConnection.value = true;
			// The listener takes only the first Ok message. The wait below holds the menu until
			// the connection is up and that Ok has arrived, and it has no timeout.
			bool receaved = false;
			((IEmptyStream)ServerController.instance.receavedMessages.Where(delegate(NetMessage message)
			{
				return message is Ok;
			}).FirstOnly()).Listen(() =>
			{
				receaved = true;
			});
			yield return new WaitWhile(() => !ServerController.instance.connected.value || !receaved);
			ServerController.instance.needShowLostConnection.value = false;
		}
		// Runs after the server exchange and before any reward step, because it may clear success
		// and so skip the whole success branch.
		this.CheckLevelComplete();
		gc.loader.ShowLoader(false);
		if (this.success)
		{
			// Only with a server and a chapter above 0. The caption shows the rounded download
			// percentage until progress reaches 1; for example, progress 0.456 shows 46%. The
			// loader is hidden afterwards only if this block showed it.
			if (ServerController.instance.useServer && WwwLoader.loaddAllWwwProgress < 1f && gc.primalBody.currentChapter.value > 0)
			{
				Localization.Localize(gc.loader.caption, "downloading", LocalizationDataType.ui);
				string loading = Localization.GetLocale("downloading", LocalizationDataType.ui);
				bool wasActive = gc.loader.view.activeSelf;
				if (!wasActive)
				{
					gc.loader.ShowLoader(true);
				}
				WwwLoader.speedUpDownload = true;
				yield return new WaitWhile(delegate
				{
					int num = Mathf.RoundToInt(WwwLoader.loaddAllWwwProgress * 100f);
					gc.loader.caption.text = loading + " " + num + "%";
					gc.loader.fill.fillAmount = WwwLoader.loaddAllWwwProgress;
					return WwwLoader.loaddAllWwwProgress < 1f;
				});
				if (!wasActive)
				{
					gc.loader.ShowLoader(false);
				}
			}
			// Queued chest and level-up actions run here, chest first, and each is removed from
			// the queue once it has finished.
			MenuAction showChest = gc.commandQueue.FirstOrDefault((MenuAction val) => val is GiveChest);
			if (showChest != null)
			{
				yield return showChest;
				gc.commandQueue.Remove(showChest);
			}
			// beaten marks a replay: a marker with more than one victory. Replays skip the menu
			// trigger, the post-level action, both cutscenes and the marker unlock.
			bool beaten = false;
			MarkerState markerState = this.level as MarkerState;
			MarkerState nextMarker = null;
			if (markerState != null)
			{
				// The next marker is the first marker in this level's chapter that is still in the
				// Unlock state. If there is none, no unlock runs.
				nextMarker = gc.primalBody.GetChapter(this.level.GetInfo().source.instanceId).markers.FirstOrDefault((MarkerState val) => val.progress.value == MarkerProgress.Unlock);
				if (markerState != null && markerState.victoryCount.value > 1)
				{
					beaten = true;
				}
				if (this.level.GetInfo().source.menuTrigger != null && !beaten)
				{
					gc.primalBody.triggers.Add(this.level.GetInfo().source.menuTrigger);
				}
				if (this.level.GetInfo().source.postLevelAction != null && !beaten)
				{
					this.level.GetInfo().source.postLevelAction.Activate(gc.ic);
					yield return new UIProcess(this.level.GetInfo().source.postLevelAction.Activate(gc), gc, null);
				}
			}
			// The dim node stops blocking raycasts only while the level-up action runs, then
			// blocks again for the cutscenes and the unlock.
			MainMenu.inst.dimNode.blocksRaycasts = false;
			MenuAction levelUp = gc.commandQueue.FirstOrDefault((MenuAction val) => val is ShowLevelUp);
			if (levelUp != null)
			{
				yield return levelUp;
				gc.commandQueue.Remove(levelUp);
			}
			MainMenu.inst.dimNode.blocksRaycasts = true;
			// Each cutscene is skipped on replays, when tutorials are disabled, or when a
			// PlayCutscene with the first cutscene's name is already running or queued.
			if (this.level.GetInfo().source.postLevelCutscene != null && !beaten && !gc.primalBody.tutorialCustomTrigger.disableTutorial && !this.HasDuplicate(gc))
			{
				yield return new PlayCutscene(this.level.GetInfo().source.postLevelCutscene.name, false, true);
			}
			if (this.level.GetInfo().source.postLevelCutscene2 != null && !beaten && !gc.primalBody.tutorialCustomTrigger.disableTutorial && !this.HasDuplicate(gc))
			{
				yield return new PlayCutscene(this.level.GetInfo().source.postLevelCutscene2.name, false, true);
			}
			if (!beaten && nextMarker != null)
			{
				yield return new UnlockMarker(markerState.id, nextMarker.id, this.level.GetInfo().source.instanceId);
			}
			MainMenu.inst.dimNode.blocksRaycasts = false;
			// Random and event slots get their appear animation only after the pet battle tutorial
			// has ended, and never for the level whose id is TutorialRandomLevel.
			if (this.level is RandomLevelSlot && gc.primalBody.tutorialCustomTrigger.endPetBattleTutorial.value && this.level.GetDesc().id != "TutorialRandomLevel")
			{
				yield return new RandomMarkerAppear();
			}
			if (this.level is EventSlot && gc.primalBody.tutorialCustomTrigger.endPetBattleTutorial.value && this.level.GetDesc().id != "TutorialRandomLevel")
			{
				yield return new EventSlotAppear(this.level as EventSlot);
			}
		}
		MainMenu.inst.dimNode.blocksRaycasts = false;
		// Sent whether or not the success branch ran, so listeners get the final result, including
		// a success cleared by CheckLevelComplete.
		gc.afterLevelFinished.Send(new UniRx.Tuple<ILevelState, bool>(this.level, this.success));
		this.completed.Send();
		yield break;
	}

	/// <summary>
	/// Can only clear success, never set it. For a campaign marker, success is cleared when this
	/// level's beaten flag differs from the matching marker in the chapter list. A missing chapter
	/// or marker returns early.
	/// </summary>
	private void CheckLevelComplete()
	{
		if (this.level is MarkerState)
		{
			LocalMapState localMapState = GameController.instance.primalBody.chapters.FirstOrDefault((LocalMapState val) => val.id == this.level.GetDesc().instanceId);
			if (localMapState == null)
			{
				return;
			}
			MarkerState elementById = Utils.GetElementById<MarkerState>(localMapState.markers, this.level.id);
			if (elementById == null)
			{
				return;
			}
			if (this.level.beaten != elementById.beaten)
			{
				this.success = false;
			}
		}
		if (this.level is RandomLevelSlot)
		{
			LevelSlot levelSlot = GameController.instance.reactiveBody.Value.randomMapController.levelSlots.FirstOrDefault((LevelSlot val) => val.id == this.level.id);
			// Success survives only if the slot is gone from the random map controller, or if it
			// is TutorialRandomLevel with a kill count different from the level's. For example, a
			// regular slot that is still present always fails here.
			this.success = (this.success && (levelSlot == null || (levelSlot.killCount != this.level.killCount && levelSlot.id == "TutorialRandomLevel")));
		}
	}

	/// <summary>
	/// Takes the first running PlayCutscene, or the first queued one if none is running, and
	/// compares it with the first post-level cutscene's name. Both cutscene checks use this same
	/// name.
	/// </summary>
	private bool HasDuplicate(GameController gc)
	{
		PlayCutscene playCutscene = gc.currentlyExecuting.OfType<PlayCutscene>().FirstOrDefault<PlayCutscene>() ?? gc.commandQueue.OfType<PlayCutscene>().FirstOrDefault<PlayCutscene>();
		return playCutscene != null && playCutscene.cutsceneId == this.level.GetInfo().source.postLevelCutscene.name;
	}
}
