/*
 * Holds enemy passives built on EnemyEffect. PassiveWithCooldown gates activations behind a timer
 * on monster time. The passives here raise effect resistance, show a timed speech bubble, randomly
 * swap the carrier with another enemy, or grant a shield sized from max health.
 */
using System;
using System.Linq;
using UniRx;

namespace EnemyPassives
{
    #region Super
    [Serializable]
    public class PassiveWithCooldown : EnemyEffect
    {
        [NonSerialized]
        public ForwardAccumulator timer;
        public float cooldown = 40;

        protected bool Activate()
        {
            // While the cooldown runs, activation is refused; otherwise the cooldown restarts and
            // the activation is reported.
            if (timer.active.value)
            {
                return false;
            }
            timer.Restart();
            WasActivated();
            return true;
        }

        public override void WakeUp()
        {
            base.WakeUp();
            timer = new ForwardAccumulator(root.monsterDt, cooldown);
        }
    }
    #endregion

    #region Passives

    [Serializable]
    public class EffectImmunity : EnemyEffect
    {
        [AbilityAttrib(0)]
        public float resistModifier = 100;

        public override void Spread()
        {
            base.Spread();
            carrier.effectResist.Affect(this, resistModifier);
        }
    }

    [Serializable]
    public class Talkative : EnemyEffect
    {
        public string[] nonsences = {"Да ты просто слабак!"};
        public float nonsenceAfterTick = 3f;
        private ForwardAccumulator timer;

        public override void Spread()
        {
            base.Spread();
            timer = new ForwardAccumulator(root.monsterDt, nonsenceAfterTick);
            timer.Restart();
            // Shows one random line once the timer fills after nonsenceAfterTick of monster time.
            timer.filled.Listen(() =>
            {
                root.view.ShowSpeechBubble(
                    nonsences.RandomElement(Utils.Random.Global),
                    string.Empty,
                    2);
            });
        }
    }

    [Serializable]
    public class HyperActive : PassiveWithCooldown
    {
        public float swapsPerTick = 0.3f;

        public HyperActive()
        {
            cooldown = 3f;
        }

        public override void Spread()
        {
            base.Spread();
            collect = root.monsterDt.Listen(dt =>
            {
                // Each frame swaps with probability swapsPerTick × dt, for example 0.3 × 0.1 =
                // 0.03. Activate is only evaluated after the roll succeeds, so the 3-second
                // cooldown starts only when a swap is attempted.
                if (root.randomValue < swapsPerTick*dt && Activate())
                {
                    Unit victim = root.enemies.aliveEnemies.Where(e => e != carrier).RandomElement(root.random);
                    if (victim != null)
                        carrier.carrier.Swap(carrier.position.value, victim.position.value);
                }
            });
        }
    }

    [Serializable]
    public class Shielded : EnemyEffect
    {
        [AbilityAttrib(0)]
        public int shieldHpCoeff = 2;

        public override void Spread()
        {
            base.Spread();
            // The shield equals shieldHpCoeff times max health, for example 2 × 100 = 200.
            carrier.Shield(shieldHpCoeff*carrier.maxHp.value);
        }
    }
    #endregion
}
