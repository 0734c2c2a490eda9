/*
 * Shows pooled visual effects at anchor points in the battle scene and decides when each one is
 * recycled. Every placement method goes through ShowEffect, which takes an instance from the
 * static effects pool for the id, loading that pool from effectNames when it is missing.
 * ShowEffect then parents the instance to the target transform and registers it in aliveEffects.
 * The callers pick an anchor: an enemy view found by position or reference, an enemy slot, a card,
 * a status bar, the player's hp widget, a pet intro view or the squad node. They tie the ending to
 * a timer, to an IOrganism's fellAsleep stream, or to the enemy's death through DelayedRecycle.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;

/// <summary>
/// Keeps per-instance bookkeeping of effects on screen plus scene anchors assigned from outside;
/// the pools and the id-to-path table are static and so shared by every instance.
/// </summary>
public class EffectController : InstanceBehaviour
{

	/// <summary>
	/// Effects created by ShowEffect that have not yet died or been recycled; the exclusive path of
	/// ShowEffect and ApplyEffectToEnemy search it to reuse or replace an earlier effect.
	/// </summary>
	private List<VisualEffectView> aliveEffects = new List<VisualEffectView>();

	/// <summary>
	/// Indexed directly by slot number in ApplyEffectToSlot, so the slot must be within the range
	/// of this list.
	/// </summary>
	public List<EnemySlotView> slots;

	/// <summary>
	/// Searched by GetEnemyView, either by the enemy's position value or by the Unit reference held
	/// in actualEnemy.
	/// </summary>
	public List<UnitView> enemyNodes;

	/// <summary>
	/// Anchor for effects that belong to the whole screen rather than to one unit; both
	/// ApplyEffectToScreen overloads use it.
	/// </summary>
	public GameObject squadEffectNode;

	/// <summary>
	/// Maps an effect id to its asset path. ShowEffect looks the id up here to load a pool it
	/// lacks, and EffectIdToBundle turns the last path segment into a bundle name. Lookups take the
	/// first matching id, and ids and paths do not always agree: Rage loads Bearzerk, and explosion
	/// and deathFX both point at the same DeathFX asset.
	/// </summary>
	public static List<Tuple<string, string>> effectNames = new List<Tuple<string, string>>
	{
		new Tuple<string, string>("Bee_Fire", "Assets/Effects/Bee_Fire"),
		new Tuple<string, string>("BirdMage_curse", "Assets/Effects/BirdMage_curse"),
		new Tuple<string, string>("CarrotHook", "Assets/Effects/CarrotHook"),
		new Tuple<string, string>("CardBurn", "Assets/Effects/CardBurn"),
		new Tuple<string, string>("ChainLighting", "Assets/Effects/Chain_lightning"),
		new Tuple<string, string>("Disco_ball", "Assets/Effects/Disco_ball"),
		new Tuple<string, string>("Extinguisher", "Assets/Effects/Extinguisher"),
		new Tuple<string, string>("Evasion_effect", "Assets/Effects/Evasion_effect"),
		new Tuple<string, string>("FishBlizzard", "Assets/Effects/FishBlizzard"),
		new Tuple<string, string>("IceWarHead", "Assets/Effects/IceWarHead"),
		new Tuple<string, string>("Ice_bow", "Assets/Effects/Ice_bow"),
		new Tuple<string, string>("Ice_hit_splash", "Assets/Effects/Ice_hit_splash"),
		new Tuple<string, string>("Ice_magnet", "Assets/Effects/Ice_magnet"),
		new Tuple<string, string>("Ice_magnet_flip", "Assets/Effects/Ice_magnet_flip"),
		new Tuple<string, string>("Ice_shield", "Assets/Effects/Ice_shield"),
		new Tuple<string, string>("Invincible_bubble", "Assets/Effects/Invincible_bubble"),
		new Tuple<string, string>("Jackhammer", "Assets/Effects/Jackhammer"),
		new Tuple<string, string>("LifeSteal", "Assets/Effects/LifeSteal"),
		new Tuple<string, string>("Meteor", "Assets/Effects/Meteor"),
		new Tuple<string, string>("Meteor_lava_pool", "Assets/Effects/Meteor_lava_pool"),
		new Tuple<string, string>("Naval_cannon", "Assets/Effects/Naval_cannon"),
		new Tuple<string, string>("OctoVillain_effect", "Assets/Effects/OctoVillain_effect"),
		new Tuple<string, string>("OctoVillain_inkburst", "Assets/Effects/OctoVillain_inkburst"),
		new Tuple<string, string>("Orbital_lazer", "Assets/Effects/Orbital_lazer"),
		new Tuple<string, string>("Piranhas", "Assets/Effects/Piranhas"),
		new Tuple<string, string>("Rage", "Assets/Effects/Bearzerk"),
		new Tuple<string, string>("Resurrection", "Assets/Effects/Resurrection"),
		new Tuple<string, string>("Santa_bad_potion", "Assets/Effects/Santa_bad_potion"),
		new Tuple<string, string>("Siege_anchor", "Assets/Effects/Siege_anchor"),
		new Tuple<string, string>("Siege_spiky", "Assets/Effects/Siege_spiky"),
		new Tuple<string, string>("Snowman_explosion", "Assets/Effects/Snowman_explosion"),
		new Tuple<string, string>("Spike_ball", "Assets/Effects/Spike_ball"),
		new Tuple<string, string>("SummonBell", "Assets/Effects/Summon_bell"),
		new Tuple<string, string>("swamp_boss_malfunction", "Assets/Effects/swamp_boss_malfunction"),
		new Tuple<string, string>("swamp_boss_death_fx", "Assets/Effects/swamp_boss_death_fx"),
		new Tuple<string, string>("Uzi", "Assets/Effects/Uzi"),
		new Tuple<string, string>("Vegetality_1", "Assets/Effects/Vegetality_1"),
		new Tuple<string, string>("Vegetality_2", "Assets/Effects/Vegetality_2"),
		new Tuple<string, string>("Vegetality_3", "Assets/Effects/Vegetality_3"),
		new Tuple<string, string>("acid", "Assets/Effects/Flask_of_aids"),
		new Tuple<string, string>("acid_puddle", "Assets/Effects/Puddle_of_aids"),
		new Tuple<string, string>("backstab", "Assets/Effects/Backstab_ability"),
		new Tuple<string, string>("beehive", "Assets/Effects/Bee_hive"),
		new Tuple<string, string>("catHeal", "Assets/Effects/FriendEffects/Cat_heal"),
		new Tuple<string, string>("coin_drop", "Assets/Effects/coin_drop"),
		new Tuple<string, string>("damage", "Assets/Effects/HitText"),
		new Tuple<string, string>("dispel", "Assets/Effects/Dispel"),
		new Tuple<string, string>("dynamite", "Assets/Effects/Dynamite"),
		new Tuple<string, string>("elite", "Assets/Effects/Elite"),
		new Tuple<string, string>("explosion", "Assets/Effects/DeathFX"),
		new Tuple<string, string>("IceShard", "Assets/Effects/Ice_boss_crystal"),
		new Tuple<string, string>("flash", "Assets/Effects/Photo_flash_local"),
		new Tuple<string, string>("get_heal", "Assets/Effects/being_healed"),
		new Tuple<string, string>("grenade", "Assets/Effects/Grenade"),
		new Tuple<string, string>("highlight_enemy", "Assets/Effects/EnemyHighlight"),
		new Tuple<string, string>("inspire_apply", "Assets/Effects/Inspire"),
		new Tuple<string, string>("inspire_idle", "Assets/Effects/InspireIdle"),
		new Tuple<string, string>("manaburn", "Assets/Effects/enemy_attack_manaburn"),
		new Tuple<string, string>("DeathMark", "Assets/Effects/DeathMark"),
		new Tuple<string, string>("mixer", "Assets/Effects/mixer"),
		new Tuple<string, string>("napalm", "Assets/Effects/Napalm_burning"),
		new Tuple<string, string>("napalm_bombs", "Assets/Effects/Napalm_bombardment"),
		new Tuple<string, string>("refrigerator", "Assets/Effects/refrigerator"),
		new Tuple<string, string>("resist", "Assets/Effects/Resist"),
		new Tuple<string, string>("shield_glow", "Assets/Effects/shield_glow"),
		new Tuple<string, string>("slash", "Assets/Effects/SlashFX"),
		new Tuple<string, string>("turtle_shield", "Assets/Effects/swamp_boss_turtle_shield"),
		new Tuple<string, string>("cast_heal", "Assets/Effects/heal_initiator"),
		new Tuple<string, string>("deathFX", "Assets/Effects/DeathFX"),
		new Tuple<string, string>("snowball", "Assets/Effects/snowball"),
		new Tuple<string, string>("player_damage", "Assets/Effects/Damage_fx"),
		new Tuple<string, string>("low_health", "Assets/Effects/low_health_fx"),
		new Tuple<string, string>("shotgun", "Assets/Effects/shotgun"),
		new Tuple<string, string>("Shotgun_wounds", "Assets/Effects/Shotgun_wounds"),
		new Tuple<string, string>("lightning_aoe", "Assets/Effects/Thors_hammer"),
		new Tuple<string, string>("player_death", "Assets/Effects/You_are_dead"),
		new Tuple<string, string>("text", "Assets/Effects/Text"),
		new Tuple<string, string>("TurtleShield", "Assets/Effects/FriendEffects/TurtleShield"),
		new Tuple<string, string>("CardFreeze", "Assets/Effects/Card_freeze"),
		new Tuple<string, string>("CardTear", "Assets/Effects/Card_tear"),
		new Tuple<string, string>("CardHold", "Assets/Effects/Card_tutor_hand"),
		new Tuple<string, string>("CardWasted", "Assets/Effects/wasted_card"),
		new Tuple<string, string>("CardCurse", "Assets/Effects/Card_cursed"),
		new Tuple<string, string>("OilPool", "Assets/Effects/Oil_pool"),
		new Tuple<string, string>("Overcharge", "Assets/Effects/Overcharge"),
		new Tuple<string, string>("SoulEater", "Assets/Effects/SoulEater"),
		new Tuple<string, string>("Thunderstorm_ambient", "Assets/Effects/Thunderstorm_ambient"),
		new Tuple<string, string>("Thunderstorm_hit", "Assets/Effects/Thunderstorm_hit"),
		new Tuple<string, string>("TooBig", "Assets/Effects/TooBig"),
		new Tuple<string, string>("Spoil", "Assets/Effects/Rat_spoil"),
		new Tuple<string, string>("MightyStrike", "Assets/Effects/Mighty_strike"),
		new Tuple<string, string>("Porcupine", "Assets/Effects/FriendEffects/Porcupine"),
		new Tuple<string, string>("Rabbit_burn", "Assets/Effects/FriendEffects/Rabbit_burn"),
		new Tuple<string, string>("rusty_minigun_attack", "Assets/Effects/rusty_minigun_attack"),
		new Tuple<string, string>("card_shoot", "Assets/Effects/Card_shoot"),
		new Tuple<string, string>("drone_action_fx", "Assets/Effects/drone_action_fx"),
		new Tuple<string, string>("drone_shield", "Assets/Effects/drone_shield"),
		new Tuple<string, string>("RustyBoss_shield", "Assets/Effects/RustyBoss_shield"),
		new Tuple<string, string>("Frog_boost", "Assets/Effects/FriendEffects/Frog_boost"),
		new Tuple<string, string>("Elephant_tank_damage", "Assets/Effects/FriendEffects/Elephant_tank_damage"),
		new Tuple<string, string>("Lemur_random_target", "Assets/Effects/FriendEffects/Lemur_random_target"),
		new Tuple<string, string>("Owl_snow_dot", "Assets/Effects/FriendEffects/Owl_snow_dot"),
		new Tuple<string, string>("Panther_manacost", "Assets/Effects/FriendEffects/Panther_manacost"),
		new Tuple<string, string>("Panther_proc", "Assets/Effects/FriendEffects/Panther_proc"),
		new Tuple<string, string>("Squirrel_back_targets", "Assets/Effects/FriendEffects/Squirrel_back_targets"),
		new Tuple<string, string>("Holes", "Assets/Effects/Holes"),
		new Tuple<string, string>("Booster_bomb", "Assets/Effects/Boosters/Booster_bomb"),
		new Tuple<string, string>("Teslagrenade", "Assets/Effects/Boosters/Teslagrenade"),
		new Tuple<string, string>("Medkit_booster", "Assets/Effects/Boosters/Medkit_booster"),
		new Tuple<string, string>("Medkit_booster_apply", "Assets/Effects/Boosters/Medkit_booster_apply"),
		new Tuple<string, string>("Antimagic_spray", "Assets/Effects/Boosters/Antimagic_spray")
	};

	/// <summary>
	/// Returns the live list itself, not a copy, so changes made through it change ShowEffect's
	/// bookkeeping.
	/// </summary>
	public List<VisualEffectView> existEffect
	{
		get
		{
			return aliveEffects;
		}
	}

	/// <summary>
	/// Skips nodes with no enemy first, so the position comparison never reads a null actualEnemy;
	/// returns null when no enemy holds that position, which the enemy-targeted Apply methods turn
	/// into a null result.
	/// </summary>
	public UnitView GetEnemyView(int index)
	{
		return enemyNodes.Where((UnitView val) => val.actualEnemy != null).FirstOrDefault((UnitView e) => e.actualEnemy.position.value == index);
	}

	/// <summary>
	/// Matches by reference; a null unit matches the first node whose actualEnemy is null.
	/// </summary>
	public UnitView GetEnemyView(Unit e)
	{
		return enemyNodes.FirstOrDefault((UnitView val) => val.actualEnemy == e);
	}

	/// <summary>
	/// Returns the first live effect with this id, or null if none is alive.
	/// </summary>
	public VisualEffectView GetAliveEffect(string id)
	{
		return aliveEffects.FirstOrDefault((VisualEffectView eff) => eff.id == id);
	}

	/// <summary>
	/// Anchors the effect at the GameObject's transform through the Transform overload.
	/// </summary>
	public VisualEffectView ShowEffect(string name, GameObject node, bool exclusive = false)
	{
		return ShowEffect(name, node.transform, exclusive);
	}

	/// <summary>
	/// Creates one instance from the id's pool, tags it with the id, recycles it straight away and
	/// then parents it under the given transform, so an instance exists before the first real
	/// ShowEffect. Unlike ShowEffect it does not load a missing pool, so the id must already be a
	/// key in effects.
	/// </summary>
	public static void WarmupEffect(string name, Transform parent)
	{
		VisualEffectView visualEffectView = effects[name].Create(null, true);
		visualEffectView.id = name;
		visualEffectView.Recycle();
		visualEffectView.transform.SetParent(parent);
	}

	public VisualEffectView ShowEffect(string name, Transform node, bool exclusive = false)
	{
		VisualEffectView visualEffectView;
		// With exclusive set, a still-alive effect of the same id is returned as is: it keeps its
		// current parent, position and subscriptions, and no new instance is made.
		if (exclusive && aliveEffects.FirstOrDefault((VisualEffectView eff) => eff.id == name) != null)
		{
			visualEffectView = aliveEffects.FirstOrDefault((VisualEffectView eff) => eff.id == name);
		}
		else
		{
            // A missing pool is requested from the effectNames entry for this id; the next line
            // indexes effects directly, so the load must have registered a pool under the same
            // name.
            if (!effects.ContainsKey(name))
            {
                InstanceLoader.LoadEffect(effectNames.FirstOrDefault((Tuple<string, string> e) => e.Item1 == name));
            }
            visualEffectView = effects[name].Create(null, true);
            visualEffectView.id = name;
            // Parenting with worldPositionStays false and then zeroing position and setting unit
            // scale puts the effect exactly on the anchor whatever the anchor's own transform;
            // callers that want an offset, such as z 1, set it afterwards.
            visualEffectView.transform.SetParent(node, false);
            visualEffectView.transform.localPosition = new Vector3(0f, 0f, 0f);
            visualEffectView.transform.localScale = Vector3.one;
            // A fresh proxy is made for each showing and points back at this view; the shake and
            // die streams below are read from it.
            visualEffectView.EffectViewProxy = new EffectViewProxy(name)
            {
                owner = visualEffectView
            };
            // Shakes the effect's own transform for 0.6 s with strength 0.4 and 10 vibrations;
            // keeping the subscription in connections ties it to this showing of the effect.
            visualEffectView.connections.add = visualEffectView.EffectViewProxy.shake.Listen(delegate
            {
                visualEffectView.transform.DOShakePosition(0.6f, 0.4f, 10, 90f, false);
            });
            // The effect can end itself through the proxy's die stream, which drops it from
            // aliveEffects and hands it back to the pool.
            visualEffectView.connections.add = visualEffectView.EffectViewProxy.die.Listen(delegate
            {
                aliveEffects.Remove(visualEffectView);
                visualEffectView.Recycle();
            });
            // Whatever Init returns is kept in connections so it ends together with the other
            // subscriptions.
            visualEffectView.connections.add = visualEffectView.Init();
            // Any recycle ends the connections, so a recycled effect leaves the list however it
            // was recycled.
            visualEffectView.connections.add = new DisposableAction(() => aliveEffects.Remove(visualEffectView));
            // Added last, after every subscription is in place, so each effect in the list already
            // carries its removal action.
            aliveEffects.Add(visualEffectView);
        }
		return visualEffectView;
	}

    /// <summary>
    /// Returns null when no enemy holds the slot. The effect is raised to local z 1 after
    /// ShowEffect zeroed it, and DelayedRecycle gets the enemy view so the effect ends after
    /// lifetime or when that enemy dies, whichever comes first.
    /// </summary>
    public VisualEffectView ApplyEffectToEnemy(string name, int slot, float lifetime = 0.5f)
    {
        UnitView enemyView = GetEnemyView(slot);
        if (enemyView == null)
        {
            return null;
        }
        VisualEffectView effect = ShowEffect(name, enemyView.effectNode, false);
        if (effect.animator != null)
        {
            effect.animator.SetTrigger("appear");
        }
        effect.transform.localPosition = new Vector3(0f, 0f, 1f);
        DelayedRecycle(lifetime, effect, enemyView);
        return effect;
    }

    /// <summary>
    /// Works like ApplyEffectToEnemy but anchors to one of the enemy's custom nodes; the view's
    /// enemyView must be an EnemyNode and nodeIdx a valid index into its customNodes, or the cast
    /// or the indexing fails.
    /// </summary>
    public VisualEffectView ApplyEffectToEnemyNode(string effectName, int slot, int nodeIdx, float lifeTime = 0.5f)
    {
        UnitView enemyView = GetEnemyView(slot);
        if (enemyView == null)
        {
            return null;
        }
        VisualEffectView effect = ShowEffect(effectName, ((EnemyNode)enemyView.enemyView).customNodes[nodeIdx], false);
        if (effect.animator != null)
        {
            effect.animator.SetTrigger("appear");
        }
        effect.transform.localPosition = new Vector3(0f, 0f, 1f);
        DelayedRecycle(lifeTime, effect, enemyView);
        return effect;
    }

    /// <summary>
    /// Anchors on a custom node like the lifetime overload, but ends on the organism's fellAsleep
    /// instead of a timer; with a null liver this method schedules no recycle at all.
    /// </summary>
    public VisualEffectView ApplyEffectToEnemyNode(string effectName, int slot, int nodeIdx, IOrganism liver, float recycleDelay = 0f)
    {
        UnitView enemyView = GetEnemyView(slot);
        if (enemyView == null)
        {
            return null;
        }
        VisualEffectView effect = ShowEffect(effectName, ((EnemyNode)enemyView.enemyView).customNodes[nodeIdx], false);
        effect.transform.localPosition = new Vector3(0f, 0f, 1f);
        if (effect.animator != null)
        {
            effect.animator.SetTrigger("appear");
        }
        if (liver != null)
        {
            // This subscription is kept in connections, so it is dropped when the effect is
            // recycled.
            effect.connections.add = liver.fellAsleep.Listen(delegate
            {
                // A delay at or below float.Epsilon counts as zero and recycles at once; otherwise
                // the enemy view is passed on so the enemy's death can also cut the delay short.
                if (recycleDelay > float.Epsilon)
                {
                    DelayedRecycle(recycleDelay, effect, enemyView);
                }
                else
                {
                    effect.Recycle();
                }
            });
        }
        return effect;
    }

    /// <summary>
    /// Looks up the card by id among the ability icons and returns null when none matches. Only the
    /// first fellAsleep event is used, because the stream is wrapped in StreamAPI.Once.
    /// </summary>
    public VisualEffectView ApplyEffectToCard(string name, string id, ILiving living, float recycleDelay = 0f)
    {
        BattleCardView battleCardView = mainHud.abilityIconsNode.elements.FirstOrDefault((AbstractGameObject e) => (e as BattleCardView).id == id) as BattleCardView;
        if (battleCardView == null)
        {
            return null;
        }
        VisualEffectView effect = ShowEffect(name, battleCardView.effectNode, false);
        effect.transform.localPosition = new Vector3(0f, 0f, 1f);
        if (living != null)
        {
            effect.connections.add = StreamAPI.Once(living.fellAsleep).Listen(delegate
            {
                if (effect == null)
                {
                    return;
                }
                effect.EffectViewProxy.PreRecycle();
                // No enemy view is passed to DelayedRecycle here, so only the timer ends a delayed
                // recycle.
                if (recycleDelay > float.Epsilon)
                {
                    DelayedRecycle(recycleDelay, effect, null);
                }
                else
                {
                    effect.Recycle();
                }
            });
        }
        return effect;
    }

    /// <summary>
    /// Timer variant: after lifetTime seconds the effect gets PreRecycle and then a recycle, either
    /// at once or after recycleDelay. Example: lifetTime 1 and recycleDelay 0.5 recycle the effect
    /// about 1.5 s after it is shown.
    /// </summary>
    public VisualEffectView ApplyEffectToCard(string name, string id, float lifetTime, float recycleDelay = 0f)
    {
        BattleCardView battleCardView = mainHud.abilityIconsNode.elements.FirstOrDefault((AbstractGameObject e) => (e as BattleCardView).id == id) as BattleCardView;
        if (battleCardView == null)
        {
            return null;
        }
        VisualEffectView effect = ShowEffect(name, battleCardView.effectNode, false);
        effect.transform.localPosition = new Vector3(0f, 0f, 1f);
        ic.executer.Delay(delegate
        {
            // Skips the ending when the effect or its GameObject is already gone by the time the
            // timer fires.
            if (effect == null || effect.gameObject == null)
            {
                return;
            }
            effect.EffectViewProxy.PreRecycle();
            if (recycleDelay > float.Epsilon)
            {
                DelayedRecycle(recycleDelay, effect, null);
            }
            else
            {
                effect.Recycle();
            }
        }, lifetTime, null);
        return effect;
    }

    /// <summary>
    /// Anchors on the player's hp widget and returns null when the HUD has none; the ending follows
    /// the same timer-then-PreRecycle pattern as the timed card overload.
    /// </summary>
    public VisualEffectView ApplyEffectToPlayerHp(string name, float lifetTime, float recycleDelay = 0f)
    {
        BearHp bearHp = mainHud.bearHp;
        if (bearHp == null)
        {
            return null;
        }
        VisualEffectView effect = ShowEffect(name, bearHp.effectNode, false);
        effect.transform.localPosition = new Vector3(0f, 0f, 1f);
        ic.executer.Delay(delegate
        {
            effect.EffectViewProxy.PreRecycle();
            if (recycleDelay > float.Epsilon)
            {
                DelayedRecycle(recycleDelay, effect, null);
            }
            else
            {
                effect.Recycle();
            }
        }, lifetTime, null);
        return effect;
    }

    /// <summary>
    /// Index 0 selects the first pet intro view and any other value selects the second. The layer
    /// change runs after ShowEffect, so it covers the whole instantiated hierarchy.
    /// </summary>
    public VisualEffectView ApplyEffectToPetCardIntro(string name, int index, float lifetTime, float recycleDelay = 0f)
    {
        PetIntroView petIntroView = (index != 0) ? mainHud.petIntroWindow.secondPetView : mainHud.petIntroWindow.firstPetView;
        if (petIntroView == null)
        {
            return null;
        }
        VisualEffectView effect = ShowEffect(name, petIntroView.effectNode, false);
        effect.transform.localPosition = new Vector3(0f, 0f, 1f);
        UnityUtils.SetLayerRecursively(effect.gameObject, 24);
        ic.executer.Delay(delegate
        {
            effect.EffectViewProxy.PreRecycle();
            if (recycleDelay > float.Epsilon)
            {
                DelayedRecycle(recycleDelay, effect, null);
            }
            else
            {
                effect.Recycle();
            }
        }, lifetTime, null);
        return effect;
    }

    /// <summary>
    /// With cutscene set, the cutscene HP bar is used and index is ignored; otherwise the enemy UI
    /// for that index is used, and the result is null when none is found. The effect ends on the
    /// first fellAsleep only.
    /// </summary>
    public VisualEffectView ApplyEffectToEnemyChargeBar(string name, int index, IOrganism liver, bool cutscene = false, float recycleDelay = 0f)
    {
        EnemyStatusBar enemyStatusBar = (!cutscene) ? visuals.FindEnemyUI(index) : mainHud.enemyHpCutscene;
        if (enemyStatusBar == null)
        {
            return null;
        }
        VisualEffectView effect = ShowEffect(name, enemyStatusBar.hp.effectNode, false);
        effect.transform.localPosition = new Vector3(0f, 0f, 1f);
        if (liver != null)
        {
            effect.connections.add = StreamAPI.Once(liver.fellAsleep).Listen(delegate
            {
                effect.EffectViewProxy.PreRecycle();
                if (recycleDelay > float.Epsilon)
                {
                    DelayedRecycle(recycleDelay, effect, null);
                }
                else
                {
                    effect.Recycle();
                }
            });
        }
        return effect;
    }

    /// <summary>
    /// Timer counterpart of the overload above; the two are told apart by the type of the third
    /// argument, an IOrganism versus a float lifetime.
    /// </summary>
    public VisualEffectView ApplyEffectToEnemyChargeBar(string name, int index, float lifeTime, bool cutscene = false, float recycleDelay = 0f)
    {
        EnemyStatusBar enemyStatusBar = (!cutscene) ? visuals.FindEnemyUI(index) : mainHud.enemyHpCutscene;
        if (enemyStatusBar != null)
        {
            VisualEffectView effect = ShowEffect(name, enemyStatusBar.hp.effectNode, false);
            effect.transform.localPosition = new Vector3(0f, 0f, 1f);
            ic.executer.Delay(delegate
            {
                effect.EffectViewProxy.PreRecycle();
                if (recycleDelay > float.Epsilon)
                {
                    DelayedRecycle(recycleDelay, effect, null);
                }
                else
                {
                    effect.Recycle();
                }
            }, lifeTime, null);
            return effect;
        }
        return null;
    }

	/// <summary>
	/// Marks the effect as recycling at once, then recycles it immediately when lifetime is at or
	/// below zero, or after lifetime seconds. When a target view with an enemy is given, that
	/// enemy's death also recycles it, and the shared recycled flag lets only the first of the two
	/// act. Example: lifetime 0.5 and the enemy dies at 0.2 s; the death handler recycles at 0.2 s
	/// and the timer at 0.5 s sees the flag and does nothing.
	/// </summary>
	private void DelayedRecycle(float lifetime, VisualEffectView effect, UnitView target = null)
	{
		effect.isRecycleProcess = true;
		if (lifetime > 0f)
		{
			bool recycled = false;
			ic.executer.Delay(delegate
			{
				if (!recycled)
				{
					if (effect != null)
					{
						effect.Recycle();
					}
					recycled = true;
				}
			}, lifetime, null);
			// Without a target, or with a view that holds no enemy, the timer is the only thing
			// that ends the effect here.
			if (target != null && target.actualEnemy != null)
			{
				StreamAPI.Once(target.actualEnemy.dead).Listen(delegate
				{
					if (!recycled)
					{
						if (effect != null)
						{
							effect.Recycle();
						}
						recycled = true;
					}
				});
			}
		}
		else if (effect != null)
		{
			effect.Recycle();
		}
	}

	/// <summary>
	/// Anchors on the enemy's effect node. It first recycles an earlier effect with the same id
	/// that this method attached to the same enemy, found through the monster field set below, so
	/// repeated calls replace the effect instead of stacking it.
	/// </summary>
	public VisualEffectView ApplyEffectToEnemy(string name, int slot, IOrganism liver, float recycleDelay = 0f)
	{
		UnitView target = GetEnemyView(slot);
		if (target == null)
		{
			return null;
		}
		if (target.actualEnemy != null)
		{
			VisualEffectView visualEffectView = aliveEffects.FirstOrDefault((VisualEffectView e) => e.monster == target.actualEnemy && e.id == name);
			if (visualEffectView != null)
			{
				visualEffectView.Recycle();
			}
		}
		VisualEffectView effect = ShowEffect(name, target.effectNode, false);
		effect.transform.localPosition = new Vector3(0f, 0f, 1f);
		effect.monster = target.actualEnemy;
		if (effect.animator != null)
		{
			effect.animator.SetTrigger("appear");
		}
		if (liver != null)
		{
			effect.connections.add = liver.fellAsleep.Listen(delegate
			{
				// A positive recycleDelay gets a fixed 0.5 s added and is tied to the enemy's
				// death; for example, recycleDelay 0.3 gives 0.8 s unless the enemy dies first.
				if (recycleDelay > float.Epsilon)
				{
					DelayedRecycle(0.5f + recycleDelay, effect, target);
				}
				else
				{
					effect.Recycle();
				}
			});
		}
		return effect;
	}

    /// <summary>
    /// Anchors on slots[slot] and ends when liver falls asleep; liver is subscribed without a
    /// check, so it must not be null, and with the default recycleDelay of 0 DelayedRecycle
    /// recycles at once.
    /// </summary>
    public VisualEffectView ApplyEffectToSlot(string name, int slot, IOrganism liver, float recycleDelay = 0f)
    {
        VisualEffectView effect = ShowEffect(name, slots[slot].effectNode, false);
        effect.connections.add = liver.fellAsleep.Listen(delegate
        {
            DelayedRecycle(recycleDelay, effect, null);
        });
        return effect;
    }
    /// <summary>
    /// With ui set, the effect goes to the enemy status bar's info spawn node, returning null when
    /// there is no bar; otherwise it goes to the slot's effect node. Either way it stays at the
    /// anchor origin set by ShowEffect.
    /// </summary>
    public VisualEffectView ApplyEffectToSlot(string name, int slot, bool ui = false, float lifetime = 0.5f, float delay = 0f)
    {
        VisualEffectView visualEffectView = null;
        if (ui)
        {
            EnemyStatusBar enemyStatusBar = visuals.FindEnemyUI(slot);
            if (enemyStatusBar == null)
            {
                return null;
            }
            visualEffectView = ShowEffect(name, enemyStatusBar.infoSpawnNode, false);
        }
        else
        {
            visualEffectView = ShowEffect(name, slots[slot].effectNode, false);
        }
        if (visualEffectView.animator != null)
        {
            // A positive delay postpones only the appear trigger, which is handed to
            // visuals.PlayAnimationDleayed.
            if (delay <= 0f)
            {
                visualEffectView.animator.SetTrigger("appear");
            }
            else
            {
                visuals.Execute(visuals.PlayAnimationDleayed(visualEffectView.animator, "appear", delay), null);
            }
        }
        // The lifetime timer starts now, not after delay: delay 0.3 with lifetime 0.5 recycles the
        // effect 0.5 s after the call. A lifetime at or below float.Epsilon schedules nothing, so
        // the effect lives until it is recycled elsewhere.
        if (lifetime > float.Epsilon)
        {
            ic.executer.Delay(delegate
            {
                if (visualEffectView != null)
                {
                    visualEffectView.Recycle();
                }
            }, lifetime, null);
        }
        return visualEffectView;
    }

    /// <summary>
    /// Screen-wide effect recycled after lifetime seconds; there is no epsilon check, so even a
    /// zero lifetime goes through the executer's Delay.
    /// </summary>
    public VisualEffectView ApplyEffectToScreen(string name, float lifetime)
    {
        VisualEffectView effect = ShowEffect(name, squadEffectNode, false);
        if (effect.animator != null)
        {
            effect.animator.SetTrigger("appear");
        }
        ic.executer.Delay(delegate
        {
            if (effect != null)
            {
                effect.Recycle();
            }
        }, lifetime, null);
        return effect;
    }

    /// <summary>
    /// Screen-wide effect that ends with liver. With exclusive set, an already live effect of the
    /// same id is reused, and this call then adds another appear trigger and another fellAsleep
    /// handler to it.
    /// </summary>
    public VisualEffectView ApplyEffectToScreen(string name, IOrganism liver, bool exclusive = false, float recycleDelay = 0.5f)
    {
        VisualEffectView effect = ShowEffect(name, squadEffectNode, exclusive);
        if (effect.animator != null)
        {
            effect.animator.SetTrigger("appear");
        }
        if (liver != null)
        {
            effect.connections.add = liver.fellAsleep.Listen(delegate
            {
                // With an animator, the die trigger plays first and the recycle follows
                // recycleDelay seconds later, 0.5 by default; without one the effect is recycled
                // at once.
                if (effect.animator != null)
                {
                    effect.animator.SetTrigger("die");
                    ic.executer.Delay(delegate
                    {
                        if (effect != null)
                        {
                            effect.Recycle();
                        }
                    }, recycleDelay, null);
                }
                else
                {
                    effect.Recycle();
                }
            });
        }
        return effect;
    }

    /// <summary>
    /// Builds a bundle path from the last segment of the id's asset path, lowercased; for example,
    /// Rage maps to Assets/Effects/Bearzerk, giving Effects/bearzerk. An id missing from
    /// effectNames is logged as an error before the lookup.
    /// </summary>
    public static string EffectIdToBundle(string name)
    {
        if (effectNames.All((Tuple<string, string> eff) => eff.Item1 != name))
        {
            Debug.LogError("effect " + name + " not found");
        }
        return "Effects/" + effectNames.FirstOrDefault((Tuple<string, string> eff) => eff.Item1 == name).Item2.Split(new char[]
        {
            '/'
        }).Last<string>().ToLower();
    }
    public static EffectController instance;

	/// <summary>
	/// Pools keyed by effect id, static and shared by every controller and by WarmupEffect;
	/// ShowEffect asks InstanceLoader.LoadEffect for a missing entry before reading it.
	/// </summary>
	public static Dictionary<string, InstantiationPool<VisualEffectView>> effects = new Dictionary<string, InstantiationPool<VisualEffectView>>();

}
