/*
 * IceShell places a timed shield that scales down damage taken by the player from qualifying
 * enemies. The reduction grows with the number of blue cards in hand. The action computes the
 * final percentage once at cast time, and the effect applies it through the player hit processor
 * while it is active.
 */
using System;
using System.Collections;
using System.Linq;

[Serializable]
public class IceShell : DamageAbility {
    [AbilityAttrib(4)]
    [IsChance]
    public Stats.DamageReduction blockPercent = new Stats.DamageReduction();
    [AbilityAttrib(5)]
    [IsChance]
    public Stats.DamageReductionBonus sinergyPercent = new Stats.DamageReductionBonus();
	[AbilityAttrib(6)]
	[IsTime]
	public Stats.Duration duration = new Stats.Duration();
	public override IEnumerator Push() {
        yield return new IceShellAction(target, Hit(), this);
    }
    public override void CheckEffectiveness(InstanceController ic) {
        // Rated optimal when some living enemy without ink is at least 80% through charging an
        // Attack-class ability.
        isEffective.value = ic.enemies.aliveEnemies.Any(e => e.castingAbility.value != null && e.castingAbility.value.abilityClass == AbilityClass.Attack && e.absoluteChargeProgress.value >= 0.8f && !e.HasEffect<InkEffect>()) ? Efficiency.Optimal : Efficiency.Working;
    }
    public class IceShellAction : TargetedAction {
        public IceShellAction(AbilityTarget intarget, HitInfo hitinfo, BaseAbility src) :
            base(intarget, hitinfo, src) {}

        public override IEnumerator Do(InstanceController ic, Unit target) {
            var abil = source as IceShell;
            var countBlue = 0;
            // Blue cards are counted once, when the action runs; hand changes later do not alter
            // the shield.
            ic.abilityController.hand.ForEach(ability => { if (ability.color == CollorType.Blue) countBlue++; });
            // For example, a base of 0.3, a bonus of 0.1 per card and 2 blue cards give 0.5. The
            // clamp keeps the result between 0 and 1, so the damage is never negated or increased.
            var bonus = Utils.Clamp(abil.blockPercent.value + abil.sinergyPercent.value * countBlue, 0.0F, 1.0F);
            ic.PushEffect(new IceShellEffect { duration = abil.duration.value, power = abil.power.value , blockPercent = bonus });
            yield break;
        }
    }

    public class IceShellEffect : InstanceEffect {

        public float blockPercent;
        public float power;
        IEffectViewProxy anim;
        public override void Spread() {
            base.Spread();
            anim = root.view.ApplyEffectToSquad("Ice_shield", this);
            // With blockPercent 0.5, an incoming hit of 40 from a qualifying unit becomes 20.
            collect = root.playerHitProcessor.Affect(this, result => {
                var unit = result.unit;
                // Only Base-type monsters with a level no higher than power have their damage cut;
                // all others, and hits from no unit (a bleed tick), hit at full strength.
                if (unit != null && unit.mi.level <= power && unit.mi.monsterType == MonsterType.Casual)
                    result.damage *= (1 - blockPercent);
                return result;
            });
        }
        public override void ToSleep() {
            // anim is set in Spread, so the end trigger relies on Spread having run first.
            anim.SetTrigger("end");
            base.ToSleep();
        }
    }
}
