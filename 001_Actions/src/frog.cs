/*
 * Adds level-scaled bonus damage to the first damage ability activated in each pack combat, then
 * disarms until the next pack combat starts. An all-target ability gets the bonus divided by the
 * living enemy count.
 */
using System;
using MsgPack.Serialization;
using Actions;
using System.Linq;
using UniRx;
using Stats;

[Serializable]
public class Frog : Passive
    {
	[ViewAbilityAttrib (0)]
	[AbilityAttrib (2)]
	[IsDamage]
	public DamageFirst damageFirst = new DamageFirst ();
	bool firstActivation = true;
	public override void Spread ()
		{
		base.Spread ();
		collect = root.packCombatStarted.Listen (()=>
		{
		firstActivation = true;
		});
		root.abilityController.activateProcessor.Affect (this, ( a )=>
        {
        var tDa = a as DamageAbility;
        if (tDa != null && firstActivation )
        {
				if (tDa.target != AbilityTarget.All)
					{
					tDa.bonusDamageTemporary += GetStatOfCurrentLevel (damageFirst);
					}
				else
					{
					// A bonus of 12 with 3 living enemies adds 4.
					tDa.bonusDamageTemporary += GetStatOfCurrentLevel (damageFirst) / root.enemies.aliveEnemies.Count;
					}
				firstActivation = false;
				activateStream.Send ();
            }
        return a;
        });
		}
    }
