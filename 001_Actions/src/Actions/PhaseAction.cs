/*
 * Runs a boss phase. After an optional delay it pushes the phase effect onto the caster, then
 * charges each listed enemy ability in turn, waiting for that ability's action to finish or for
 * the caster to fall asleep before the next one. Last, it applies its own ability if the caster is
 * still alive.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Actions
{
    /// <summary>
    /// Костыль - MobAbility это не только фазовое действие которое активируется как триггер проигрывания анимации босса
    /// но MobAbility это и способность босса.
    /// Выделил фазовый анимационный триггер в отдельный класс PhaseAction и всю логику вынес туда.
    /// </summary>
    public class PhaseAction : MobAbility
    {
        public List<string> mobability;
        public EnemyEffect effect;
        public float delay;

        public PhaseAction() : base()
        {
        }

        public override IEnumerator ApplyCoro(InstanceController ic)
        {
            if (delay > 0f)
                yield return new BattleWait(delay);

            if (who.isAlive && effect != null)
                who.PushEffect(effect, false);

            foreach (var abil in mobability)
            {
                // Death between charges stops the rest of the list, and the final ability is also
                // skipped by its own alive check.
                if (who == null || !who.isAlive)
                    break;

                ic.enemies.enemyTurnController.castQueue.Remove(who);
                var abilityId = ic.root.gameData.enemyAbilities.FirstOrDefault(val => val.id == abil).Clone();
                who.StartAbilityCharge(abilityId);

                // The match is by reference to the clone made above, not by id, so only the action
                // for this exact charge resumes the loop.
                yield return
                    new WaitForStreamEvent(
                        ic.actionDone.Where(
                                val => val is MobAbility && (val as MobAbility).ability == abilityId)
                            .MergeWith(who.fellAsleep));
            }

            if (who.isAlive && ability != null)
                yield return new CoroProcess(ability.ApplyCoro(ic, who), null);
        }

        public override bool sequential
        {
            get { return false; }
        }

        public override bool timeBlocking
        {
            get { return false; }
        }

        public override bool Forbidden(InstanceController ic)
        {
            return false;
        }
    }
}
