/*
 * Scripted tutorial steps for the menus and for battle. Each step class runs a coroutine that dims
 * the screen, brings a target forward, waits for a stream event such as a tap, a touch or a window
 * closing, and then undoes its changes in reverse order. Menu steps override
 * Activate(GameController), and battle steps override ActivateBlocking(InstanceController). Fields
 * tagged with AbilityAttrib/MessagePackMember indices configure a step. Steps share
 * MainMenu.inst.dimState, MainMenu.forcePressCurrent and the tutorialCustomTrigger.tutorials
 * flags.
 */
using System;
using System.Collections;
using System.Linq;
using DG.Tweening;
using MsgPack.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace TutorialUtils {
  [Serializable]
  public class ForceAcceptReward : AnimationCustomAction {
    public override IEnumerator Activate(GameController gc) {
      MainMenu.inst.dimState.value = new DimState(0.5f, 0.2f);
      // The parent is captured before reparenting under the highlight node so the chest view can
      // be put back where it was once the wait ends.
      var origin = ChestInfoView.inst.gameObject.transform.parent;
      ChestInfoView.inst.gameObject.transform.SetParent(MainMenu.inst.highlightNode.transform);
      MainMenu.TouchRestrict(true, ChestInfoView.inst.darken.GetComponent<RectTransform>(), true,
        TouchRestrictor.HighlihterTextType.NoText);
      // Input stays restricted to the darken rect until the chest view's closed stream fires. Only
      // then are the restriction, the parent and the dim level (back to 0.3) restored.
      yield return new WaitForStreamEvent(ChestInfoView.inst.closed);
      MainMenu.TouchRestrictOff();
      ChestInfoView.inst.gameObject.transform.SetParent(origin);
      MainMenu.inst.dimState.value = new DimState(0.3f, 0.2f);
    }
  }

  [Serializable]
  public class OnLevelUp : MenuTrigger {
    /// <summary>
    /// After the base setup, this listens for started actions of type ShowLevelUp. The first match
    /// pushes a PlayCutscene for animationId and puts the trigger to sleep. The subscription is
    /// registered with this trigger through CellUtils.AddTo.
    /// </summary>
    public override void Spread() {
      base.Spread();
      CellUtils.AddTo(
        GameController.instance.startedAction.Where(a => a is ShowLevelUp).Listen(l => {
          GameController.instance.PushCommand(new PlayCutscene(animationId));
          ToSleep();
        }),
        this);
    }
  }

  [Serializable]
  public class ForceOpenCardInfo : AnimationCustomAction {
    /// <summary>
    /// Completes immediately without doing anything.
    /// </summary>
    public override IEnumerator Activate(GameController gc) {
      yield break;
    }
  }

  [Serializable]
  public class CloseAbilityWindow : AnimationCustomAction {
    public override IEnumerator Activate(GameController gc) {
      // Hides the CardInfoWindow instance returned by PopupController and ends at once.
      PopupController.GetWindow<CardInfoWindow>().Hide();
      yield break;
    }
  }

  [Serializable]
  public class FightTutorial : AnimationCustomAction {
    /// <summary>
    /// Returns the first alive enemy that is charged and casting the named ability, or null if
    /// there is none. "Damage" is matched with an `is` check, so subtypes of EnemyAbilities.Damage
    /// also match. Any other name is compared to the runtime type's simple Name, so "Heal" matches
    /// only a type named exactly Heal.
    /// </summary>
    protected Unit GetTargetEnemy(InstanceController ic, string ability) {
      if (ability == "Damage") {
        return ic.enemies.aliveEnemies.FirstOrDefault(val =>
          val.charged && val.castingAbility.value is EnemyAbilities.Damage);
      }

      return ic.enemies.aliveEnemies.FirstOrDefault(val =>
        val.charged && val.castingAbility.value.GetType().Name == ability);
    }
  }

  [Serializable]
  public class ForcePressInventoryCard : AnimationCustomAction {
    [AbilityAttrib(0), MessagePackMember(0)]
    public string itemId = string.Empty;

    [AbilityAttrib(1), MessagePackMember(1)]
    public bool highlight = true;

    /// <summary>
    /// Runs only while the Cards screen is current and ends immediately otherwise. It switches the
    /// build view to passive cards, then searches those views for the one whose cardInfo id equals
    /// itemId.
    /// </summary>
    public override IEnumerator ActivateBlocking(InstanceController ic) {
      var gc = GameController.instance;
      var i = MainMenu.currentScreen.category;
      if (i != MenuCategory.Cards) {
        yield break;
      }

      // This cast relies on the Cards category check above and assumes that screen is a BuildView.
      var buildView = (BuildView) MainMenu.currentScreen;
      buildView.cardCategory.value = CardType.Passives;
      var cardView = buildView.PassivAbilityCardViews.FirstOrDefault(view =>
        view.cardInfo != null && view.cardInfo.id == itemId);
      if (cardView != null) {
        // Only nodeToHighlight, or the whole card when it is unset, is lifted above the dim, while
        // touches are restricted to cardView.rect.
        var visiblePart = cardView.nodeToHighlight == null
          ? cardView.transform
          : cardView.nodeToHighlight.transform;
        var origin = visiblePart.parent;
        visiblePart.SetParent(MainMenu.inst.highlightNode.transform);
        MainMenu.TouchRestrict(true, cardView.rect, highlight,
          TouchRestrictor.HighlihterTextType.NoText);
        // The step blocks until the card's "TapButton" click stream fires. Then the restriction is
        // lifted and the lifted part returns to its original parent.
        yield return new WaitForStreamEvent(
          cardView.click.ClickStream("TapButton"));
        MainMenu.TouchRestrictOff();
        visiblePart.SetParent(origin);
      }
      else {
        // With no matching card, only a log line is written and no restriction or reparenting
        // happens.
        Logger.Say("Invalid ForcePressInventoryCard target: " + itemId);
      }
    }
  }

  [Serializable]
  public class ForcePress : AnimationCustomAction {
    /// <summary>
    /// Item key passed to MainMenu.GetTutorialItem and published through forcePressCurrent while
    /// the press is awaited.
    /// </summary>
    [AbilityAttrib(0), MessagePackMember(0)]
    public string itemId = string.Empty;

    [AbilityAttrib(1), MessagePackMember(1)]
    public bool highlight = true;

    /// <summary>
    /// When true, the step shows the Hold hint and waits on longTapStream instead of the
    /// "TapButton" click.
    /// </summary>
    [AbilityAttrib(2), MessagePackMember(2)]
    public bool longTap;

    /// <summary>
    /// When true, the target stays under its own parent instead of being moved under the highlight
    /// node.
    /// </summary>
    [AbilityAttrib(3), MessagePackMember(3)]
    public bool keepParent;

    /// <summary>
    /// When true, the screen dims to 0.5 before the wait and returns to 0.3 after it.
    /// </summary>
    [AbilityAttrib(4), MessagePackMember(4)]
    public bool dim = true;

    public override IEnumerator Activate(GameController gc) {
      var targetView = MainMenu.GetTutorialItem(itemId);
      if (targetView != null) {
        if (dim) {
          MainMenu.inst.dimState.value = new DimState(0.5f, 0.2f);
        }

        // The target is activated in case it is currently hidden, so it can receive the press.
        targetView.gameObject.SetActive(true);
        // forcePressCurrent holds itemId only for the duration of the wait and is reset to null
        // afterwards.
        MainMenu.forcePressCurrent.value = itemId;
        var visiblePart = targetView.nodeToHighlight == null
          ? targetView.transform
          : targetView.nodeToHighlight.transform;
        var origin = visiblePart.parent;
        if (!keepParent) {
          visiblePart.SetParent(MainMenu.inst.highlightNode.transform);
        }

        MainMenu.TouchRestrict(true, targetView.rect, highlight,
          longTap
            ? TouchRestrictor.HighlihterTextType.Hold
            : TouchRestrictor.HighlihterTextType.NoText);
        // The same longTap flag that picked the hint text above also picks the stream awaited
        // here, so the two always agree.
        yield return new WaitForStreamEvent(longTap
          ? targetView.longTapStream
          : targetView.click.ClickStream("TapButton"));
        MainMenu.TouchRestrict(false, targetView.rect, highlight,
          TouchRestrictor.HighlihterTextType.NoText);
        MainMenu.TouchRestrictOff();
        MainMenu.forcePressCurrent.value = null;
        if (!keepParent) {
          visiblePart.SetParent(origin);
        }

        if (dim) {
          MainMenu.inst.dimState.value = new DimState(0.3f, 0.2f);
        }
      }
      else {
        // An unknown itemId only logs. No dimming, restriction or forcePressCurrent change
        // happens.
        Logger.Say("Invalid ForcePress target: " + itemId);
      }
    }
  }

  [Serializable]
  public class CastReady : FightTutorial {
    [AbilityAttrib(0), MessagePackMember(0)]
    public string ability = string.Empty;

    /// <summary>
    /// After one battle-time second, this looks up the target enemy and ends without dimming if
    /// none is found. Otherwise it freezes interaction on that enemy's status bar and hides every
    /// other bar. The restoration is not done in this coroutine: it is queued with DoAfterCutscene
    /// and runs when the cutscene finishes.
    /// </summary>
    public override IEnumerator Activate(GameController gc) {
      yield return new BattleWait(1);

      var enemy = GetTargetEnemy(gc.primalBody.instanceController, ability);
      if (enemy == null) {
        yield break;
      }

      MainMenu.inst.dimState.value = new DimState(0.5f, 0.2f);

      // bar is the first status view whose enemy is the target enemy.
      var bar = gc.mainHud.battleView.enemyStatusPool.FirstOrDefault(val => val.enemy == enemy);
      bar.GetComponent<CanvasGroup>().interactable = false;
      bar.tap.interactable = false;
      bar.hp.GetComponent<Animator>().enabled = false;

      // The deferred callback re-enables interaction and the hp Animator, and sets alpha 1 on
      // every bar in the pool, not only the ones hidden below.
      DialogueController.DoAfterCutscene(ic => {
        bar.GetComponent<CanvasGroup>().interactable = true;
        bar.tap.interactable = true;
        bar.hp.GetComponent<Animator>().enabled = true;
        gc.mainHud.battleView.enemyStatusPool.ForEach(val => {
          val.GetComponent<CanvasGroup>().alpha = 1f;
        });
      });
      // Every other bar goes fully transparent so only the target bar stays visible.
      Utils.ForEach(gc.mainHud.battleView.enemyStatusPool.Where(val => val != bar), val => {
        val.GetComponent<CanvasGroup>().alpha = 0f;
      });
    }
  }

  [Serializable]
  public class AttackCage : AnimationCustomAction {
    /// <summary>
    /// Counts down in place as hits land, and the cage breaks when it reaches zero. With the
    /// default of 4, four hits are needed.
    /// </summary>
    [AbilityAttrib(0)] public int attackCount = 4;

    /// <summary>
    /// Waits out the cage's spawn animation, then loops hit by hit. A tap starts the "attacked"
    /// animation. A further tap during that animation ends the wait early and clears playIdle, so
    /// the next pass skips waiting for a touch and the interrupting tap counts as the next hit. For
    /// example, rapid taps go 4→3→2→1→0 without the idle animation in between.
    /// </summary>
    public override IEnumerator ActivateBlocking(InstanceController ic) {
      var cageDialogView = DialogueController.inst.currentDialogueView;
      yield return new BattleWait(cageDialogView.anim["spawn"].length);
      cageDialogView.anim.Play("idle");
      var playIdle = true;
      while (true) {
        if (playIdle) {
          yield return new WaitForStreamEvent(InputController.instance.touchDown);
        }

        SoundManager.PlaySoundUI("FriendCageHit");
        cageDialogView.anim.Play("attacked");
        playIdle = true;
        var attackAnimWaiter = new BattleWait(cageDialogView.anim["attacked"].length);
        var disp = InputController.instance.touchDown.Listen(() => {
          attackAnimWaiter.Finish();
          playIdle = false;
        });
        yield return attackAnimWaiter;
        // The listener is disposed after each hit so taps outside the attack animation are not
        // also counted as interruptions.
        disp.Dispose();

        attackCount--;
        // On the last hit the cage view is hidden and an explosion is applied to slot 0 before the
        // loop exits.
        if (attackCount <= 0) {
          cageDialogView.SetActiveSafe(false);
          ic.view.ApplyEffectToSlot("explosion", 0, false);
          break;
        }

        if (playIdle) {
          cageDialogView.anim.Play("idle");
        }
      }
    }
  }

  [Serializable]
  public class PetIntroShowAction : AnimationCustomAction {
    [AbilityAttrib(0)]
    public string petId = string.Empty;

    public override IEnumerator ActivateBlocking(InstanceController ic) {
      // With an empty or null petId the step finishes immediately. Otherwise it blocks until the
      // pet intro window's Show coroutine completes.
      if (!String.IsNullOrEmpty(petId)) {
        var coro = new CoroProcess(ic.hud.petIntroWindow.Show(petId));
        yield return coro;
      }
    }
  }

  [Serializable]
  public class ZoomEnemyStatusBar : FightTutorial {
    [AbilityAttrib(0), MessagePackMember(0)]
    public string ability = string.Empty;

    [AbilityAttrib(1), MessagePackMember(1)]
    public float zoom = 2f;

    [AbilityAttrib(2), MessagePackMember(2)]
    public float zoomDuration = 0.4f;

    [AbilityAttrib(3), MessagePackMember(3)]
    public bool isLeftUI = false;

    /// <summary>
    /// Runtime tween handles, not serialized. Any that are still alive from an earlier run on the
    /// same instance are killed before new ones start.
    /// </summary>
    [NonSerialized]
    public Tween scaleTween;

    [NonSerialized]
    public Tween positionTween;

    [NonSerialized]
    public Tween chargeTween;

    [NonSerialized]
    private Vector3 oldposition;

    [NonSerialized]
    private Vector3 oldScale;

    /// <summary>
    /// Zooms the target enemy's charge indicator toward a fixed spot while the charge fill animates
    /// from empty to full. It holds there until any touch, then tweens back and waits for the
    /// return tween to finish. The dim level set here is not reset by this step.
    /// </summary>
    public override IEnumerator Activate(GameController gc) {
      var enemy = GetTargetEnemy(gc.primalBody.instanceController, ability);
      if (enemy == null) {
        yield break;
      }

      var bar = gc.mainHud.battleView.FindEnemyUI(enemy);
      var chargeView = bar.chargeBg.transform;
      // Position and scale are saved before any tween so the return tweens have a target.
      oldposition = chargeView.localPosition;
      oldScale = chargeView.localScale;
      // The fill starts at 0 and chargeTween raises it to 1 over 0.8 s, after a 0.3 s delay.
      bar.chargeView.fillAmount = 0f;
      MainMenu.inst.dimState.value = new DimState(0.5f, 0.2f);
      if (scaleTween != null) {
        scaleTween.Kill();
      }

      if (positionTween != null) {
        positionTween.Kill();
      }

      if (chargeTween != null) {
        chargeTween.Kill();
      }

      scaleTween = chargeView.DOScale(new Vector3(zoom, zoom, zoom), zoomDuration);
      // The zoom target is local (540, -350) when isLeftUI is set and (0, -350) otherwise.
      positionTween = chargeView.DOLocalMove(new Vector3(isLeftUI ? 540 : 0,-350, 0), zoomDuration, false);
      chargeTween = DOVirtual.Float(0f, 1f, 0.8f,interpolated => {
        bar.chargeView.fillAmount = interpolated;
      }).SetDelay(0.3f);
      yield return new WaitForStreamEvent(InputController.instance.touchDown);
      if (scaleTween != null) {
        scaleTween = chargeView.DOScale(oldScale, zoomDuration);
      }

      if (positionTween != null) {
        positionTween = chargeView.DOLocalMove(oldposition, zoomDuration);
      }

      // Other bars that are bound to an enemy are made fully visible again.
      Utils.ForEach(gc.mainHud.battleView.enemyStatusPool.Where(val => val != bar), val => {
        if (val.enemy != null) {
          val.GetComponent<CanvasGroup>().alpha = 1f;
        }
      });
      // Waiting zoomDuration lets the return tweens finish before the step ends.
      yield return new BattleWait(zoomDuration);
    }
  }

  [Serializable]
  public class CastChargedAbility : FightTutorial {
    [AbilityAttrib(0), MessagePackMember(0)]
    public string ability = "Damage";

    /// <summary>
    /// Runs the target enemy's attack telegraph and its ability at the same time through the
    /// executer. It polls every 0.1 battle-seconds until both are finished, then clears the enemy's
    /// ability.
    /// </summary>
    public override IEnumerator ActivateBlocking(InstanceController ic) {
      var enemy = GetTargetEnemy(ic, ability);
      if (enemy == null) {
        yield break;
      }

      if (ability == "EnergyDamper") {
        // Casting EnergyDamper also raises the SlimeEnergyDamper tutorial flag.
        ic.root.tutorialCustomTrigger.tutorials["SlimeEnergyDamper"] = true;
      }

      var showTelegraph = ic.executer.Execute(ic.view.ShowEnemyAttack(enemy, enemy.castingAbility.value, true));
      var applyAbility = ic.executer.Execute(enemy.castingAbility.value.ApplyCoro(ic, enemy));
      while (!showTelegraph.finished || !applyAbility.finished) {
        yield return new BattleWait(0.1f);
      }

      enemy.ClearAbility(false);
    }
  }

  [Serializable]
  public class HighLightHealth : FightTutorial {
    /// <summary>
    /// Shows a scripted hit on the bear's health. Damage is read first, then damageCoeff is set to
    /// 0 so ApplyCoro deals nothing. The real damage is applied later with ChangeHealth while the
    /// health bar is enlarged. At the end the coefficient is set back to 1, not to its previous
    /// value.
    /// </summary>
    public override IEnumerator ActivateBlocking(InstanceController ic) {
      var enemy = ic.enemies.aliveEnemies.FirstOrDefault(val =>
        val.charged && val.castingAbility.value is EnemyAbilities.Damage);
      if (enemy == null) {
        yield break;
      }

      var damageAbility =
        (EnemyAbilities.Damage) enemy.abilities.First(ability => ability is EnemyAbilities.Damage);
      // Read before the coefficient is zeroed, so this holds the full damage value.
      var damage = damageAbility.GetDamage();
      damageAbility.damageCoeff = 0f;
      ic.executer.Execute(ic.view.ShowEnemyAttack(enemy, enemy.castingAbility.value, true));
      yield return new BattleWait(0.4f);
      ic.executer.Execute(damageAbility.ApplyCoro(ic, enemy));
      ic.hud.bearHp.disableShake = true;
      enemy.ClearAbility(false);
      yield return new BattleWait(0.5);
      MainMenu.inst.dimState.value = new DimState(0.5f, 0.2f);
      // Scale, parent position and hit-label position are saved before the temporary zoomed
      // layout, and each is restored after the touch.
      var oldScale = ic.hud.bearHp.transform.localScale;
      var oldPosition = ic.hud.bearHp.transform.parent.localPosition;
      ic.hud.bearHp.transform.parent.GetComponent<RectTransform>()
        .DOAnchorPos(new Vector3(0f, 35f), 0.4f);
      ic.hud.bearHp.transform.parent.DOScale(1.52f, 0.4f);
      ic.hud.bearHp.value.resizeTextMaxSize = 90;
      var hitRectPos = ic.hud.bearHp.hit.GetComponent<RectTransform>();
      var bufHitPosition = hitRectPos.anchoredPosition;
      hitRectPos.anchoredPosition = new Vector2(-168f, -121f);
      ic.hud.bearHp.hit.textView.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
      yield return new BattleWait(0.7f);
      var animator = InstanceScene.instance.hud.bearHp.hit.GetComponent<Animator>();
      // The hit animation plays at 0.4 speed for 0.4 s, then is frozen at speed 0 until a touch,
      // and resumes at speed 1 during the zoom-out.
      animator.speed = 0.4f;
      ic.ChangeHealth(-damage);
      ic.hud.bearHp.anim.SetTrigger("tutorial_hit");
      ic.hud.bearHp.disableShake = false;
      yield return new BattleWait(0.4f);
      animator.speed = 0f;
      yield return new WaitForStreamEvent(InputController.instance.touchDown);
      ic.hud.bearHp.transform.parent.DOLocalMove(oldPosition, 0.4f);
      ic.hud.bearHp.transform.parent.DOScale(Vector3.one, 0.4f);
      animator.speed = 1f;
      yield return new BattleWait(0.4f);
      ic.hud.bearHp.transform.localScale = oldScale;
      MainMenu.inst.dimState.value = new DimState(0f, 0.2f);
      ic.hud.bearHp.hit.textView.transform.localScale = new Vector3(1f, 1f, 1f);
      ic.hud.bearHp.hit.transform.localPosition = new Vector3(-42f, -24.7f, 0f);
      ic.hud.bearHp.value.resizeTextMaxSize = 48;
      hitRectPos.anchoredPosition = bufHitPosition;
      damageAbility.damageCoeff = 1f;
      enemy.ClearAbility(false);
    }
  }

  [Serializable]
  public class HighLighEnemyHealth : AnimationCustomAction {
    public override IEnumerator Activate(GameController gc) {
      // Heal preview amount is healCoeff × baseHealAmount × the target's hpLevelCoef. For example,
      // 0.5 × 100 × 1.2 gives 60, shown on the healed friend's bar for two seconds.
      MainMenu.inst.dimState.value = new DimState(0.5f, 0.2f);
      var enemy =
        gc.primalBody.instanceController.enemies.aliveEnemies.FirstOrDefault(val =>
          val.charged && val.castingAbility.value is EnemyAbilities.Heal);

      if (enemy != null) {
        var healAbility = enemy.castingAbility.value as EnemyAbilities.Heal;
        var friend = healAbility.FindTarget();
        var healValue = healAbility.healCoeff * GameData.instance.battleDesign.baseHealAmount * friend.mi.hpLevelCoef;
        var friendBar = gc.mainHud.battleView.enemyStatusPool.FirstOrDefault(val => val.enemy == friend);
        friendBar.ShowHighlightHeal(healValue);
        yield return new BattleWait(2f);
        friendBar.HideHighlight();
      }

      // The FirstHeal flag is set and the dim cleared even when no charged healer was found.
      gc.primalBody.tutorialCustomTrigger.tutorials["FirstHeal"] = true;
      MainMenu.inst.dimState.value = new DimState(0f, 0.2f);
    }
  }

  [Serializable]
  public class EvolveTutorial : AnimationCustomAction {
    [NonSerialized]
    private Tween scaleTween;

    [NonSerialized]
    private Vector3 oldposition;

    /// <summary>
    /// Pulses the evolving enemy's bar for four seconds and disables its interaction. It then plays
    /// the telegraph and the Evolve ability one after the other, each awaited, clears the ability,
    /// and after two more seconds restores the bar. This step also raises the PlantEvolve flag.
    /// </summary>
    public override IEnumerator Activate(GameController gc) {
      var enemy = gc.primalBody.instanceController.enemies.aliveEnemies.FirstOrDefault(val =>
        val.charged && val.castingAbility.value is EnemyAbilities.Evolve);
      var bar = gc.mainHud.battleView.enemyStatusPool.FirstOrDefault(val => val.enemy == enemy);
      oldposition = bar.transform.position;
      bar.GetComponent<CanvasGroup>().interactable = false;
      gc.primalBody.tutorialCustomTrigger.tutorials["PlantEvolve"] = true;
      scaleTween = bar.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 1f), 4f, 2, 0f);
      yield return new BattleWait(1f);
      yield return new CoroProcess(gc.mainHud.battleView.ShowEnemyAttack(enemy, enemy.castingAbility.value, false));
      yield return new CoroProcess(enemy.castingAbility.value.ApplyCoro(gc.primalBody.instanceController, enemy));
      enemy.ClearAbility(false);
      yield return new BattleWait(2f);
      scaleTween.Kill();
      bar.transform.position = oldposition;
      MainMenu.inst.dimState.value = new DimState(0f, 0.2f);
      bar.GetComponent<CanvasGroup>().interactable = true;
    }
  }

  [Serializable]
  public class HighLightCards : AnimationCustomAction {
    [NonSerialized]
    private Tween colorTween;

    [NonSerialized]
    private Vector4 oldAlfa;

    public override IEnumerator Activate(GameController gc) {
      MainMenu.inst.dimState.value = new DimState(0.5f, 0.2f);
      // Zombie elements are excluded. Each remaining card's mana label is refreshed from the hand
      // entry with the same id, and its glow tweens to opaque white over one second.
      var cards = gc.mainHud.abilityIconsNode.elements.Where(val => !val.isZombie).ToList();
      foreach (var card in cards) {
        var view = card as BattleCardView;
        view.manaCost.text = gc.primalBody.instanceController.abilityController.hand
          .FirstOrDefault(val => val.id == view.id).manaCost.value.ToString();
        colorTween = view.glow.DOColor(new Vector4(1, 1, 1, 1), 1f);
      }

      yield return new BattleWait(2f);
      // colorTween holds the tween started for the last card in the loop.
      colorTween.Kill();
      yield return new BattleWait(2f);
      foreach (var a in cards) {
        var view = a as BattleCardView;
        // After a total of four seconds, each glow color is set to oldAlfa.
        view.glow.color = oldAlfa;
      }

      MainMenu.inst.dimState.value = new DimState(0f, 0.2f);
    }
  }

  [Serializable]
  public class HighlightEnemyEffect : AnimationCustomAction {
    [NonSerialized]
    private Tween scaleTween;

    [MessagePackMember(0)]
    public string effectType;

    public override IEnumerator ActivateBlocking(InstanceController ic) {
      // The dim layer blocks raycasts so only the anyTouch wait can move the step forward. It is
      // unblocked again when the step ends.
      MainMenu.inst.dimNode.blocksRaycasts = true;
      var bar = ic.hud.enemyHpCutscene;
      // Picks the first alive enemy that carries an effect whose id is effectType. If there is
      // none, the raycast block is undone and the step ends.
      var enemy = ic.enemies.aliveEnemies.FirstOrDefault(unit => unit.effects.ContainsAny(effect => effect.id == effectType));
      if (enemy == null) {
        MainMenu.inst.dimNode.blocksRaycasts = false;
        yield break;
      }

      bar.ShowMonster(enemy, true);
      var effectView = bar.effects.elements.First(o => ((EffectView) o).id == effectType);
      // SetLoops(-1) repeats forever, so the pulse runs until the explicit Kill after the touch.
      // Kill(false) stops it without jumping to the tween's end.
      var tween = effectView.transform.DOScale(1.35f, 0.5f).SetLoops(-1, LoopType.Yoyo);
      yield return new BattleWait(1f);
      DialogueController.inst.currentDialogueView.anim.Play("idle1");
      yield return new WaitForStreamEvent(InputController.instance.anyTouch);
      tween.Kill(false);
      bar.Clear();
      MainMenu.inst.dimNode.blocksRaycasts = false;
    }
  }

  [Serializable]
  public class TapEnemyHpBar : AnimationCustomAction {
    [NonSerialized]
    private Tween scaleTween;

    /// <summary>
    /// Shows the front enemy in the cutscene hp bar, adds a highlight prefab loaded from Resources
    /// at the bar's local origin and scale, and punches the bar's scale. Touches are restricted to
    /// the bar's tap button only after one more second. After the tap, the prefab's "end" animation
    /// gets half a second before the prefab is destroyed and the restriction lifted.
    /// </summary>
    public override IEnumerator ActivateBlocking(InstanceController ic) {
      var bar = ic.hud.enemyHpCutscene;
      bar.ShowMonster(ic.enemies.front, true);
      yield return new BattleWait(1f);
      var customLight =
        UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Tutorial/monster_hp_tutor_hilight")) as GameObject;
      customLight.transform.SetParent(bar.transform);
      customLight.transform.localPosition = Vector3.zero;
      customLight.transform.localScale = Vector3.one;
      var anim = customLight.GetComponentInChildren<Animator>();
      scaleTween = bar.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 1f), 1, 2, 1f);
      yield return new BattleWait(1);
      ic.hud.TouchRestrict(false, bar.tap.gameObject, true);
      yield return new WaitForStreamEvent(bar.tap.ClickStream("TapButton"));
      anim.SetTrigger("end");
      yield return new BattleWait(0.5f);
      UnityEngine.Object.Destroy(customLight);
      scaleTween.Kill();
      ic.hud.TouchRestrict(false);
      bar.Clear();
    }
  }

  [Serializable]
  public class FriendsHighLight : AnimationCustomAction {
    public override IEnumerator ActivateBlocking(InstanceController ic) {
      // Switches the HUD to its friends visibility state and holds the step for 0.7
      // battle-seconds.
      ic.hud.ShowUI(UIVisibilityState.friends);
      yield return new BattleWait(0.7f);
    }
  }
}
