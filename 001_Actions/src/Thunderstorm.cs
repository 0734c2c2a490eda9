/*
 * Thunderstorm places a travelling damage-over-time effect on the battlefield. Its strikes are
 * spread evenly across the duration.
 */
using System;
using System.Collections;

[Serializable]
public class Thunderstorm : DamageAbility {
    [AbilityAttrib(5)]
    public Stats.Duration duration = new Stats.Duration();
	[AbilityAttrib(6)]
	public new Stats.RepeatCount hitsUntilTravels = new Stats.RepeatCount();
    const float manaOverride = -1;
    public override void WakeUp() {
        base.WakeUp();
        // Passes the constant manaOverride of -1 to the base mana adjustment each time the ability
        // wakes.
        DecreaseManaByUseFreindColorCard(manaOverride);
    }
    public override IEnumerator Push() {
        SlotDotTravelling effect = new SlotDotTravelling {
            damage = damage.value,
            duration = duration.value,
            interval = duration.value / strikeCount.value,
            hitsUntilTravels = (int)hitsUntilTravels.value,
            effectName = "Thunderstorm_hit"
        };
        root.PushEffect(effect);
        root.view.ApplyEffectToSquad("Thunderstorm_ambient", effect);
        yield break;
    }
}
