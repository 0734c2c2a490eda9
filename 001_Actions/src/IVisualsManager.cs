/*
 * Declares the visuals facade for fades, camera shake and state, monster and card views, speech
 * bubbles, dialogue, and effect placement on enemies, slots, squad, cards and HUD. Longer visuals
 * are returned as IEnumerator or IProcess sequences rather than run to completion in the call.
 * Shown states such as frost, stun, a monster or a speech bubble return IDisposable. Effect
 * placement returns IEffectViewProxy, so the caller can keep driving the spawned effect after
 * placing it.
 */
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using System;


public interface IVisualsManager
{
    void Awake();
    /// <summary>
    /// Both BasicFade and Pulse take a per-step float setter, so a single routine can drive any
    /// property the caller chooses.
    /// </summary>
    IEnumerator BasicFade( float duration, float original, float target, Action<float> act);
    void ChangeWeaponModels(string modelName);
    void Clear();
    void ClearMonsters();
    void FadeIn(float time);
    /// <summary>
    /// The Coro variants return IProcess instead of void, so they can be composed inside process
    /// sequences, unlike the plain FadeIn.
    /// </summary>
    IProcess FadeInCoro(float time);
    IProcess FadeOutCoro(float time);
    void FadeBehindMonster(float amount = 0.3f, float duration = 0.5f);
    VisualsManager Actual();
    IProcess GetWait(float seconds);
    void HideSpeechBubble();
    IEnumerator Pulse( float from, float to, float waveLength, Action<float> act);
    IEnumerator<IProcess> ShowArmsCoro(bool show);
    void ShowDeath(bool state);
    IEnumerator<IProcess> ShowEnemyAttack(Unit e, EnemyAbility abil, bool duringCutscene = false);
    IEnumerator<IProcess> ShowEnemyPostAttack(Unit e, EnemyAbility abil);
    void ShowEnemyCast(Unit e);
    IDisposable ShowFrost(Unit e);
    float ShowMeleeAttack(BearStrikeAnimationType animType);
    float ShowMeleeAttackAnim(BearStrikeAnimationType animType);
    IDisposable ShowMonster(Unit enemy);
    IDisposable ShowSpeechBubble(string text, string character, float disposeTime = 0f);
    IEnumerator ShowSpeechBubbleCoro(string text, string character, float disposeTime = 0f);
    IDisposable ShowStun(Unit e);
    void ShakeCamera(float amount = 1f);
    void SnowballAnimation(int slot);
    IEmptyStream TapStream();
    /// <summary>
    /// The ApplyEffectTo overloads come in pairs: one form takes a float lifetime, while the other
    /// takes an IOrganism or ILiving in place of that lifetime. PlayerHp and PetCardIntro have only
    /// the lifetime form.
    /// </summary>
    IEffectViewProxy ApplyEffectToEnemy(string name, int slot, float lifeTime = 0.5f);
    IEffectViewProxy ApplyEffectToEnemy(string name, int slot, IOrganism liver, float addLifeTime = 0f);
    IEffectViewProxy ApplyEffectToEnemyNode(string name, int slot, int nodeIdx, float lifeTime = 0.5f);
    IEffectViewProxy ApplyEffectToEnemyNode(string name, int slot, int nodeIdx, IOrganism liver, float addLifeTime = 0f);
    IEffectViewProxy ApplyEffectToSlot(string name, int slot, IOrganism liver, float recycleDelay = 0f);
    IEffectViewProxy ApplyEffectToSlot(string name, int slot, bool ui = false, float lifetime = 0.5f, float delay = 0f);
    /// <summary>
    /// trigget defaults to the string "null", not to a null reference.
    /// </summary>
    IEffectViewProxy ApplyEffectToSquad(string name, float lifetime, string trigget = "null");
    IEffectViewProxy ApplyEffectToSquad(string name, IOrganism liver, bool exclusive = false, float recycleDelay = 0.5f);
    IEffectViewProxy ApplyEffectToCard(string name, string id, ILiving living, float addlifeTime = 0f);
    IEffectViewProxy ApplyEffectToCard(string name, string id, float lifetTime, float recycleDelay = 0f);
    IEffectViewProxy ApplyEffectToPlayerHp(string name, float lifetTime, float recycleDelay = 0f);
    IEffectViewProxy ApplyEffectToPetCardIntro(string name, int index, float lifetTime = 0.5f, float recycleDelay = 0f);
    IEffectViewProxy ApplyEffectToEnemyChargeBar(string name, int index, IOrganism liver, bool cutscene = false, float recycleDelay = 0f);
    IEffectViewProxy ApplyEffectToEnemyChargeBar(string name, int index, float lifetTime, bool cutscene = false, float recycleDelay = 0f);
    void SetLocation(string id);
    IEnumerator PlayDialogue(CutsceneDescription scene);
    IEnumerator PlayDialogue(string scene, bool keepDim = false);
    /// <summary>
    /// Execute takes an IEnumerator and an optional ILivingState defaulting to null, and the
    /// returned IProcessExecution can stop the run or report whether it finished.
    /// </summary>
    IProcessExecution Execute(IEnumerator proc, ILivingState organizm = null);
    void SpawnResource(RewardPack pack, int slot);
    void CameraKillTweens();
    void ShowPlayerHit(int position);
    void ShakeEnemy(Unit u);
    void FreezeEnemy(Unit u, bool state, bool icy = true);
    void SetCamera(CameraState state, float duration = 0f);
    void SayIt(Unit e, string phrase);
    VisualEffectView ApplyEffectToSquadView(string name, float lifetime);
    /// <summary>
    /// Enemy nodes can be looked up by Unit or by position, and FindEnemyNode gives a second lookup
    /// by Unit.
    /// </summary>
    UnitView GetEnemyNode(Unit e);
    UnitView GetEnemyNode(int position);
    List<UnitView> GetEnemyNodes();
    EnemySlotView GetEnemySlot(int position);
    UnitView FindEnemyNode(Unit e);
    EnemyStatusBar FindEnemyUI(Unit e);
    EnemyStatusBar FindEnemyUI(int pos);
    void SendEnemyTrigger(Unit e, string trigger);
    IDisposable ShowEnemyFlicker(UnitView node, IEmptyStream crit);
    /// <summary>
    /// lifeTime and delay default to 0f, like the delay on the resist and immune effect calls
    /// below.
    /// </summary>
    RisingText ShowRisingText(string text, int position, Color color, float scale, float lifeTime = 0f, float delay = 0f);
    void ShowResistEffect(CollorType color, float scale, int position, float delay = 0f);
    void ShowImmuneEffect(float scale, int position, float delay = 0f);
    BattleCardView GetCardView(string id);
    BattleCardView GetCardView(BaseAbility card);
    IEnumerator PlayAnimationDleayed(Animator anim, string name, float delay);
    Vector3 MainHudToWordSpace(RectTransform rect);
    void ShowEnemySquad(bool state);
    void PrepareForFight(InstanceController ic);
}
