/*
 * Presents one battle unit on screen. Show attaches a pooled enemy node under viewNode, parents
 * this view to the enemy slot for the unit's position, and subscribes to the unit's position,
 * scale, hit, death and effect streams through connections. Clear, MakeOrphan and Show itself cut
 * those subscriptions with DisconnectAll. Hits start a Strike coroutine and show rising numbers,
 * and non-dot hits that arrive while the last number's timer runs are summed into that same text.
 * Update feeds frame time into dt, which drives damageRecycleTimer, and Kill recycles the text,
 * clears this view and returns it to the pool.
 */
using System;
using System.Collections;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UnitView : InstantiatableInPool
{
    public GameObject  ice;
    public GameObject stunNode;
    public GameObject viewNode;
    public GameObject effectNode;
    public GameObject stanceNode;
    public GameObject stanceIcon;
    public SlotContentView enemyView;
    public GameObject shadowObject;
    /// <summary>
    /// Unit currently shown, or null after Clear or MakeOrphan; SetPosition, Place and ShowHeal
    /// read it without a null check, so it must be set first.
    /// </summary>
    [NonSerialized] public Unit actualEnemy;
    /// <summary>
    /// Rising text of the latest non-dot hit that later hits may add to; accumulatedDamage is the
    /// total written into it.
    /// </summary>
    private RisingText cachedDamage;
    private float accumulatedDamage;
    /// <summary>
    /// Runs on dt with 0.7; its filled event recycles cachedDamage, and while full is true the next
    /// hit starts a new text.
    /// </summary>
    private BackwardAccumulator damageRecycleTimer;
    /// <summary>
    /// Receives each frame's Time.deltaTime from Update and is the only time source of
    /// damageRecycleTimer.
    /// </summary>
    private Stream<float> dt = new Stream<float>();
    /// <summary>
    /// Last state asked for by Hide; SetActiveDelayed reads it when the Invoke fires, so a later
    /// Hide call before then changes the result.
    /// </summary>
    private bool hidden;
    private Tween moveTween;
    private Tween scaleTween;
    /// <summary>
    /// Slot index from the latest SetPosition or SwitchPosition; Kill uses it for the explosion
    /// slot.
    /// </summary>
    private int positionCached;
    /// <summary>
    /// Set by SetFreeze; while true, Strike only shakes the view.
    /// </summary>
    private bool freeze;
    public bool showPrepareAnimation = true;
    /// <summary>
    /// Punch tween from ShowReasons, kept so a running punch can be stopped before a new one.
    /// </summary>
    private Tweener reasons;

    /// <summary>
    /// Drops subscriptions, hides viewNode if a node was attached, and makes the shadow fully
    /// transparent so the next Show can fade it in.
    /// </summary>
    public void Clear(bool silent = false)
    {
        connections.DisconnectAll();

        if (enemyView != null)
        {
            viewNode.gameObject.SetActive(false);
        }

        enemyView = null;
        actualEnemy = null;
        showPrepareAnimation = true;
        shadowObject.GetComponent<MeshRenderer>().material.color = new Color(1f, 1f, 1f, 0f);
    }

    /// <summary>
    /// Unlike Clear, leaves enemyView, viewNode and the shadow as they are and only detaches from
    /// the unit.
    /// </summary>
    public void MakeOrphan()
    {
        connections.DisconnectAll();
        actualEnemy = null;
    }

    public void Hide(bool state, float delay = 0f)
    {
        hidden = state;
        if (delay <= 0f)
        {
            ReactiveUI.SetActiveFast(gameObject, !state);
        }
        else
        {
            // The name string must match SetActiveDelayed, because Invoke finds the method by
            // name.
            Invoke("SetActiveDelayed", delay);
        }
    }

    private void SetActiveDelayed()
    {
        gameObject.SetActive(!hidden);
    }

    /// <summary>
    /// Spawns a node from monster data alone, with no Unit and no subscriptions, places it on slot
    /// pos, then reparents it to this view's parent while keeping its world position.
    /// </summary>
    public EnemyNode ShowDummy(MonsterInformation enemy, int pos = 1, float scale = 1f)
    {
        var en = EnvironmentController.instance.GetEnemyNode(enemy);
        en.Spawn(enemy);
        en.transform.SetParent(viewNode.transform);
        en.transform.rotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
        // Keeps the sign of the current x scale and flips it again when mirrored; for example x =
        // -1, scale 1, mirrored gives -1 * -1 = 1.
        en.transform.localScale = new Vector3(Mathf.Sign(en.transform.localScale.x) * (en.isMirrored ? -scale : scale),
            scale, 1f);
        en.transform.localPosition = Vector3.zero;

        var ePosition = VisualsManager.instance.GetEnemySlot(pos).transform.position;
        en.transform.position = ePosition;
        en.transform.SetParent(transform.parent, true);
        // SetLayer acts on enemyView, the node attached by Show or Place, not on en.
        SetLayer(0);
        ReactiveUI.SetActiveSafe(en, true);
        return en as EnemyNode;
    }

    public void Show(Unit enemy)
    {
        // Old subscriptions go first, and a unit already shown is reset by Clear; a null enemy
        // leaves the view cleared.
        connections.DisconnectAll();
        if (actualEnemy != null)
        {
            Clear();
        }

        if (enemy == null)
        {
            return;
        }

        if (damageRecycleTimer == null)
        {
            // Created once per view and reused across later Show calls.
            damageRecycleTimer = new BackwardAccumulator(dt, 0.7f);
        }

        viewNode.gameObject.SetActive(true);
        gameObject.SetActive(true);
        actualEnemy = enemy;
        hidden = false;
        enemyView = EnvironmentController.instance.GetEnemyNode(enemy.mi);
        enemyView.gameObject.SetActive(true);
        enemyView.Spawn(enemy.mi);
        enemyView.ResetSpeedAnimation();
        // Must be set before Place, which reads isMirrored to choose the sign of the x scale.
        enemyView.isMirrored = enemy.position.value ==2; // для боса так сделал. если отзеркалить ему карточку сдвигается на десяток пикселей, поэтому пока костыльно


        if (!enemy.mi.withoutAppear)
        {
            // The shadow fades in after 2.5 for bosses and 0.5 for others; units with
            // withoutAppear get an opaque shadow at once.
            shadowObject.GetComponent<MeshRenderer>().material.DOFade(1f, 0.2f)
                .SetDelay(enemy.mi.monsterType == MonsterType.Boss ? 2.5f : 0.5f);
        }
        else  shadowObject.GetComponent<MeshRenderer>().material.color = new Color(1f, 1f, 1f, 1f);

      
     
        // The first placement snaps into place; later position changes go to SwitchPosition, which
        // tweens.
        SetPosition(enemy.position.value);
        connections.add = enemy.position.ListenUpdates(SwitchPosition);
        Place(enemyView);

        connections.add = enemy.scaleModifier.Bind(scale =>
        {
            // Copies the sign of the node's current x scale so a flip survives; scale 1.5 with x =
            // -1 gives (-1.5, 1.5, 1).
            enemyView.transform.localScale = new Vector3(enemyView.transform.localScale.x > 0 ? scale : -scale, scale, 1f);
        });
        connections.add = damageRecycleTimer.filled.Listen(() =>
        {
            if (cachedDamage != null)
            {
                cachedDamage.Recycle();
                cachedDamage = null;
            }
        });

        // Only living units get hit, death and effect subscriptions.
        if (enemy.isAlive)
        {
            connections.add = enemy.hitReceived.Listen(hit =>
            {
                if (Mathf.Abs(hit.damage) <= float.Epsilon)
                {
                    return;
                }
                visuals.Execute(Strike(hit.info, hit.info.animDelay), null);
                var critical = hit.critical || hit.sideDamage;
                var dot = !(hit.info.dotType == DotEffectType.None);
                // A critical dot hit gets 1.25 * 0.6 = 0.75.
                var size = (critical ? 1.25f : 1f) * (dot ? 0.6f : 1f);
                
                // A new text starts when none is open, the timer is full, the hit is a dot or the
                // damage is negative; dot texts are never cached, so they never take in later
                // hits.
                if (cachedDamage == null || damageRecycleTimer.full || dot || hit.damage<0
                )
                {
                    // Negative damage is drawn green with its absolute value; -12.7 floors to -13
                    // and shows "13".
                    float dmg = Mathf.Floor(hit.damage);
                    var dmgColor = critical ?  new Color ( 1f, 0.8f, 0f ) : Color.white;
                    if (dmg < 0)
                    {
                        dmgColor =  new Color(0.1f, 0.9f, 0.2f);
                    }
                    var text = ic.view.ShowRisingText(Mathf.Abs(dmg).ToString(), enemy.position.value, dmgColor, size, 1f, hit.info.animDelay);

                    if (!dot)
                    {
                        cachedDamage = text;
                        damageRecycleTimer.Restart();
                        accumulatedDamage = dmg;
                    }
                    
                }

                else
                {
                    // The first hit is floored and later ones are ceiled; hits of 10.4 then 5.2
                    // show 10, then 16.
                    accumulatedDamage += (int)Mathf.Ceil(hit.damage);

                    cachedDamage.textView.text = accumulatedDamage.ToString();  // надпись внутри RisingText
                    cachedDamage.textView.color = critical ?  new Color ( 1f, 0.6862745f, 0f )  : Color.white;
                   cachedDamage.anim.SetTrigger("appear");
                    
                    // The "appear" trigger and the zeroed anchor replay the text, and restarting
                    // the timer counts its window again from this hit.
                    cachedDamage.rect.anchoredPosition = Vector2.zero;
                    damageRecycleTimer.Restart();
                }
            });
            
            // Two listeners run on death: the node plays its death animation, and Kill takes the
            // bool that dead delivers as silent.
            connections.add = enemy.dead.Listen(enemyView.DeathAnimation);
            connections.add = enemy.dead.Listen(Kill);
           
            if (enemy.type == UnitTypes.Enemy)
            {
                if (enemy.mi.monsterType == MonsterType.Miniboss) // является элитным монстром
                {
                    // Elite units get an effect on their slot and a glow camera that follows their
                    // position and turns off when they fall asleep.
                    ic.view.ApplyEffectToEnemy("elite", enemy.position.value, enemy);
                    ReactiveUI.SetActiveSafe(cameraController.eliteGlowCamera, true);
                    connections.add = enemy.position.Bind(p=> { cameraController.SetElitePosition(p);    });
                    connections.add = enemy.fellAsleep.Listen(() => { ReactiveUI.SetActiveSafe(cameraController.eliteGlowCamera, false);});
                }

                connections.add = enemy.effects.asCell.Bind(val =>
                {                      
                    
                    // Any Freeze in the effect list tints the node; otherwise only the overlay
                    // amount is reset to 0.
                    if (val.FirstOrDefault(val2 => val2 is Freeze) != null) 
                    {
                        enemyView.material.SetFloat("overlayAmount", 0.3f);
                        enemyView.material.SetColor("overlayColor", new Color(0.59607846f, 0.59607846f, 0.91764706f,1));
                    }
                   else
                   {
                       enemyView.material.SetFloat("overlayAmount", 0);
                   } 

                });
            }
        }
    }

    /// <summary>
    /// Stops running tweens so two moves cannot fight, reparents to the new slot keeping world
    /// position, then tweens scale over ic.swapSpeed and position over 0.5; positionOffset is not
    /// applied here.
    /// </summary>
    public void SwitchPosition(int newPosition)
    {
        if (moveTween != null)
        {
            moveTween.Kill();
        }
        if (scaleTween != null)
        {
            scaleTween.Kill();
        }
        var position = VisualsManager.instance.GetEnemySlot(newPosition).transform.position;
        transform.SetParent(VisualsManager.instance.GetEnemySlot(newPosition).transform);
        scaleTween = gameObject.transform.DOScale(
            newPosition == 0 ? new Vector3(1.1f, 1.1f, 1.1f) : new Vector3(0.8f, 0.8f, 0.8f), ic.swapSpeed);
        moveTween = gameObject.transform.DOMove(position, 0.5f);
        positionCached = newPosition;
        SetLayer(newPosition);
    }

    public void SetPosition(int newPosition)
    {
        var position = VisualsManager.instance.GetEnemySlot(newPosition).transform.position;

        if (Math.Abs(actualEnemy.mi.positionOffset) > 0f)
        {
            // Lifts the unit by its offset; a slot at y 2 with offset 0.5 puts it at 2.5.
            position = new Vector3(position.x, position.y + actualEnemy.mi.positionOffset, position.z);
        }

        transform.SetParent(VisualsManager.instance.GetEnemySlot(newPosition).transform);
        transform.position = position;

        transform.localScale = newPosition == 0 ? new Vector3(1.1f, 1.1f, 1.1f) : new Vector3(0.8f, 0.8f, 0.8f);
            
        SetLayer(newPosition);
        
        positionCached = newPosition;
    }

    public int GetCurrentPosition()
    {
        return positionCached;
    }

    private void SetLayer(int pos)
    {
        // Slot 0 and all other slots use different layers, set on the whole enemyView hierarchy,
        // so enemyView must not be null.
        UnityUtils.SetLayerRecursively(enemyView.gameObject, pos == 0 ? 26 : 11);
    }

    /// <summary>
    /// A null node is ignored; otherwise it becomes enemyView, is turned 180 degrees on Y and is
    /// centred under viewNode.
    /// </summary>
    public void Place(SlotContentView eNode, float scale = 1f)
    {
        if (eNode == null)
        {
            return;
        }

        eNode.transform.SetParent(viewNode.transform);
        enemyView = eNode;
        eNode.transform.rotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
        eNode.transform.localScale = new Vector3(Mathf.Sign(eNode.transform.localScale.x) * (eNode.isMirrored ? -scale : scale), scale, 1f);
        eNode.transform.localPosition = Vector3.zero;
        if (!actualEnemy.mi.withoutAppear)
        {
            eNode.GetComponent<Animator>().SetTrigger("appear");
        }
    }

    public void ShowHeal(float amount)
    {
        var damage = (int) Mathf.Ceil(amount);
       // Rounds up, so 3.2 shows "+4".
       ic.view.ShowRisingText("+"+ ((int) Mathf.Ceil(damage)), actualEnemy.position.value, new Color(0.2f, 0.8f, 0.25f), 1f);
    }
   
    /// <summary>
    /// Recycles the open damage text, plays the explosion and a random death sound unless silent,
    /// then clears before Recycle returns the view to the pool.
    /// </summary>
    public void Kill(bool silent)
    {
        if (cachedDamage != null)
        {
            cachedDamage.Recycle();
            cachedDamage = null;
        }

        if (!silent)
        {
            visuals.ApplyEffectToSlot("explosion", positionCached,false  ,0.3f);

            if (actualEnemy != null && actualEnemy.mi.monsterType != MonsterType.Boss )
            {
                // Random.Range with ints excludes the upper bound, so the suffix is 1 to 3; bosses
                // get no sound.
                SoundManager.PlaySound(@"Battle/Death"+UnityEngine.Random.Range(1,4));
            }
        }
        
        Clear(silent);
        Recycle();
    }

    public void SetStun(bool stun)
    {
        stunNode.SetActive(stun);
    }

    /// <summary>
    /// Freezing stops the node's animation and eases it back to its local origin; with icy false no
    /// ice is shown, and unfreezing always hides it.
    /// </summary>
    public void SetFreeze(bool freese, bool icy = true)
    {
        if (freese)
        {
            freeze = true;

            if (enemyView != null)
            {
                enemyView.SetAnimationSpeed(0f);
                enemyView.transform.DOLocalMove(Vector3.zero, 0.3f);
            }
            if (icy)
            {
                ice.gameObject.SetActive(true);
            }
        }
        else
        {
            if (enemyView != null)
            {
                enemyView.SetAnimationSpeed(1f);
            }
            freeze = false;
            ice.gameObject.SetActive(false);
        }
    }

    public void Shake()
    {
        // Skips the shake while a move or scale tween runs, since it would fight the DOMove.
        if (moveTween != null && moveTween.IsPlaying() || scaleTween != null && scaleTween.IsPlaying())
        {
            return;
        }

        transform.DOShakePosition(0.5f, 0.2f, 20, 90f, false);
    }

    public void ShowReasons()
    {
        var multiplier = 0.8f;

        if (reasons != null && reasons.IsPlaying())
        {
            // A running punch is stopped and the scale reset to 1.5, so repeated calls do not
            // stack.
            stanceNode.transform.DOKill();
        }
        stanceNode.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        reasons = stanceNode.transform.DOPunchScale(new Vector3(multiplier, multiplier, 0f), 0.5f);
    }

    public void PrepareAnimation()
    {
        if (!showPrepareAnimation)
        {
            return;
        }
        // Grows the node by 1.2x over 0.15, holds 0.65, then returns to the scale read at call
        // time; x = 1 goes to 1.2 and back.
        var seq = DOTween.Sequence();
        seq.Append(enemyView.transform.DOScale(enemyView.transform.localScale * 1.2f, 0.15f));
        seq.AppendInterval(0.65f);
        seq.Append(enemyView.transform.DOScale(enemyView.transform.localScale, 0.15f));
        seq.Play();
    }

    public void AttackAnimation()
    {
        enemyView.Attack();
    }

    public IEnumerator Strike(HitInfo hit, float delay = 0f)
    {
        // Waits out the hit's delay first; a frozen unit only shakes.
        yield return new BattleWait(delay);
        if (freeze)
        {
            Shake();
            yield break;
        }

        if (enemyView != null)
        {
            // The hit animation plays only while hp is above 1.
            if (actualEnemy != null && actualEnemy.hp.value > 1f)
            {
                enemyView.Hit(hit.direction);
            }
        }

        // Pet damage and dot ticks do not shake the camera.
        if (hit.sourceDamage != sourceHitDamage.Pets && hit.dotType == DotEffectType.None)
        {
            ic.view.ShakeCamera(1f);
        }
    }

    public void Update()
    {
        if (enemyView != null && enemyView.material != null)
        {
            enemyView.material.SetFloat("timeOffset", Time.realtimeSinceStartup);
        }
        // Sending the frame delta here is what advances damageRecycleTimer.
        dt.Send(Time.deltaTime);
    }
}
