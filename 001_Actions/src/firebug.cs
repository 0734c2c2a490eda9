using System;
using Actions;
using MsgPack.Serialization;
using Stats;

/// <summary>
/// Strikes back at the attacker each time the player is hit and survives.
/// </summary>
[Serializable]
public class Firebug : Passive
    {
	[ViewAbilityAttrib (0)]
	[AbilityAttrib (2)]
	[IsDamage]
    public RiposteDamage riposteDamage = new RiposteDamage ();
    public override void Spread ()
        {
        base.Spread ();
        root.playerHitProcessor.Affect (this, (result) =>
        {
            // Only against a unit that hit (a bleed tick has none), and only when the player would
            // stay above zero health.
            if (result.unit != null && root.player.health.value - result.damage > 0)
                {
				root.PushCommand (new DamageEnemies (result.unit, new HitInfo ()
				{
					damage = GetStatOfCurrentLevel (riposteDamage),
					sourceDamage = sourceHitDamage.Pets
				}));
				activateStream.Send ();
				}
			return result;
		});
        }
    }
