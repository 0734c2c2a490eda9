/*
 * Implements IVisualsManager without drawing anything. Each call does nothing or returns an empty
 * disposable, a fresh EffectViewDummy, an empty list, null, or a fixed wait. Game logic that
 * drives a view can therefore run its usual flow and timing with nothing on screen. Waits are
 * BattleWait processes from GetWait or built directly, and several coroutine methods yield them to
 * keep the expected pacing. Dialogue is the only call with real behaviour: it is passed to a
 * DummyDialogueController together with the owner controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class DummyVisualsManager : IVisualsManager
{
    /// <summary>
    /// Passed to the dialogue controller; it stays null when the parameterless constructor is used.
    /// </summary>
    public InstanceController owner;
    public DummyDialogueController dialogueController = new DummyDialogueController();

    private bool uiVisible = true;

    public DummyVisualsManager()
    {
    }

    public DummyVisualsManager(InstanceController o)
    {
        owner = o;
    }
    public void Awake()
    {

    }
    /// <summary>
    /// Fixed delays in this class are BattleWait processes of the given seconds.
    /// </summary>
    public IProcess GetWait(float seconds)
    {
        return new BattleWait(seconds);
    }
    public void ShowDeath(bool state)
    {

    }
    public IDisposable ShowStun(Unit e)
    {
        return Disposable.Empty;
    }
    public void ShakeCamera(float amount = 1f)
    {

    }
    /// <summary>
    /// Delegates to ShowMeleeAttackAnim, so both report 0.05 s whatever the animation type.
    /// </summary>
    public float ShowMeleeAttack(BearStrikeAnimationType animType)
    {
        return ShowMeleeAttackAnim(animType);
    }
    public float ShowSpecialAttack()
    {
        return 0;
    }
    public IDisposable ShowFrost(Unit e)
    {
        return Disposable.Empty;
    }
    public IDisposable ShowMonster(Unit enemy)
    {
        return Disposable.Empty;
    }
    /// <summary>
    /// Yields a ChronoLerp from original to target over duration with act as its callback, so the
    /// value change still happens through whatever runs this coroutine.
    /// </summary>
    public IEnumerator BasicFade(float duration, float original, float target, Action<float> act)
    {
        yield return new ChronoLerp(duration, original, target, act);
    }
    /// <summary>
    /// Yields an InfinitePulse between from and to with the given wave length.
    /// </summary>
    public IEnumerator Pulse(float from, float to, float waveLength, Action<float> act)
    {
        yield return new InfinitePulse(from, to, waveLength, act);
    }
    /// <summary>
    /// Keeps a 0.5 s pause after an enemy attack.
    /// </summary>
    public IEnumerator<IProcess> ShowEnemyPostAttack(Unit e, EnemyAbility abil)
    {
        yield return GetWait(0.5f);
    }
    public void ShowEnemyCast(Unit e)
    {

    }
    /// <summary>
    /// Reproduces attack timing without animation: 0.15 s, then 0.15 s, then abil.delay, plus 0.5 s
    /// during a cutscene for any ability other than Heal. An abil.delay of 1 gives 1.3 s, or 1.8 s
    /// in a cutscene.
    /// </summary>
    public IEnumerator<IProcess> ShowEnemyAttack(Unit e, EnemyAbility abil, bool duringCutscene = false)
    {
        yield return new BattleWait(0.15);
        yield return new BattleWait(0.15);
        yield return new BattleWait(abil.delay);

        if (duringCutscene && !(abil is EnemyAbilities.Heal))
        {
            yield return GetWait(0.5f);
        }
    }
    public float ShowMeleeAttackAnim(BearStrikeAnimationType animType)
    {
        return 0.05f;
    }
    /// <summary>
    /// Waits 0.3 s whether the arms are shown or hidden.
    /// </summary>
    public IEnumerator<IProcess> ShowArmsCoro(bool show)
    {
        yield return GetWait(0.3f);
    }
    public void ChangeWeaponModels(string modelName)
    {

    }
    /// <summary>
    /// Returns an empty disposable and an AbandonedStream, so no abilities are shown but callers
    /// still get a stream object rather than null.
    /// </summary>
    public UniRx.Tuple<IDisposable, IStream<int>> ShowAbilities(IObservableCollection<BaseAbility> abilities, ICell<BaseAbility> preview)
    {
        return new UniRx.Tuple<IDisposable, IStream<int>>(Disposable.Empty, new AbandonedStream<int>());
    }
    public void ShakeCamera()
    {

    }
    public void SnowballAnimation(int slot)
    {

    }
    public IDisposable CarrotRain(bool state)
    {
        return Disposable.Empty;
    }

    public void Dim(float target, float start, float time, bool hideEnemyHp = true)
    {
    }

    public void SetDimOverUI(bool state)
    {
    }

    public void Dim(float target, float time, bool hideEnemyHp = true)
    {
    }

    public void ClearMonsters()
    {
    }

    public IEnumerator ShowSpeechBubbleCoro(string text, string chatacter, float disposeTime = 0)
    {
        yield return null;
    }

    public IDisposable ShowSpeechBubble(string text, string chatacter, float disposeTime = 0)
    {
        return Disposable.Empty;
    }

    public void HideSpeechBubble()
    {
    }
    public void FadeIn(float time)
    {
    }
    /// <summary>
    /// Returns null, while FadeOutCoro returns a wait of the given time.
    /// </summary>
    public IProcess FadeInCoro(float time)
    {
        return null;
    }
    public IProcess FadeOutCoro(float time)
    {
        return GetWait(time);
    }

    public void FadeBehindMonster(float amount = 0.3f, float duration = 0.5f)
    {
    }
    public void Clear()
    {
    }
    /// <summary>
    /// Each ApplyEffect overload returns a new EffectViewDummy, so callers always get a non-null
    /// proxy and two calls never return the same object.
    /// </summary>
    public IEffectViewProxy ApplyEffectToEnemy(string name, int slot, float lifeTime)
    {
        return new EffectViewDummy();
    }
    public IEffectViewProxy ApplyEffectToEnemy(string name, int slot, IOrganism liver, float addLifeTime = 0f)
    {
        return new EffectViewDummy();
    }

    public IEffectViewProxy ApplyEffectToEnemyNode(string name, int slot, int nodeIdx, float lifeTime = 0.5f)
    {
        return new EffectViewDummy();
    }
    public IEffectViewProxy ApplyEffectToEnemyNode(string name, int slot, int nodeIdx, IOrganism liver, float addLifeTime = 0f)
    {
        return new EffectViewDummy();
    }

    public IEffectViewProxy ApplyEffectToSlot(string name, int slot, IOrganism liver, float recycleDelay = 0f)
    {
        return new EffectViewDummy();
    }

    public IEffectViewProxy ApplyEffectToSlot(string name, int slot, bool ui, float lifetime, float delay = 0)
    {
        return new EffectViewDummy();
    }

    public IEffectViewProxy ApplyEffectToSquad(string name, float lifetime, string trigget = "null")
    {
        return new EffectViewDummy();
    }
    public IEffectViewProxy ApplyEffectToSquad(string name, IOrganism liver, bool exclusive = false, float recycleDelay = 0)
    {
        return new EffectViewDummy();
    }

    public IEffectViewProxy ApplyEffectToCard(string name, string id, ILiving living, float addlifeTime = 0)
    {
        return new EffectViewDummy();
    }
    public IEffectViewProxy ApplyEffectToCard(string name, string id, float lifetTime, float recycleDelay = 0)
    {
        return new EffectViewDummy();
    }

    public IEffectViewProxy ApplyEffectToPlayerHp(string name, float lifetTime, float recycleDelay = 0)
    {
        return new EffectViewDummy();
    }

    public IEffectViewProxy ApplyEffectToPetCardIntro(string name, int index, float lifetTime, float recycleDelay = 0)
    {
        return new EffectViewDummy();
    }

    public IEffectViewProxy ApplyEffectToEnemyChargeBar(string name, int index, IOrganism liver, bool cutscene = false, float recycleDelay = 0)
    {
        return new EffectViewDummy();
    }
    public IEffectViewProxy ApplyEffectToEnemyChargeBar(string name, int index, float lifetTime, bool cutscene = false, float recycleDelay = 0)
    {
        return new EffectViewDummy();
    }
    public void SetLocation(string id)
    {
    }

    /// <summary>
    /// Scene descriptions go to ApplyRawLogics together with the owner.
    /// </summary>
    public IEnumerator PlayDialogue(CutsceneDescription scene)
    {
        return dialogueController.ApplyRawLogics(scene, owner);
    }
    /// <summary>
    /// keepDim is ignored; both string overloads make the same call.
    /// </summary>
    public IEnumerator PlayDialogue(string scene, bool keepDim = false)
    {
        return dialogueController.PlayDialogue(scene, owner);
    }
    public IEnumerator PlayDialogue(string scene)
    {
        return dialogueController.PlayDialogue(scene, owner);
    }
    /// <summary>
    /// Returns null, so no process execution object is created.
    /// </summary>
    public IProcessExecution Execute(IEnumerator proc, ILivingState organizm = null)
    {
        return null;
    }
    public void SpawnResource(RewardPack pack, int slot)
    {
    }
    public void CameraKillTweens()
    {
    }
    public void ShowPlayerHit(int position)
    {
    }
    public void ShakeEnemy(Unit u)
    {
    }
    public void FreezeEnemy(Unit u, bool state, bool icy)
    {
    }
    public void SetCamera(CameraState state, float duration)
    {
    }
    public void ShowChest(bool state, ChestStored chest = null)
    {
    }
    /// <summary>
    /// Returns null rather than an enumerator, unlike ShowReward, which ends at once.
    /// </summary>
    public IEnumerator TakeChest()
    {
        return null;
    }
    public void SayIt(Unit e, string phrase)
    {
    }
    /// <summary>
    /// From here on, lookup and view methods return null, a zero vector or a new empty list.
    /// </summary>
    public RisingText ShowRisingText(string text, int position, Color color, float scale, float lifeTime = 0, float delay = 0)
    {
        return null;
    }
    public BattleCardView GetCardView(string id)
    {
        return null;
    }
    public BattleCardView GetCardView(BaseAbility card)
    {
        return null;
    }
    public Vector3 MainHudToWordSpace(RectTransform rect)
    {
        return Vector3.zero;
    }
    public void ShowEnemySquad(bool state)
    {
    }
    public void SendEnemyTrigger(Unit e, string trigger)
    {
    }
    public IDisposable ShowEnemyFlicker(UnitView node, IEmptyStream crit)
    {
        return Disposable.Empty;
    }
    public UnitView FindEnemyNode(Unit e)
    {
        return null;
    }
    public IEnumerator ShowReward(Chest chest)
    {
        yield break;
    }
    public EnemyStatusBar FindEnemyUI(Unit e)
    {
        return null;
    }
    public EnemyStatusBar FindEnemyUI(int pos)
    {
        return null;
    }
    /// <summary>
    /// A new empty list is returned on each call.
    /// </summary>
    public List<UnitView> GetEnemyNodes()
    {
        return new List<UnitView>();
    }
    public EnemySlotView GetEnemySlot(int position)
    {
        return null;
    }
    public UnitView GetEnemyNode(Unit e)
    {
        return null;
    }
    public UnitView GetEnemyNode(int e)
    {
        return null;
    }
    public void ShowResistEffect(CollorType color, float scale, int position, float delay = 0)
    {
    }
    public VisualEffectView ApplyEffectToSquadView(string name, float lifetime)
    {
        return null;
    }
    public VisualsManager Actual()
    {
        return null;
    }
    /// <summary>
    /// A new EmptyStream is returned on each call, so subscribers from one call never see sends
    /// made on another.
    /// </summary>
    public IEmptyStream TapStream()
    {
        return new EmptyStream();
    }
    public void ShowImmuneEffect(float scale, int position, float delay = 0)
    {
    }
    /// <summary>
    /// Waits delay seconds but never touches anim.
    /// </summary>
    public IEnumerator PlayAnimationDleayed(Animator anim, string name, float delay)
    {
        yield return GetWait(delay);
    }
    public void PrepareForFight(InstanceController ic)
    {
    }
}
