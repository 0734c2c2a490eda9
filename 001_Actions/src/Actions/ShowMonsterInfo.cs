/*
 * Shows a monster's info panel as a blocking pre-battle action, in one of two modes. With a
 * cutscene name it runs an introduction: the squad appears, a new-monster banner and zoom wait for
 * a tap, then the cutscene plays. Without one it pauses the battle and previews the monster's
 * first ability until a tap. Both modes stop time, block attacks and raycasts, and hide the other
 * enemy nodes while this one moves to slot 0. Afterwards the nodes, panel, dim and handles are
 * restored.
 */
using System.Collections;
using System.Collections.Generic;
using System;


namespace Actions
{
	public class ShowMonsterInfo : SingletonAction
	{
		/// <summary>
		/// front is set only here, so the hide-others and move-to-front steps run every time.
		/// </summary>
		bool front = true;
		Unit enemy;
		string anim;
		List<string> previewAbilities;

		public ShowMonsterInfo(Unit e, string cutscene = "", List<string> discover = null)
		{
			enemy = e;
			anim = cutscene;
			previewAbilities = discover;
		}

		public override bool tickBlocking
		{
			get
			{
				return true;
			}
		}

		public override bool timeBlocking
		{
			get
			{
				return true;
			}
		}

		public override bool sequential
		{
			get
			{
				return true;
			}
		}

		public override bool beforeBattle
		{
			get
			{
				return true;
			}
		}

		public override IEnumerator ApplyCoro(InstanceController ic)
		{
			// A non-empty cutscene name selects the introduction mode.
			bool isIntroduction = !string.IsNullOrEmpty(anim);
			// A dead enemy returns before any state is taken, so there is nothing to release.
			if (enemy.isDead)
			{
				yield break;
			}
			ic.hud.ShowUIFade(false);
			IDisposable affectStopTime = ic.stopTime.AffectUnsafe(true);
			InputController.instance.blockAttacks = true;
			// Introductions do not hold the paused cell; the empty disposable lets the final
			// Dispose call run the same way in both modes.
			IDisposable pause = isIntroduction ? ((IDisposable)new CellUtils.EmptyDisposable()) : ic.paused.AffectUnsafe(true);
			var currentUnitView = ic.view.GetEnemyNode(enemy);
			var enemyNodes = ic.view.GetEnemyNodes();
			yield return new BattleWait(0.1f);
			SoundManager.PlaySoundUI("NewMonsterIntro");
			MainMenu.inst.dimNode.blocksRaycasts = true;
			// Without a passed list, one is built from the monster's ability cutscene lookup, and
			// it may stay empty.
			if (previewAbilities == null)
			{
				previewAbilities = new List<string>();
				var preview = EnemyAbilityPlayer.FindAbilityCutscene(enemy.mi);
				if (preview != null)
					previewAbilities.Add(preview);
			}
			if (isIntroduction)
			{
				ic.view.ShowEnemySquad(true);
				yield return new BattleWait(0.1f);
			}

			if (front)
			{
				enemyNodes.ForEach(view =>
				{
					if (currentUnitView != view)
						view.Hide(true, 0f);
				});
				currentUnitView.SwitchPosition(0);
			}
			if (isIntroduction)
			{
				yield return new BattleWait(1.2f);
				ic.hud.monsterInfo.introEffect.SetActive(true);
				ic.hud.monsterInfo.newMosnterText.text = Localization.GetLocale("monsterInfo.newMonster");
				ic.hud.monsterInfo.SetIntroPreviewName(enemy.mi.name);
				CameraController.instance.SetZoom(7f, 0.5f);
				ic.hud.monsterInfo.introEffect.gameObject.SetActive(true);
				yield return ic.view.GetWait(1.5f);
				yield return new WaitForStreamEvent(InputController.instance.touchDown);
				ic.hud.monsterInfo.introAnimator.SetTrigger("end");
				yield return ic.view.GetWait(0.5f);
				ic.view.FadeBehindMonster(0.5f, 0.5f);
			}
			else
			{
				yield return ic.view.GetWait(0.3f);
				if (previewAbilities == null)
					MainMenu.inst.dimState.value = new DimState(0.5f, 0, 0.5f);
				else
					ic.view.FadeBehindMonster(0.5f, 0.5f);
				yield return ic.view.GetWait(0.3f);
			}
			ic.hud.monsterInfo.introEffect.gameObject.SetActive(false);
			// The last argument is true only outside introductions.
			ic.hud.monsterInfo.Show(enemy, true, previewAbilities, !isIntroduction);
			if (isIntroduction)
			{
				CameraController.instance.SetZoom(8.6f, 0.5f);
				ic.hud.monsterInfo.previewName.transform.parent.gameObject.SetActive(false);
				yield return ic.view.GetWait(0.5f);
				yield return new Cutscene(anim, true);
			}
			else
			{
				// Only the first preview ability plays. It is handed to whatevewExecuter rather
				// than yielded, so this coroutine goes on to the tap wait.
				if (previewAbilities != null && previewAbilities.Count > 0)
				{
					ic.whatevewExecuter.Execute(EnemyAbilityPlayer.Play(previewAbilities[0], enemy, ic));
				}
				yield return new WaitForStreamEvent(InputController.instance.touchDown);
			}
			// Stops the preview in either mode, including one still running when the tap came.
			EnemyAbilityPlayer.Stop();
			if (front)
			{
				// The node returns to its unit's real slot; only other nodes that still hold an
				// enemy are shown again.
				currentUnitView.SwitchPosition(enemy.position.value);
				enemyNodes.ForEach(view =>
				{
					if (currentUnitView != view && view.actualEnemy != null)
						view.Hide(false, 0.4f);
				});
			}
			ic.hud.monsterInfo.Hide();
			MainMenu.inst.dimState.value = new DimState(0, 0.5f, 0.4f);
			ic.view.FadeBehindMonster(0, 0.5f);
			yield return ic.view.GetWait(0.4f);
			// The HUD fades back in only once doneWithIntros is set.
			if (ic.doneWithIntros)
				ic.hud.ShowUIFade(true);
			yield return ic.view.GetWait(0.5f);
			MainMenu.inst.dimNode.blocksRaycasts = false;
			InputController.instance.blockAttacks = false;
			// Handles are released last, after the dim and fade waits.
			pause.Dispose();
			affectStopTime.Dispose();
		}
	}
}
