/*
 * Heals the player with the level-scaled heal stat each time a pack appears, except the first.
 * After each heal it signals activation and shows a catHeal effect on the HP bar.
 */
using System;
using MsgPack.Serialization;
using Actions;
using UniRx;
using Stats;

[Serializable]
public class Medic : Passive
    {
	[AbilityAttrib (0)]
	[ViewAbilityAttrib (0)]
    public HealPercent healthAmount = new HealPercent ();
    public override void Spread ()
        {
        base.Spread ();
		// The lambda captures this flag, so only the first pack after this Spread is skipped.
		bool firtsPack = false;
		root.packAppeared.Listen (()=>
		{
			if (!firtsPack)
				{
				firtsPack = true;
				return;
				}        
        root.HealPlayer (GetStatOfCurrentLevel(healthAmount));
		activateStream.Send ();
		root.view.ApplyEffectToPlayerHp ("catHeal", 2f, 0);
		}).AddTo (this);
        }
    public override bool isHaveEffect
        {
        get
            {
            return true;
            }
        }
    }
