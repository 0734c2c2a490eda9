/*
 * IceBomb places a timed effect on the squad. When the effect ends, it damages and tries to freeze
 * whichever enemy is in front at that moment. Stat values are copied at cast time, but the hit
 * itself is built only at detonation.
 */
using System;
using System.Collections;

[Serializable]
public class IceBomb : DamageAbility {
    [AbilityAttrib(4)]
    public Stats.FreezeChance freezeChance = new Stats.FreezeChance();
    [AbilityAttrib(5)]
    public Stats.FreezeDuration freezeDuration = new Stats.FreezeDuration();
    [AbilityAttrib(6)]
	[IsTime]
	public Stats.ChargeTime duration = new Stats.ChargeTime();

	public override IEnumerator Push() {
        IceBombEffect effect = new IceBombEffect {
            duration = duration.value, 
            freezeChance = freezeChance.value, 
            freezeDuration = freezeDuration.value, 
            power = power.value,
            hitGen = () => {
                var hit = Hit();
                hit.antiShields = true;
                return hit;
            }
        };
        root.PushEffect(effect);
        yield return null;
        root.view.ApplyEffectToSquad("dynamite", effect);
    }

    public class IceBombEffect : InstanceEffect {
        [NonSerialized]
        public System.Func<HitInfo> hitGen;
        public float freezeChance;
        public float freezeDuration;
        public float power;
        public override bool exclusive { get { return false; } }
        public override void ToSleep() {
            base.ToSleep();
            // The front is read at expiry, so a unit that moved into front after the cast takes
            // the blast. If no front unit exists, nothing happens.
            var enemy = this.root.enemies.front;
            if (enemy == null) return;
            this.root.PushCommand(new Actions.DamageEnemies(enemy, hitGen()), false, false, false);
            this.root.view.ShakeCamera(2F);
            enemy.Freeze(freezeDuration, power, freezeChance);
        }
    }
}
