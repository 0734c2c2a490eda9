/*
 * Walks a level's stage actions in order, one per call to Next, and drives an InstanceController
 * with each: it queues cutscenes, registers triggers and, for enemy steps, resets mana and combat
 * state, then spawns the pack. The progress index is shared by HasNextStep, GetNextStep and Next,
 * and only Next advances it. A cutscene stored by the previous enemy step is played first and uses
 * up a call without advancing progress. When the actions run out, Next sets the completed-wave
 * count to the number of enemy steps and returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CombatPlayer
{
    public int progress;
    protected List<StageAction> actions;
    protected LevelSteps level;

    public CombatPlayer(LevelSteps steps)
    {
        actions = new List<StageAction>();
        // Steps are added by reference to a new list, so the list can be changed without touching
        // steps.steps.
        steps.steps.ForEach(val => actions.Add(val));
        level = steps;
    }

    public virtual bool HasNextStep()
    {
        return progress < actions.Count;
    }

    public virtual StageAction GetNextStep(InstanceController ic)
    {
        // There is no bounds check here, so callers must check HasNextStep first, as Next does.
        return actions[progress];
    }

    public virtual bool Next(InstanceController ic)
    {
        ic.view.CameraKillTweens();
        ic.ClearLastInput();
        
        // This holds the postPackCutscene stored at the end of an enemy step. It returns true
        // without incrementing progress, so the following call still handles the same step.
        if (ic.queuedCutscene != null)
        {
            ic.PushCommand(
                new Actions.Cutscene(ic.queuedCutscene.name),
                false,
                false,
                false); 
            ic.queuedCutscene = null;
            return true;
        }
        
        if (HasNextStep())
        {
            SoundManager.PlayBattleSound("new_wave_jump_in");

            var cur = GetNextStep(ic);
            if (cur.type == StageActionType.Animation)
            {
                ic.PushCommand(
                    new Actions.Cutscene(cur.cutscene.name),
                    false,
                    false,
                    false);
            }

            if (cur.triggers != null)
            {
                ic.triggers.AddRange(cur.triggers.Clone());
            }

            if (cur.type == StageActionType.Enemy)
            {
                ic.view.SetCamera(null, 0.0f); //just to make sure
                var action = cur;
                // A negative manaOverride means no override. The first wave (progress 0) keeps its
                // current mana, and later waves reset to waveStartMana. For example, manaOverride
                // -1 at progress 2 sets mana to waveStartMana.
                if (action.manaOverride >= 0.0f) ic.player.mana.value = action.manaOverride;
                else if (progress > 0) ic.player.mana.value = GameData.instance.battleDesign.waveStartMana;
                ic.CleanActions();
                ic.CleanInstanceEffects(false);
                ic.combatOngoing.value = false;
                // combatOngoing stays false until the first input action is prepared. Once makes
                // the listener fire for that action only.
                ic.actionPrepare.Where(a => a.IsInputAction()).Once().Listen(() =>
                {
                    ic.packCombatStarted.Send();
                    ic.combatOngoing.value = true;
                });

                // The squad is hidden only on the very first step, and only when that step carries
                // a new-enemy-ability tutorial trigger. EndUnitSpawn receives the same flag.
                var hideEnemySquad = progress == 0 &&
                                     cur.triggers != null &&
                                     cur.triggers.Any(t => t is TutorialUtils.NewEnemyAbilityEncounter);

                if (hideEnemySquad)
                {
                    ic.view.ShowEnemySquad(false);
                }

                ic.enemies.Run(action.packDescription, action.packDescription.backRowSwapped);

                ic.monsterSpawned = true;

                ic.PushCommand(
                    new Actions.EndUnitSpawn(hideEnemySquad),
                    false,
                    false,
                    false);
                ic.levelStagePrepared.Send(ic.level);
                ic.packAppeared.Send(action.packDescription.monsters);
                if (level.source.packsOverride != null &&
                    level.source.packsOverride.Count > 0)
                {
                    // The tutorial stream is sent only while that tutorial's flag is false.
                    if (!ic.root.tutorialCustomTrigger.tutorials["MonsterDetailsExplain"])
                    {
                        ic.root.tutorialCustomTrigger.tutorialStreams["MonsterDetailsExplain"].Send();
                    }
                }

                if (cur.afterAppearCutscene != null)
                {
                    ic.PushCommand(
                        new Actions.Cutscene(action.afterAppearCutscene.name),
                        false,
                        false,
                        false);
                }

                ic.queuedCutscene = action.postPackCutscene;
                
                // This counts each enemy step as it starts. Once all actions are used, the else
                // branch overwrites it with the total number of enemy steps.
                ic.waveComplete.value++;
            }

            progress++;
            ic.root.logger.Log("progress " + progress);
            return true;
        }
        else
        {
            ic.waveComplete.value = actions.Count(val => val.type == StageActionType.Enemy);
            return false;
        }
    }
}
