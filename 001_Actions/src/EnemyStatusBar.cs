/*
 * Drives the on-screen status bar for one enemy unit: the HP bar, the ability charge ring, the
 * effect icons, the floating texts and a highlight that previews damage or healing on the bar.
 * ShowMonster first drops every subscription held in connections. It then binds the unit's
 * reactive cells and streams (charge, effects, position, casting ability, hp, interrupts) to the
 * UI parts. Clear undoes this by disconnecting everything, hiding the bar and forgetting the unit,
 * and it also runs when the unit falls asleep. Awake has to run before any highlight call, because
 * it caches the height that the highlight keeps.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class EnemyStatusBar : InstantiatableInPool 
{
    public Image chargeView;
    public Image chargeGlow;
    public Image chargePulse;
    public Image chargeBg;
    public Image chargeInk;
    public Image castingAbility;
    public Image castHighlight;
    public Animator anim;
    public GameObject damageSpawnNode;
    public GameObject infoSpawnNode;
    public StatProgressBar hp;
    public AbstractGrid effects;
    public Button tap;
    [NonSerialized]
    public Unit enemy;
    InstantiationPool<RisingText> damageText;
    InstantiationPool<RisingText> sayit;


    /// <summary>
    /// Anchor positions indexed by the unit's slot, 0 to 2; for example, slot 2 places the bar at
    /// (-500, -100, 0), and slot 0 is also the one drawn at 1.1 scale.
    /// </summary>
    static Vector3[] offsets = new[]
    {
        new Vector3(50, -80, 0),
        new Vector3(580, -100, 0),
        new Vector3(-500, -100, 0),
    };
    
    /// <summary>
    /// Same slots as offsets, but the two side slots sit 13 and 26 units further out, while slot 0
    /// is unchanged.
    /// </summary>
    static Vector3[] offsetsNice = new[]
    {
        new Vector3(50, -80, 0),
        new Vector3(580 + 13, -100, 0),
        new Vector3(-500 - 26, -100, 0),
    };

    public EnemyStatusBar()
    {
        // Pools are created here rather than in Awake, so they exist as soon as the component
        // does.
        damageText = new InstantiationPool<RisingText>("Prefabs/Effects/HitText");
        damageText.onUse = createdText =>
        {
            // Reparenting with worldPositionStays false keeps the prefab's local layout under the
            // damage node; the offsets are then zeroed and the size is fixed at 180 by 100.
            createdText.transform.SetParent(damageSpawnNode.transform, false);
            var mav = Utils.Random.Global.Range(-200, -100);
            createdText.textView.rectTransform.offsetMin = new Vector2(0,0);
            createdText.textView.rectTransform.offsetMax = new Vector2(0,0);
            createdText.textView.rectTransform.sizeDelta = new Vector2(180,100);
        };
        damageText.onRecycle = text =>
        {
            // Stops the legacy Animation on return, so a reused damage text does not resume
            // mid-animation.
            text.GetComponent<Animation>().Stop();
        };
        
        // Same prefab as damageText, but parented under the info node and with no recycle hook.
        sayit = new InstantiationPool<RisingText>("Prefabs/Effects/HitText");
        sayit.onUse = createdText =>
        {
            createdText.transform.SetParent(infoSpawnNode.transform, false);
            var mav = Utils.Random.Global.Range(-200, -100);
            createdText.textView.rectTransform.offsetMin = new Vector2(0,0);
            createdText.textView.rectTransform.offsetMax = new Vector2(0,0);
            createdText.textView.rectTransform.sizeDelta = new Vector2(180,100);
        };
        
    }
    // Use this for initialization
    public void Awake()
    {
        // Only the width of the highlight is animated, so its starting height is cached here and
        // reused by ShowHighlight, ShowHighlightHeal and HideHighlight.
        highLightSizeY = castHighlight.GetComponent<RectTransform>().sizeDelta.y; 
    }

    public void BlinkAbility(EnemyAbility abil)
    {
        anim.SetTrigger("Activate");
    }

    /// <summary>
    /// Unlisted attitudes fall through and keep white.
    /// </summary>
    public static Color ColorForAttitude(EnemyAbilityAttitude att)
    {
        var color = Color.white;
        switch (att)
        {
            case EnemyAbilityAttitude.Offensive:
                color = new Color(1,0.3f,0.2f);
                break;
            case EnemyAbilityAttitude.Swap:
                color = new Color(0.5f,0.4f,1);
                break;
            case EnemyAbilityAttitude.Support:
                color = new Color(0.3f,1,0.2f);
                break;
        }
        
        return color;
    }

    public void ShowMonster(Unit e, bool nicerOffsets = false, int overridePosition = -1)
    {
        // Disconnecting first means that showing a new unit on a reused bar stops updates from the
        // previous unit's cells.
        connections.DisconnectAll();
        enemy = e;
        SetBgByRole(e);
        
        gameObject.SetActive(true);

        chargeView.fillAmount = 0;
        // Captured by the closure below, so each charge update tweens from the last shown value to
        // the new one instead of from zero.
        float previousCharge = 0;
        // The value bound here is the ratio charge / chargeTarget, so the fill runs from 0 toward
        // 1 as the charge completes.
        connections.add =
            e.charge.SelectMany(c => e.chargeTarget, (c, t) => c / t)
                .Bind(val =>
                {
                var uiMat = chargeView.material;
                uiMat.SetFloat("divisions", 1);
                var tween = DOVirtual.Float(previousCharge, val, 0.4f, value =>
                {
                    chargeView.fillAmount = value;
                }).SetEase( Ease.OutElastic);
                // Reduces the elastic overshoot of OutElastic, so the ring wobbles less past its
                // target.
                tween.easeOvershootOrAmplitude = 0.5f;
                
                previousCharge = val;
                // Below a ratio of 0.8, or while a Freeze effect is present, the bar idles at
                // normal speed. Otherwise the Charge animation speeds up as 1 + 3 × ratio; for
                // example, 0.8 gives 3.4 and a full charge gives 4.
                if (val < 0.8f || e.effects.FirstOrDefault(eff => eff is Freeze) != null)
                {
                    anim.speed = 1;
                    anim.ResetTrigger("Charge");
                    anim.SetTrigger("Idle");
                }
                else
                {
                    anim.ResetTrigger("Idle");
                    anim.speed = 1 + (float) (val * 3);
                    anim.SetTrigger("Charge");
                }
            });
        // Recomputed whenever the number of effects changes: while an InkEffect is on the unit,
        // the ink image replaces all the charge visuals.
        connections.add = e.effects.CountCell().Bind(events =>
        {
            var hasInk = e.HasEffect<InkEffect>();
            
            chargeInk.SetActiveSafe(hasInk);
            chargePulse.SetActiveSafe(!hasInk);
            castingAbility.SetActiveSafe(!hasInk);
            chargeView.SetActiveSafe(!hasInk);
            chargeGlow.SetActiveSafe(!hasInk);
        });
        connections.add = e.castConditionBrokenStream.Listen(_ =>
        {
            // A broken cast condition plays Interrupt on the HP bar's animator, not on the charge
            // animator.
            hp.anim.SetTrigger("Interrupt");
        });
        // Without an override, the bar moves to the unit's own slot over ic.swapSpeed seconds;
        // with an override, it moves to the given slot over 0.5 seconds.
        if(overridePosition == -1)
            gameObject.GetComponent<RectTransform>().DOAnchorPos3D(nicerOffsets ? offsetsNice[e.position.value] : offsets[e.position.value], ic.swapSpeed);
        else
            gameObject.GetComponent<RectTransform>().DOAnchorPos3D(nicerOffsets ? offsetsNice[overridePosition] : offsets[overridePosition], 0.5f);
        // Slot 0 is scaled to 1.1 and every other slot to 1, whichever slot source is used.
        if(overridePosition == -1)
            gameObject.GetComponent<RectTransform>().DOScale(e.position.value == 0 ? new Vector3(1.1f, 1.1f, 1) : new Vector3(1, 1, 1), 0.2f);
        else
            gameObject.GetComponent<RectTransform>().DOScale(overridePosition == 0 ? new Vector3(1.1f, 1.1f, 1) : new Vector3(1, 1, 1), 0.5f);

        // Position updates are followed only when no override slot was given; a value of -1 leaves
        // the bar where it is.
        if(overridePosition == -1)
            connections.add = e.position.ListenUpdates(val =>
            {
                if (val != -1)
                {
                    this.gameObject.GetComponent<RectTransform>().DOAnchorPos3D(nicerOffsets ? offsetsNice[val] : offsets[val], 0.5f);
                    this.gameObject.GetComponent<RectTransform>().DOScale(val == 0 ? new Vector3(1.1f, 1.1f, 1) : new Vector3(1, 1, 1), 0.5f);
                }
            });
        connections.add = tap.ClickStream("TapButton").Listen(_ =>
        {
            // Since && binds tighter than ||, a tap opens the monster info either when the game is
            // not paused and no dialogue is active, or whenever the current dialogue id equals
            // that one string, even while paused.
            if (!ic.paused.value && !DialogueController.inst.stateData.active.value || DialogueController.inst.stateData.currentDialogue == "NewGoblinChampionDlg3")
            {
                e.root.PushCommand(new Actions.ShowMonsterInfo(e, string.Empty, null));
            }
        });


        connections.add = e.interrupted.Listen(() =>
        {
            anim.speed = 1;
            // Both pending triggers are reset so that a queued Idle or Charge cannot override the
            // Interrupt; the speed is also restored from its charge-scaled value.
            anim.ResetTrigger("Idle");
            anim.ResetTrigger("Charge");
            anim.SetTrigger("Interrupt");
        });

        connections.add = e.castingAbility.WhateverBind((ability, collector) =>
        {
            // The icon and the charge ring show only while an ability is being cast and no
            // InkEffect is present; a null ability hides them and returns before any sprite is
            // loaded.
            var abilityOrFreeze = ability != null && !e.HasEffect<InkEffect>();
            
            castingAbility.gameObject.SetActiveFast(abilityOrFreeze);
            chargeView.gameObject.SetActiveFast(abilityOrFreeze);
            if (ability == null) return;

            // The sprite handle goes into this binding's own collector rather than into
            // connections.
            collector.add = castingAbility.SetSprite(TagEnum.enemy_abilities, ability.icon);
            castingAbility.SetNativeSize();
        });

        connections.add = e.castingAbility.Bind(val =>
        {
            // The pulse color follows the attitude at half alpha; a null ability or an unlisted
            // attitude leaves the previous color in place.
            if (val != null)
            {
                switch (val.attitude)
                {
                    case EnemyAbilityAttitude.Offensive:
                        chargePulse.color = new Color(0.75f, 0.3f, 0.3f, 0.5f);
                        break;                        
                    case EnemyAbilityAttitude.Swap:
                        chargePulse.color = new Color(0.3f, 0.75f, 0.3f, 0.5f);
                        break;        
                    case EnemyAbilityAttitude.Support:
                        chargePulse.color = new Color(0.3f, 0.3f, 0.75f, 0.5f);
                        break;
                    default: 
                        break;
                }
            }

        });

        // Filter yields a pair: Item1 holds only the effects the player can see, and Item2 is the
        // subscription that keeps it updated, stored in connections so that Clear ends it.
        var tuple = e.effects.Filter(val => val.visibleToPlayer);
        
        connections.add = tuple.Item2;
        
        effects.SetActiveSafe( true);

        // Each visible effect fills a pooled slot with its id, its icon, a green fill if positive
        // or a red one if not, and either a timer-driven fill or an empty fill.
        effects.Link(tuple.Item1, "Prefabs/UI/Effects/EnemyEffect", (val, slot) =>
        {
            var view = (slot as EffectView);
            view.id = val.id;
            
            view.connections.add = view.icon.SetSprite(TagEnum.enemy_abilities, val.icon, view.icon.sprite);
            view.iconFill.color = val.isPositive ? new Color(0.48f, 1, 0.27f, 1.0f) : new Color(1, 0.33f, 0.31f, 1.0f);
            
            if (val.timer != null)
                view.iconFill.SetFill(val.timer.revertedProgress).AddTo(slot.connections);
            else
                view.iconFill.fillAmount = 0;
        });

        connections.add = e.hp.Bind(val =>
        {
            // HP changes are turned into a HealthState that always has alive set to true; for
            // example, 30 of 120 HP gives a relative value of 0.25. MonsterHP hides the bar once
            // the value reaches 0.
            MonsterHP(
                new HealthState()
                {
                    absolute = (int) val,
                    max = e.maxHp.value,
                    relative = val / e.maxHp.value,
                    type = e.type,
                    alive = true,
                }, false);
        });

        connections.add = e.fellAsleep.Listen(() =>
        {
            Clear();
        });
    }

    /// <summary>
    /// Picks the bar and ring sprites by role; Champion and Boss reuse the damage sprites, and any
    /// other role throws.
    /// </summary>
    private void SetBgByRole(Unit e)
    {
        switch (e.mi.role)
        {
            case Role.Damage:
                hp.barImg.SetSprite(TagEnum.battle_ui, "HP_dd_bar");
                chargeView.SetSprite(TagEnum.battle_ui, "HP_dd_circle");
                break;
            case Role.Support:
                hp.barImg.SetSprite(TagEnum.battle_ui, "HP_support_bar");
                chargeView.SetSprite(TagEnum.battle_ui, "HP_support_circle");
                break;
            case Role.Tank:
                hp.barImg.SetSprite(TagEnum.battle_ui, "HP_tank_bar");
                chargeView.SetSprite(TagEnum.battle_ui, "HP_tank_circle");
                break;
            case Role.Champion:
            case Role.Boss:
                hp.barImg.SetSprite(TagEnum.battle_ui, "HP_dd_bar");
                chargeView.SetSprite(TagEnum.battle_ui, "HP_dd_circle");
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public void MonsterHP(HealthState info, bool armor)
    {
        // The bar shows only for a living unit with HP above 0; hiding it also hides the effects
        // grid, which ShowMonster turns back on.
        var show = info.alive && info.absolute > 0;
        hp.Show(show);
        if(show == false)
            effects.SetActiveSafe(false);
        hp.fillAmount = info.relative;
        hp.SetDigit(info.absolute, info.max);
    }

    public void Sayit(string text, Color color)
    {
        // Pooled texts can carry state from earlier use, so each one is given a 2-second lifetime
        // and reset to the node origin at unit scale before its color is set.
        var createdText = sayit.Create();
        createdText.GetComponent<Animator>().SetTrigger("slow");
        createdText.animationLenght = 2.0f;
        createdText.Adjust(text);
        createdText.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0);
        createdText.textView.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        createdText.textView.color = color;
    }


    public void Clear()
    {
        // The HP bar is hidden before the subscriptions are dropped and the object is deactivated.
        hp.Show(false);
        connections.DisconnectAll();
        gameObject.SetActive(false);
        enemy = null;
    }

    private float highLightSizeY;

    /// <summary>
    /// The highlight starts at the right edge of the remaining HP, at x = -(1 - hpRelative) × bar
    /// width. Its width is damage × bar width / maxHp, capped at the remaining HP width. For
    /// example, with a 300-wide bar, 60% HP and maxHp 100, x is -120 and the cap is 180; 50 damage
    /// gives 150, and 90 damage is capped at 180. The width grows over 1 second.
    /// </summary>
    public void ShowHighlight(float damage)
    {
        var highLightTransform = castHighlight.GetComponent<RectTransform>();
        var barSizeX = hp.barImg.GetComponent<RectTransform>().sizeDelta.x;
        
        castHighlight.gameObject.SetActive(true);
        
        highLightTransform.anchoredPosition =
                new Vector3(-(1-enemy.hpRelative.value) * barSizeX, 0, 0);
        
        var endSizeDelta = new Vector2(Mathf.Min(damage * (barSizeX / enemy.maxHp.value), barSizeX + highLightTransform.anchoredPosition.x), highLightSizeY);
        
        // The tween is kept so that HideHighlight can stop it.
        size = highLightTransform.DOSizeDelta(endSizeDelta, 1.0f);
        
    }

    /// <summary>
    /// The cap barSizeX - (barSizeX + x) reduces to -x, which is the width of the missing HP. For
    /// example, with a 300-wide bar at 60% HP and maxHp 100, a heal of 30 gives a width of 90, and
    /// the anchor then shifts right by 90 to -30. This is set at once, without a tween.
    /// </summary>
    public void ShowHighlightHeal(float heal)
    {
        var highLightTransform = castHighlight.GetComponent<RectTransform>();
        var barSizeX = hp.barImg.GetComponent<RectTransform>().sizeDelta.x;
        
        castHighlight.gameObject.SetActive(true);
        
        highLightTransform.anchoredPosition =
               new Vector3(-(1-enemy.hpRelative.value) * barSizeX, 0, 0);
        
        highLightTransform.sizeDelta = new Vector2(Mathf.Min(heal * (barSizeX / enemy.maxHp.value), barSizeX - (barSizeX + highLightTransform.anchoredPosition.x)), highLightSizeY);
        highLightTransform.anchoredPosition = new Vector2(highLightTransform.anchoredPosition.x + highLightTransform.sizeDelta.x, 0);
        
    }

    public void HideHighlight()
    {
        // The running grow tween is killed first, since otherwise it would keep widening the
        // highlight after it was reset to zero.
        if(size != null)
            size.Kill();
        castHighlight.GetComponent<RectTransform>().sizeDelta = new Vector2(0, highLightSizeY);  
        castHighlight.gameObject.SetActive(false);
        
        
    }

    /// <summary>
    /// The last highlight width tween, or null if ShowHighlight has not run yet.
    /// </summary>
    Tween size;
}
