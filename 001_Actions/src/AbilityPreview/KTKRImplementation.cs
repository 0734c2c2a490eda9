/*
 * Plays enemy ability previews in a loop. EnemyAbilityPlayer.Play fetches a Preview by name and
 * runs its PreviewStep list in order. For each step it calls Activate, then waits that step's
 * stepDuration, and it repeats the whole list until Stop is called. Steps share state through the
 * single EnemyAbilityPlayer instance: a status bar, a summoned dummy, the effects shown so far and
 * a connection collector. Play and Recycle tear these down after each step or pass, while
 * PrepareMonster hides the enemy's in-game effects before a pass and CachedEffectOn restores them
 * afterwards. Also here are a coin-drop effect, a text holder and a looping image highlight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AbilityPreview;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CoinsDrop : VisualEffectView
{
    /// <summary>
    /// Spawns one coin per reward value, each showing that value, holds them for 0.5 s, then makes
    /// them vanish one at a time. An empty list spawns nothing but still waits 0.5 s.
    /// </summary>
    public IEnumerator Spawn(List<int> rewards)
    {
        List<Coin> coins = new List<Coin>();
        foreach(int v in rewards)
        {
            Coin c = (UnityEngine.GameObject.Instantiate(Resources.Load("Prefabs/Collectibles/Coin")) as GameObject).GetComponent<Coin>();
            // Passing false keeps the prefab's local position, rotation and scale under this view
            // instead of preserving its world position.
            c.transform.SetParent(transform, false);
            c.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            // Random launch direction: x between -1 and 1 and y between -0.7 and 1, while z is
            // fixed at -0.5, so every coin moves the same way along z.
            c.direction = new Vector3(UnityEngine.Random.Range(-1, 1f), UnityEngine.Random.Range(-0.7f, 1f), -0.5f);
            c.spinSpeed = UnityEngine.Random.Range(-1f, 1f);
            // One random grey level is used for all three channels, so each coin gets a shade
            // between 70% and full brightness with no hue shift. Renderer.materials hands back the
            // renderer's own material instances, so the tint stays on this coin.
            float color = UnityEngine.Random.Range(0.7f, 1f);
            c.coinMesh.GetComponent<MeshRenderer>().materials[0].color = new Color(color, color, color);
            c.value.text = v.ToString();
            coins.Add(c);
        }
        yield return ic.view.GetWait(0.5f);
        foreach(Coin c in coins)
        {
            // Triggers are 0.1 s apart and each coin is destroyed 0.5 s after its trigger so the
            // animation can play. For example, three coins are triggered at 0, 0.1 and 0.2 s and
            // destroyed at 0.5, 0.6 and 0.7 s.
            c.animation.SetTrigger("Disappear");
            yield return ic.view.GetWait(0.1f);
            UnityEngine.Object.Destroy(c.gameObject, 0.5f);
        }
        coins.Clear();
    }
}

namespace AbilityPreview
{
    /// <summary>
    /// Base preview step. Every subclass calls this Activate first and then adds its own action;
    /// Play waits stepDuration seconds after Activate before it moves to the next step.
    /// </summary>
    [Serializable]
    public class PreviewStep
    {
        [AbilityAttrib(0)]
        public float stepDuration = 1;
        [AbilityAttrib(8)]
        public bool showEnemyUI;
        [AbilityAttrib(9)]
        public bool hideEnemyAbility;
        /// <summary>
        /// When showEnemyUI is set, stores the cutscene enemy HP bar in player.statusBarCached so
        /// that Recycle can later hide it and turn its castingAbility back on. The casting
        /// indicator shows only when hideEnemyAbility is false.
        /// </summary>
        public virtual void Activate(EnemyAbilityPlayer player, InstanceController ic, Unit e)
        {
            if (showEnemyUI)
            {
                player.statusBarCached = ic.hud.enemyHpCutscene;
                ReactiveUI.SetActiveSafe(player.statusBarCached.castingAbility, !hideEnemyAbility);
                player.statusBarCached.gameObject.SetActive(true);
            }
        }
    }
    [Serializable]
    public class AnimateEnemy : PreviewStep
    {
        [AbilityAttrib(1)]
        public string animationTriggerName;
        [AbilityAttrib(2)]
        public float scaleEnemy = 1;
        [AbilityAttrib(3)]
        public bool hideEnemy;
        public override void Activate(EnemyAbilityPlayer player, InstanceController ic, Unit e)
        {
            base.Activate(player, ic, e);
            var node = ic.view.GetEnemyNode(e);
            SlotContentView enemyView = node.enemyView;
            if (!string.IsNullOrEmpty(animationTriggerName))
                enemyView.SendTrigger(animationTriggerName);
            // Only scales up; values of 1 or below leave the enemy as it is. The connection from
            // AffectUnsafe goes into stepCollector, which Play disconnects right after this step's
            // wait, so the scale lasts for one step.
            if(scaleEnemy > 1)
            {
                player.stepCollector.add = e.scaleModifier.AffectUnsafe(scaleEnemy);
            }
            // Runs on every activation, so a step with hideEnemy false also shows an enemy hidden
            // by an earlier step. Play shows it again when the preview ends.
            enemyView.gameObject.SetActive(!hideEnemy);
        }
    }
    [Serializable]
    public class ShowEffect : PreviewStep
    {
        [AbilityAttrib(1)]
        public string effectName;
        [AbilityAttrib(4)]
        public int slot = -1;
        [AbilityAttrib(5)]
        public bool effectOnEnemy = true;
        [AbilityAttrib(3)]
        public float overrideEffectLifetime = -1;
        [AbilityAttrib(2)]
        public string effectTriggerName;
        [AbilityAttrib(6)]
        public bool screenSpace;
        [AbilityAttrib(7)]
        public bool onCard;
        public bool OnEnemyNode;
        [AbilityAttrib(10)]
        public bool onEnemyHpBar;
        /// <summary>
        /// Looks first for a shown effect with the same id. If one is found, no new effect is
        /// spawned and only effectTriggerName is applied, so a later step can retrigger an effect
        /// started earlier.
        /// </summary>
        public override void Activate(EnemyAbilityPlayer player, InstanceController ic, Unit e)
        {
            base.Activate(player, ic, e);
            var v = player.visibleEffectsCached.FirstOrDefault(_ => _.GetId() == effectName);
            if (v == null)
            {
                // A negative override means the step's own duration is used. With stepDuration 2,
                // an override of -1 gives 2, and an override of 0.5 gives 0.5.
                var duration = overrideEffectLifetime < 0 ? stepDuration : overrideEffectLifetime;
                if (!onEnemyHpBar && !OnEnemyNode)
                {
                    // Slot -1 targets the enemy's own position. effectOnEnemy with screenSpace
                    // places the effect on the slot in UI space; effectOnEnemy alone places it on
                    // the enemy at that slot; otherwise it goes to the squad.
                    var s = slot != -1 ? slot : e.position.value;
                    v = effectOnEnemy ?
                        screenSpace ?
                            ic.view.ApplyEffectToSlot(effectName, s, true, duration)
                            : ic.view.ApplyEffectToEnemy(effectName, s, duration)
                        : ic.view.ApplyEffectToSquad(effectName, duration);
                }
                // Reparents the spawned effect's object under the monster info card preview,
                // keeping its local transform values.
                if (onCard)
                {
                    var effect = ((EffectViewProxy)v).owner;
                    var tr = effect.transform;
                    tr.SetParent(ic.hud.monsterInfo.cardPreview.transform, false);
                }
                if (onEnemyHpBar)
                {
                    v = ic.view.ApplyEffectToEnemyChargeBar(effectName, 0, duration, true);
                }
                if (OnEnemyNode)
                {
                    // This path takes overrideEffectLifetime as given, not the duration computed
                    // above.
                    v = ic.view.ApplyEffectToEnemyNode(effectName, 0, 0, overrideEffectLifetime);
                }
                // Caching lets MoveEffectToCard and later ShowEffect steps find this effect by
                // name, and lets Recycle clear it after the pass.
                player.visibleEffectsCached.AddIfNotContains(v);
            }
            if (!string.IsNullOrEmpty(effectTriggerName))
            {
                v.SetTrigger(effectTriggerName);
            }
        }
    }
    [Serializable]
    public class MoveEffectToCard : PreviewStep
    {
        [AbilityAttrib(1)]
        public string effectName = string.Empty;
        /// <summary>
        /// Tweens the cached effect named effectName toward the card preview's world position over
        /// stepDuration. It does nothing unless an earlier ShowEffect step in the same pass created
        /// that effect.
        /// </summary>
        public override void Activate(EnemyAbilityPlayer player, InstanceController ic, Unit e)
        {
            base.Activate(player, ic, e);
            var v = player.visibleEffectsCached.FirstOrDefault(_ => _.GetId() == effectName);
            if (v != null)
            {
                var tr = ((EffectViewProxy)v).owner.transform;
                tr.DOMove(ic.hud.monsterInfo.cardPreview.transform.position, stepDuration);
            }
        }
    }
    [Serializable]
    public class ShowCard : PreviewStep
    {

        [AbilityAttrib(1)]
        public string id = string.Empty;
        [AbilityAttrib(2)]
        public bool showAppear;
        [AbilityAttrib(3)]
        public int overrideMana = -1;
        [AbilityAttrib(4)]
        public bool showCurse;
        [AbilityAttrib(5)]
        public bool punch;
        [AbilityAttrib(6)]
        public string trigger = string.Empty;
        /// <summary>
        /// Shows the card preview and fills it with a card chosen by id. "random" in any letter
        /// case picks a random hand card other than the one being previewed. Any other non-empty id
        /// uses the matching hand card or materializes a new one, and an empty id leaves the shown
        /// card as it was.
        /// </summary>
        public override void Activate(EnemyAbilityPlayer player, InstanceController ic, Unit e)
        {
            base.Activate(player, ic, e);
            ic.hud.monsterInfo.cardPreview.gameObject.SetActive(true);
            CardContainerBase container = null;
            if (id.ToLower() == "random")
            {
                var randomCard = ic.abilityController.hand.Where(c => c.id != ic.hud.monsterInfo.cardPreview.id).RandomElement();
                container = randomCard.container;
            }
            else if (!string.IsNullOrEmpty(id))
            {
                var a = ic.abilityController.GetIfExists(id);
                if (a != null) container = a.container;
                else container = ic.root.MaterializeCard(id);
            }
            if (container != null)
                ic.hud.monsterInfo.cardPreview.Fill(container);
            // -1 keeps the mana cost of the filled card; any other value replaces the shown text.
            if (overrideMana != -1)
            {
                ic.hud.monsterInfo.cardPreview.manaCost.text = overrideMana.ToString();
            }
            // Set on every step, so a step with showCurse false hides a curse shown earlier.
            ic.hud.monsterInfo.cardPreview.cursedContent.gameObject.SetActive(showCurse);
            if (showAppear)
            {
                // Idle is reset so that a pending Idle trigger does not compete with Appear.
                ic.hud.monsterInfo.cardPreview.animator.ResetTrigger("Idle");
                ic.hud.monsterInfo.cardPreview.animator.SetTrigger("Appear");
            }
            if (punch)
            {
                ic.hud.monsterInfo.cardPreview.animator.SetTrigger("Boop");
            }
            if (!string.IsNullOrEmpty(trigger))
            {
                // All pending triggers are cleared first, so only this trigger drives the next
                // transition.
                ic.hud.monsterInfo.cardPreview.ResetAllTrigger();
                ic.hud.monsterInfo.cardPreview.animator.SetTrigger(trigger);
            }
        }
    }
    [Serializable]
    public class Summon : PreviewStep
    {
        [AbilityAttrib(1)]
        public string summonId;
        /// <summary>
        /// Shows a dummy of the summoned monster on the enemy node at index 1 and plays its appear
        /// trigger. summonCached keeps the dummy so that Play can run its death animation and an
        /// explosion after this step's wait.
        /// </summary>
        public override void Activate(EnemyAbilityPlayer player, InstanceController ic, Unit e)
        {
            base.Activate(player, ic, e);
            if (!string.IsNullOrEmpty(summonId))
            {
                // summoned is set on the object returned by Clone, not on the one GetMonster
                // returns.
                var mi = Monsters.GetMonster(summonId).Clone();
                mi.summoned = true;
                player.summonCached = ic.view.GetEnemyNode(e).ShowDummy(mi, 1);
                player.summonCached.SendTrigger("appear");
            }
        }
    }
    /// <summary>
    /// Data for one cutscene, whose steps EnemyAbilityPlayer.Play runs in list order.
    /// </summary>
    [Serializable]
    public class Preview
    {
        public bool showCard;
        public string id = string.Empty;
        public List<PreviewStep> steps = new List<PreviewStep>();
    }
}
/// <summary>
/// Holds the state shared by a running preview. Every static method works on the one lazily created
/// instance, so all previews share this single set of fields.
/// </summary>
public class EnemyAbilityPlayer
{
    public static EnemyAbilityPlayer instance
    {
        get { if (_inst == null) _inst = new EnemyAbilityPlayer(); return _inst; }
    }
    static EnemyAbilityPlayer _inst;
    /// <summary>
    /// Cleared by Stop; Play checks it before each step and each pass.
    /// </summary>
    bool playing = true;
    /// <summary>
    /// Stop sends on this stream to cut the current step's wait short.
    /// </summary>
    EmptyStream interrupted = new EmptyStream();
    /// <summary>
    /// Maps each effect view under the enemy's effect node to whether it was showing before
    /// PrepareMonster hid it.
    /// </summary>
    public static Dictionary<VisualEffectView, bool> cachedMonsterEffectInGame = new Dictionary<VisualEffectView, bool>();
    public static IEnumerator Play(string name, Unit e, InstanceController ic)
    {
        // Set here so that a Stop from an earlier preview does not end this one at once.
        instance.playing = true;
        instance.enemyView = ic.view.GetEnemyNode(e).enemyView;
        // PrepareMonster finds the enemy node through GameController.instance's controller, not
        // through the ic passed in.
        PrepareMonster(e);

        instance.enemyView.ResetTrigger("formOut");
        ic.hud.monsterInfo.cardPreview.cursedContent.gameObject.SetActive(false);
        while (instance.playing)
        {
            if (!instance.playing) break;
            // The preview is fetched again on every pass.
            var abilityCutscene = GameData.GetAbilityPreview(name);
            foreach (PreviewStep s in abilityCutscene.steps)
            {
                if (!instance.playing) break;
                s.Activate(instance, ic, e);
                // Waits stepDuration seconds, or less if Stop sends on interrupted.
                yield return new BattleWaitSkippable(s.stepDuration, instance.interrupted, null);
                // Drops step-scoped connections, such as AnimateEnemy's scale, before the next
                // step.
                instance.stepCollector.DisconnectAll();
                if (instance.summonCached != null)
                {
                    instance.summonCached.DeathAnimation();
                    // A summon lasts only for the step that made it; its removal adds a 0.3 s
                    // explosion in slot 1, not in UI space.
                    ic.view.ApplyEffectToSlot("explosion", 1, false, 0.3f);
                    instance.summonCached = null;
                }
            }
            Recycle();
            // Recycle has just turned the enemy's in-game effects back on, so they are hidden
            // again before the next pass.
            if (instance.playing) PrepareMonster(e);
        }
        // Reached after Stop. Puts the enemy back to idle, hides the card preview and shows the
        // enemy view again in case a step hid it.
        instance.enemyView.SendTrigger("formOut");
        instance.enemyView.SendTrigger("idle");
        ic.hud.monsterInfo.cardPreview.gameObject.SetActive(false);
        instance.enemyView.gameObject.SetActive(true);
        instance.enemyView = null;
    }
    /// <summary>
    /// Undoes what the steps left behind: kills the summon, hides the status bar with its casting
    /// indicator back on, recycles the shown effects and restores the in-game effects.
    /// statusBarCached is not cleared, so each later call hides that bar again.
    /// </summary>
    public static void Recycle()
    {
        if (instance.summonCached != null)
        {
            instance.summonCached.DeathAnimation();
            instance.summonCached = null;
        }
        if (instance.statusBarCached != null)
        {
            ReactiveUI.SetActiveSafe((Component)instance.statusBarCached.castingAbility, true);
            instance.statusBarCached.gameObject.SetActive(false);
        }
        foreach (var effect in instance.visibleEffectsCached)
        {
            effect.Recycle();
        }
        CachedEffectOn();
        instance.visibleEffectsCached.Clear();
    }
    /// <summary>
    /// Wakes the waiting step through interrupted and cleans up at once. Play then leaves its loop
    /// and calls Recycle again, which finds no summon, effects or recorded states left.
    /// </summary>
    public static void Stop()
    {
        instance.playing = false;
        instance.interrupted.Send();
        Recycle();
    }
    /// <summary>
    /// Tries an exact id match first, then the first preview whose id contains the given id; for
    /// example, "fire" with no exact entry matches "fireball". Returns null when neither search
    /// finds one.
    /// </summary>
    public static string FindAbilityCutscene(string id)
    {
        var a = GameData.instance.abilPreviews.FirstOrDefault(v => v.id.Equals(id))
           ?? GameData.instance.abilPreviews.FirstOrDefault(v => v.id.Contains(id));
        return a != null ? a.id : null;
    }
    /// <summary>
    /// Candidates are the abilities whose id equals mi.abilityPreview, and active ones use
    /// previewId when it is set. If none match, every active ability and then every passive one is
    /// tried. Returns the first candidate that has a cutscene, or null.
    /// </summary>
    public static string FindAbilityCutscene(MonsterInformation mi)
    {
        var ids = mi.activeAbilities.Where(val => val.id == mi.abilityPreview).Select(a => string.IsNullOrEmpty(a.previewId) ? a.id : a.previewId).ToList();
        ids.AddRange(mi.passiveAbilities.Where(val => val.id == mi.abilityPreview).Select(a => a.id));
        if (ids.Count == 0)
        {
            ids = mi.activeAbilities.Select(a => string.IsNullOrEmpty(a.previewId) ? a.id : a.previewId).ToList();
            ids.AddRange(mi.passiveAbilities.Select(a => a.id));
        }
        for (int i = 0; i < ids.Count; i++)
        {
            var cutsceneName = FindAbilityCutscene(ids[i]);
            if (cutsceneName != null)
            {
                return cutsceneName;
            }
        }
        return null;
    }
    public EnemyStatusBar statusBarCached;
    public SlotContentView enemyView;
    public EnemyNode summonCached;

    public List<IEffectViewProxy> visibleEffectsCached = new List<IEffectViewProxy>();
    string oldUnitId;
    /// <summary>
    /// Hides each effect view under the enemy's effect node and records whether it was active and
    /// not recycling. GetComponentsInChildren without includeInactive returns only views on active
    /// objects. The map is cleared first, so states recorded by an earlier call without
    /// CachedEffectOn are lost.
    /// </summary>
    public static void PrepareMonster(Unit enemy)
    {
        cachedMonsterEffectInGame.Clear();
        var node = GameController.instance.primalBody.instanceController.view.GetEnemyNode(enemy);
        VisualEffectView[] active = node.effectNode.GetComponentsInChildren<VisualEffectView>();
        foreach (var a in active)
        {
            cachedMonsterEffectInGame.Add(a, a.isActiveAndEnabled && !a.isRecycleProcess);
            a.gameObject.SetActive(false);
        }
    }
    public static void CachedEffectOn()
    {
        // Keys are copied to a list before the loop. Each view gets back its recorded state, then
        // the map is emptied so that a second call does nothing.
        var vfe = cachedMonsterEffectInGame.Keys.ToList();
        foreach (var a in vfe)
        {
            a.gameObject.SetActive(cachedMonsterEffectInGame[a]);
        }
        cachedMonsterEffectInGame.Clear();
    }
    /// <summary>
    /// Collects connections made during one step; Play disconnects them after each step's wait.
    /// </summary>
    public ConnectionCollector stepCollector = new ConnectionCollector();
}
public class ManaBurnEffect : MonoBehaviour
{
    public TextMesh text;
}

/// <summary>
/// Drives the Image's highlight with a time value that climbs from 0 to 1 and wraps every second.
/// </summary>
public class UIHighlightComponent : MonoBehaviour
{
    readonly Cell<float> time = new Cell<float>();
    System.IDisposable tail;
    public void OnEnable()
    {
        var image = GetComponent<Image>();
        // tail holds this binding so that Dispose can release it.
        this.tail = image.SetHighlight(time);
        time.value = 0;
    }
    public void Dispose()
    {
        if (tail != null) tail.Dispose();
    }
    public void Update()
    {
        // Wraps into the range from 0 up to 1; for example, 0.9 plus a 0.2 s frame gives 0.1.
        time.value = Mathf.Repeat(time.value + Time.deltaTime, 1);
    }
}
