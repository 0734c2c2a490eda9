/*
 * On the first ActivateAbility prepared after Spread, finds the matching card in the hand and
 * applies bonusMana to its manaCostOverride, with the ability as the source key.
 */
using System;
using System.Linq;
using Actions;
using MsgPack.Serialization;

[Serializable]
public class Sharper : Passive
    {
    [AbilityAttrib (0)]
    public int bonusMana = 1;
    public override void Spread ()
        {
        base.Spread ();
        collect = root.actionPrepare
            .Where (val => val is ActivateAbility)
                .FirstOnly ()
                .Listen (val =>
                {
                    // abilHash is matched against numericId; when nothing matches, the cost is
                    // left alone.
                    var ability = root.abilityController.hand.FirstOrDefault (ab => ab.numericId == (val as ActivateAbility).abilHash);
                    if (ability != null)
                    {
                        ability.manaCostOverride.Affect (ability, bonusMana);
                    }

                });
        }
    }
