/*
 * Drives a battle overlay that previews either an ability card or a consumable. Both Show
 * overloads put the panel into its visible state, fill the card and description, and build stat
 * rows in the stats grid by reflecting over the public fields of the ability or consumable. For
 * abilities, CheckTarget maps the target mode onto three enemy slots, and a looping coroutine can
 * blink the matching target previews. Hide reverses the visible state, stops that coroutine
 * through the shared blinkProc handle and clears the enemy highlights.
 */
using System.Linq;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CardInfoOverlay  : InstanceBehaviour {
  public BattleCardView card;
  public UnityEngine.UI.Text description;
  public Animator animator;
  public AbstractGrid stats;
  public List<AttackPreview> targets;
  public IProcessExecution blinkProc;

  /// <summary>
  /// Placeholder rows shown instead of real stats when an effect of the ability hides its identity.
  /// </summary>
  List<KeyValuePair<string, string>> hidedParameters = new List<KeyValuePair<string, string>>() {
    new KeyValuePair<string, string>("Damage", "???"),
    new KeyValuePair<string, string>("Target", "???")
  };

  public void Show(BaseAbility abil) {
    // True if at least one effect hides identity; then the description is hidden, the cursed
    // content is shown and the placeholder rows replace the real stats.
    var hideEffects = abil.effects.Any(eff => eff.hidesIdentity);

    SetState(false);
    description.gameObject.SetActive(!hideEffects);

    card.cursedContent.SetActive(hideEffects);

    // Stops the previous blink loop before a new one may start, so two loops never drive the same
    // target animators.
    if (blinkProc != null) {
      blinkProc.Stop();
      blinkProc = null;
    }

    card.Fill(abil.container, true);
    description.lineSpacing = 1.5f;
    description.SetContent(string.Format("{0}\n<i>{1}</i>", abil.filledDescription, abil.lore));
    // Blinking applies only to random or Back targeting, and only while more than one enemy is
    // alive; with a single enemy, RandomSingle gives no blink.
    var isMulty = abil.target == AbilityTarget.RandomMulty || abil.target == AbilityTarget.RandomSingle || abil.target == AbilityTarget.Back;
    isMulty = isMulty && ic.enemies.aliveEnemies.Count > 1;
    
    var slots = CheckTarget(ic.enemies, abil);
    if (!hideEffects) {
      // Real stats are composed against the front enemy, whose level ShowStats compares with the
      // ability's power.
      ShowStats(abil, ic.enemies.front);
    } else {
      ShowHidedStats();
    }
    
    if (isMulty) {
      blinkProc = gameController.deprecatedProducer.Execute(blinkTargets(slots));
    }
  }

  private void ShowHidedStats() {
    stats.Link(hidedParameters, "Prefabs/UI/Build/StatView", (val, go) => {
        var view = go.GetComponent<StatView>();
        view.name.text = val.Key;
        view.stat.text = val.Value;
        view.addStat.text = string.Empty;
    });
  }

  /// <summary>
  /// Walks the three slots in turn through index % 3, blinking each flagged slot between two
  /// half-second waits and skipping unflagged slots without waiting. It has no exit of its own;
  /// Show and Hide end it through blinkProc.
  /// </summary>
  public IEnumerator blinkTargets(List<bool> slots) {
    var index = 0;
    while(true) {
      if (slots[index % 3]) {
        yield return ic.view.GetWait(0.5f);
        targets[index % 3].animator.SetTrigger("Blink");
        yield return ic.view.GetWait(0.5f);
      }
      index++;
    }
  }

  /// <summary>
  /// Yields the value of each public field carrying attribute T, cast to AbilityStat, so a tagged
  /// field of another type yields null.
  /// </summary>
  private static IEnumerable<AbilityStat> GetParameters<T>(BaseAbility ability) {
    return ability.GetType()
      .GetFields()
      .Where(info => info.GetCustomAttributes(typeof(T), true).Any())
      .Select(field => field.GetValue(ability) as AbilityStat);
  }

  /// <summary>
  /// Yields the value of each public field that holds a T, skipping fields holding other types or
  /// null.
  /// </summary>
  private static IEnumerable<T> GetField<T>(BaseAbility ability) where T :  AbilityStat {
    return ability.GetType().GetFields()
      .Where(info => info.GetValue(ability) as T != null)
      .Select(field => field.GetValue(ability) as T);
  }

  void ShowStats(BaseAbility impl, Unit unit) {
    IEnumerable<FormattableItem> itemsToFormat = null;
    CardContainerBase info = impl.container;
    // When the ability's own container has no stats, the card with the same id is looked up first
    // in primalBody's available abilities, then in its locked cards.
    if ((info as AbilityContainer).stats == null) {
      info = primalBody.availableAbilities.FirstOrDefault(val => val.id == impl.id)
        ?? primalBody.lockedCards.FirstOrDefault(val => val.id == impl.id);
    }

    // For each parameter name, takes the first public field whose type name matches, else the
    // first AbilityPower field. For example, a name with no matching field falls back to the power
    // field, so power can be listed twice; entries still null are dropped below.
    var itemNames = impl.parameterList.Select(p => {
      var val = impl.GetType()
                 .GetFields()
                 .FirstOrDefault(f => f.FieldType.Name == p) ??
        impl.GetType()
                 .GetFields()
                 .FirstOrDefault(f => f.FieldType.Name == "AbilityPower");
      return val;
    }).ToList();

    itemsToFormat = itemNames.Where(f => f != null).Select(v => v.GetValue(impl) as FormattableItem);

    var previewList = itemsToFormat.ToList();

    stats.Link(previewList, "Prefabs/UI/Battle/BattleCardOnfoStatView", (val, go) => {
        var view = go.GetComponent<StatView>();
        view.name.text = val.name;
        if (val is AbilityStat) {
          var abStat = val as AbilityStat;
          view.stat.text = abStat.ComposeValue<BaseAbility>(info, impl);
          view.addStat.text = string.Empty;
          // When the front unit's level is above the ability's power value, the power label pulses
          // between red and white without end; the tween is added to view.connections.
          if (val is AbilityPower
              && unit.mi.level > impl.power.value) {
            view.name.color = Color.red;
            view.name.DOColor(Color.white, 0.5f).SetLoops(-1, LoopType.Yoyo).AddTo(view.connections);
          } else {
            view.name.color = Color.white;
          }
        } else {
          // Items that are not ability stats show their ToString text.
          view.addStat.text = string.Empty;
          view.stat.text = val.ToString();
        }
    });
  }

  public void Show(Consumable booster) {
    SetState(false, CardType.Consumable);
    card.cursedContent.SetActive(false);
    card.artwork.SetSprite(TagEnum.consumable, booster.icon);

    description.lineSpacing= 1.5f;
    description.SetContent(string.Format("{0}\n<i>{1}</i>", booster.filledDescription, booster.lore));

    var fields = booster.GetType().GetFields();
    // Only fields marked with ViewAbilityAttrib are shown, ordered by the attribute's index;
    // OfType below then drops values that are not AbilityStat, nulls included.
    var items = fields
      .Select(field => new { field = field, attrib = field.GetCustomAttributes(typeof(ViewAbilityAttrib), true).FirstOrDefault () as ViewAbilityAttrib })
      .Where(a => a.attrib != null)
      .OrderBy(a => a.attrib.index)
      .Select(a => a.field.GetValue (booster) as FormattableItem);

    var itemsToFormat = items.OfType<AbilityStat> ().ToList();

    stats.Link(itemsToFormat, "Prefabs/UI/Battle/BattleCardOnfoStatView", (val, go) => {
      var stat = val.ComposeValue<Consumable>(booster.container, booster);
      var view = go.GetComponent<StatView>();
      view.name.text = val.name;
      view.stat.text = string.Format("<color=#FFE672FF>{0}</color>", stat);
    });
  }

  /// <summary>
  /// Hiding fires the Hide trigger and deactivates every part. Showing resets the card's Idle
  /// trigger before Appear and shows the mana image only for ability cards.
  /// </summary>
  void SetState(bool isHide, CardType type = CardType.Ability) {
    if (isHide) {
      animator.SetTrigger("Hide");
      card.gameObject.SetActive(false);
      description.gameObject.SetActive(false);
      stats.gameObject.SetActive(false);
      targets.ForEach(val => {
        ReactiveUI.SetActiveSafe(val, false);
      });
    } else {
      animator.SetTrigger("Show");
      card.animator.ResetTrigger("Idle");
      card.animator.SetTrigger("Appear");
      description.gameObject.SetActive(true);
      ReactiveUI.SetActiveSafe(card, true);
      stats.gameObject.SetActive(true);
      ReactiveUI.SetActiveSafe(card.manaImage, type == CardType.Ability);
    }
  }

  public void Hide() {
    SetState(true);
    if (blinkProc != null) {
      blinkProc.Stop();
      blinkProc = null;
    }
    // Clears the highlight of each of the three enemy UI slots, skipping slots without a view.
    for (int i = 0; i < 3; ++i) {
      var view = VisualsManager.instance.FindEnemyUI(i);
      if (view != null) {
        view.HideHighlight();
      }
    }
  }


  /// <summary>
  /// Returns one flag per slot, indexed by position.value, which must lie in 0 to 2. With no
  /// enemies alive, or a target mode not listed, every flag stays false.
  /// </summary>
  public static List<bool> CheckTarget(EnemyController enemies, BaseAbility abil) {
    var slots = new List<bool>() { false, false, false };
    if (enemies.aliveEnemies.Any()) {
      switch (abil.target) {
        case AbilityTarget.All:
        case AbilityTarget.RandomSingle:
        case AbilityTarget.RandomMulty:
        {
          foreach(var val in enemies.aliveEnemies) {
            slots[val.position.value] = true;
          }
          break;
        }
        case AbilityTarget.Front: {
          if (enemies.front != null) {
            slots[enemies.front.position.value] = true;
          }
          break;
        }
        case AbilityTarget.BackRow: {
            // With three alive enemies only the side ones are flagged; with one or two alive,
            // every alive enemy is flagged.
            IEnumerable<Unit> backEnemies = enemies.aliveEnemies.Count > 2 ? enemies.sideEnemies as IEnumerable<Unit> : enemies.aliveEnemies;
            foreach (var val in backEnemies) {
              slots[val.position.value] = true;
            }
            break;
          }
        case AbilityTarget.Back: {
            // Back flags slots by the same rule as BackRow.
            IEnumerable<Unit> backEnemies = enemies.aliveEnemies.Count > 2 ? enemies.sideEnemies as IEnumerable<Unit> : enemies.aliveEnemies;
            foreach (var val in backEnemies) {
              slots[val.position.value] = true;
            }
            break;
          }
      }
    }
    return slots;
  }
}
