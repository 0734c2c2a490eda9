/*
 * Concrete battle actions, each run as a coroutine by ApplyCoro against an InstanceController.
 * They cover tutorial captions, cutscenes, enemy repositioning and swaps, grouping of actions, and
 * enemy death. The overridden flags (sequential, timeBlocking, tickBlocking, serverIgnore,
 * suspendBlindOnes) tell the code that schedules actions how each one must be handled. EnemyDeath
 * carries the most logic: it grants kill rewards, runs deathrattles, frees the enemy's slot and
 * advances the kill count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using Newtonsoft.Json;

namespace Actions
{
    public class Tutorial : BattleAction
    {
        string caption;

        public Tutorial(string text)
        {
            caption = text;
        }
        public override bool suspendBlindOnes
        {
            get
            {
                return true;
            }
        }
        public override IEnumerator ApplyCoro(InstanceController ic)
        {
            // The screen is dimmed while the bubble is shown and only undimmed after the bubble's
            // process finishes.
            MainMenu.inst.dimState.value = new DimState(0.5f, 0.5f, -1, true);
            yield return new CoroProcess (ic.hud.bubbleController.Show (caption), ic);
            MainMenu.inst.dimState.value = new DimState(0, 0.3f, -1, true);
        }
    }

    public class RepositionAction : BattleAction
    {
        public RepositionAction()
        {
        }

        public override bool sequential
        {
            get
            {
                return true;
            }
        }

        public override IEnumerator ApplyCoro(InstanceController ic)
        {
            ic.enemies.Reposition();
            yield return ic.view.GetWait(0.25f);
        }
    }

    public class CycleSwap : InputAction
    {
        public BaseAbility src;
        public bool interrupted = false;
        public bool byAbility = true;
        public CycleSwap()
        {
        }

        public CycleSwap(BaseAbility source = null)
        {
            src = source;
        }

        public override bool sequential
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

        public override IEnumerator ApplyCoro(InstanceController ic)
        {
            // When interrupted is set, the action ends without shuffling.
            if (interrupted) yield break;

            ic.enemies.Shuffle(false, src);
        }
    }

    /// <summary>
    /// Implementing IEnumerable together with an Add method lets a block be built with collection
    /// initializer syntax.
    /// </summary>
    public class ActionBlock : BattleAction, IEnumerable
    {
        List<BattleAction> actions = new List<BattleAction>();

        public ActionBlock(IEnumerable<BattleAction> items)
        {
            actions.AddRange(items);
        }


        public override IEnumerator ApplyCoro(InstanceController ic)
        {
            foreach (var el in actions)
            {
                // Each contained action is yielded in order for whatever drives the coroutine to
                // handle.
                yield return el;
            }
        }
        public System.Collections.IEnumerator GetEnumerator()
        {
            return actions.GetEnumerator();
        }

        public void Add(BattleAction proc)
        {
            actions.Add(proc);
        }
    }

    public class Cutscene : BattleAction
    {
        public Action<InstanceController> onComplete = (ic) => { };
        string cutscene;
        bool keepDim;
        public Cutscene(string desc, bool keepDimSate = false)
        {
            cutscene = desc;
            keepDim = keepDimSate;
        }
        public override bool timeBlocking
        {
            get
            {
                return true;
            }
        }
        public override bool tickBlocking
        {
            get
            {
                return true;
            }
        }
        public override bool serverIgnore
        {
            get
            {
                return true;
            }
        }
        public override bool suspendBlindOnes
        {
            get
            {
                return true;
            }
        }
        public override IEnumerator ApplyCoro(InstanceController ic)
        {
            ic.root.logger.Log("Playing cutscene " + cutscene);
            // Input is cleared before and after the dialogue, and pause requests queued during it
            // are removed, so nothing entered during the cutscene acts once it ends. The game
            // stays paused until pause is disposed.
            ic.ClearLastInput();
            var pause = ic.paused.AffectUnsafe(true);
            yield return new ActionProcess(ic.view.PlayDialogue(cutscene, keepDim), ic);
            ic.ClearLastInput();
            ic.commandsQueue.RemoveAll(val=>val is PauseGame);
            pause.Dispose();
            onComplete(ic);
            ic.root.logger.Log("Playing cutscene complete " + cutscene);
        }
    }

    public class EnemyDeath : BattleAction
    {
        public Unit subject;
        public float deathTime = 0;

        public EnemyDeath(Unit _initiator)
        {
            subject = _initiator;
        }

        [JsonIgnore]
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

        public override IEnumerator ApplyCoro(InstanceController ic)
        {
            if (!subject.isAlive)
            {
                yield break;
            }
            EnemyType type = subject.type;

            // Deathrattles are gathered from both effects and passives before the slot is cleared,
            // and the position is read while it is still set.
            var deathrattles = subject.effects.Where(eff => eff is Deathrattle).Cast<Deathrattle>().ToList();
            deathrattles.AddRange(subject.passives.Where(eff => eff is Deathrattle).Cast<Deathrattle>());
            ic.enemies.deadEnemies.Add(subject.mi);
            var pos = subject.position.value;
            
            // Summoned monsters give no reward and do not count as kills.
            if(!subject.mi.summoned)
            {
                // The monster's own drop takes priority; otherwise the game data drop matching its
                // type and the level's location type is used. Multipliers are then set on the
                // result of Utils.Clone, not on the looked-up pack.
                RewardPack reward = (subject.mi.drop != null)? subject.mi.drop:
                    (GameData.instance.drops.FirstOrDefault (val => val.type == subject.mi.monsterType && val.source == ic.levelSteps.source.locationType));
                reward = Utils.Clone(reward);
                if (reward != null)
                {
                    // Entry ic.killCount of the level's killCount list sets the decrease tier, or
                    // 0 past the list's end; tiers are capped at 2. Example: list [0, 1, 3] with
                    // ic.killCount 2 gives mult 3, which reads tier 2.
                    var mult = ic.level.killCount.Count > ic.killCount ? ic.level.killCount[ic.killCount] : 0; 
                    float expModif = GameData.instance.battleDesign.KilledMonsterExpDecrease[Math.Min(mult, 2)];
                    float resModif = GameData.instance.battleDesign.KilledMonsterResDecrease[Math.Min(mult, 2)];

                    foreach(var item in reward.items)
                    {
                        if(item is RewardResources)
                        {
                            item.specificMultiplier = resModif * ic.resourceBonusMultiplier.value;
                        }
                        else if(item is RewardExperience)
                        {
                            // In the tutorial level, while mult is 0, experience is set to the
                            // tutorial amount.
                            if(mult == 0 && ic.level.id == "TutorialRandomLevel")
                            {
                                RewardExperience reward1 = item as RewardExperience;
                                reward1.count = GameData.instance.battleDesign.tutorNodeMonsterExp;
                                reward1.isRolled = true;
                            }
                            item.specificMultiplier = expModif;
                        }
                        item.sourceMonstersType = subject.mi.monsterType;
                    }
                    reward.Apply (ic.root, ic.levelSteps, 1f, true, (int)subject.mi.level);
                    ic.collectedRewards.Add(reward);
                    ic.view.SpawnResource(reward, pos);
                }
            }
            if (deathTime > 0)
            {
                yield return ic.view.GetWait(deathTime);
            }
            if (deathrattles.Count > 0)
            {
                foreach (var effect in deathrattles)
                {
                    // Front explosions and strikes run inline, with a 0.2-second gap between them.
                    // Resurrection, self-replacement and death animations push their action and
                    // run their coroutine. Any other deathrattle first frees the slot and then
                    // pushes its action.
                    if(effect is DeathFrontExplosion || effect is DeathStrike)
                    {
                        yield return new ActionProcess(effect.ActivateCoro(), ic, true);
                        yield return ic.view.GetWait(0.2f);
                    }
                    else if(effect is Resurrection || effect is ReplaceSelf || effect is DeathAnimation)
                    {
                        ic.PushCommand(effect.Activate(), false, false, false);
                        yield return new ActionProcess(effect.ActivateCoro(), ic, true);
                    }else
                    {
                        ic.enemies.ClearSlot(pos, false, false);
                        ic.PushCommand(effect.Activate(), false, false, false);
                    }
                }
            }else
            {
                ic.enemies.ClearSlot(pos, false, false);
                yield return ic.view.GetWait(0.25f);
            }
            if(!subject.mi.summoned)
            {
                // The count rises only after the death has finished, so the next kill reads the
                // next entry in the level's list.
                ++ic.killCount;
                ic.root.logger.Log("increase killcount: " + ic.killCount + " tick: " + ic.tickCount);
            }
        }
    }
}
