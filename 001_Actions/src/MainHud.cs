/*
 * Drives the battle HUD: it binds player health, mana, ability cards, consumable buttons and pet
 * activations to their views, and fades groups of HUD canvases in and out. Awake registers one
 * TweenCanvas per visibility flag. Start then binds health, mana and the pause button through
 * instanceConnectionClollector, which is only cleared in OnDestroy. BindToCombat empties collector
 * before rebinding cards, consumables, pets and resist effects, so calling it again replaces the
 * previous combat's bindings. During a forced-use tutorial step, the abilities canvas is lifted
 * above the dim layer and touches are restricted to one card until the forced use runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class MainHud : InstanceBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened HUD is the one reached through this field.
    /// </summary>
    public static MainHud instance;
    public VisualsManager battleView;
    //For resources popups
    public InstantiationPool<ResourcePopup> resourcePopups;
    public TouchRestrictor touchRestrictor;

    public CanvasGroup enemyStatusesCanvas;
    public CanvasGroup bearHpCanvas;
    public CanvasGroup abilitiesCanvas;
    public CanvasGroup friendsCanvas;
    public CanvasGroup boostersCanvas;
    public CanvasGroup pauseCanvas;

    /// <summary>
    /// The last state applied by ShowUI or ShowUIFade; ShowUI(UIVisibilityState) returns early when
    /// asked for this same state.
    /// </summary>
    public UIVisibilityState currentUIState = UIVisibilityState.all;
    public UIVisibilityState defaultUIState = UIVisibilityState.all;

    public Cell<bool> uiVisible = new BoolCell(true);
    /// <summary>
    /// Filled once in Awake with one fade controller per visibility flag; every ShowUI variant
    /// reads it, so none of them may run before Awake.
    /// </summary>
    private Dictionary<UIVisibilityState, TweenCanvas> uiElements;

    public GameObject hudNode;
    public GameObject topMostNode;
    public GameObject cutsceneNode;
    public Button pauseButton;
    public ManaMeter manaMeter;
    public BearHp bearHp;
    public EnemyStatusBar enemyHpCutscene;
    public AbstractGrid abilityIconsNode;
    public CardInfoOverlay cardInfo;
    public MonsterInfo monsterInfo;
    public List<PopupWindowBase> popups;
    public CardSelectionWindow cardSelectionWindow;
    public BubbleController bubbleController;
    public List<BoosterView> boosterViews;

    public Tween enemyStatusesTween;
    public Tween bearHpTween;
    public Tween abilitiesTween;
    public Tween friendsTween;
    public Tween hudTween;
    public Tween boostersTween;
    public Tween pauseTween;

    //Main Hit Numbers
    public RisingText hit;
    public WaveInfoView waveInfo;
    public PetIntroWindow petIntroWindow;
    public PetBattleViewController petViewController;
    public MeshRenderer dimScreen;
    IEffectViewProxy lowHealthEffect;

    public Canvas parentCanvas;
    public new Camera camera;

    /// <summary>
    /// Holds per-combat subscriptions and is emptied at the start of each BindToCombat, while
    /// instanceConnectionClollector keeps the Start-time bindings until the object is destroyed.
    /// </summary>
    ConnectionCollector collector = new ConnectionCollector();
    public ConnectionCollector instanceConnectionClollector = new ConnectionCollector();

    public void Awake()
    {
        instance = this;
        // The all key wraps this object's own CanvasGroup, the root of the HUD, so fading it hides
        // every child group regardless of their own alpha.
        uiElements = new Dictionary<UIVisibilityState, TweenCanvas>
        {
            {UIVisibilityState.enemyHp, new TweenCanvas(enemyStatusesTween, enemyStatusesCanvas)},
            {UIVisibilityState.cards, new TweenCanvas(abilitiesTween, abilitiesCanvas)},
            {UIVisibilityState.hp, new TweenCanvas(bearHpTween, bearHpCanvas)},
            {UIVisibilityState.boosters, new TweenCanvas(boostersTween, boostersCanvas)},
            {UIVisibilityState.friends, new TweenCanvas(friendsTween, friendsCanvas)},
            {UIVisibilityState.pause, new TweenCanvas(pauseTween, pauseCanvas)},
            {UIVisibilityState.all, new TweenCanvas(hudTween, GetComponent<CanvasGroup>())},
        };
    }

    public void Start()
    {
        BindBasicData();
    }

    public void BindToCombat(InstanceController ic)
    {
        // Drops the previous combat's subscriptions first so a second call does not leave
        // duplicate listeners on old cards or consumables.
        collector.DisconnectAll();

        LongPressDesc tapOverlay = null;
        // justPress also acts as a flag: while it is Disposable.Empty no tap overlay exists, and
        // the first forced-use update may create one.
        IDisposable justPress = Disposable.Empty;
        collector.Add(justPress);
        BindAbilities(ic.abilityController.hand, ic.abilityController.next);
        collector.Add(ic.abilityController.forceUse.ListenUpdates(val =>
        {
            // A second update for a forced use that is already shown fails the Equals check, so no
            // second overlay is spawned.
            if (val != null && Equals(justPress, Disposable.Empty))
            {
                var tutorialCardView = GetCardView(val.card);
                tapOverlay = ((GameObject)Instantiate(Resources.Load("Prefabs/JustPressDesc"))).GetComponent<LongPressDesc>();
                // Parented with worldPositionStays false so the anchored position set next is
                // measured inside the card's button, 160 units above its anchor.
                tapOverlay.transform.SetParent(tutorialCardView.button.transform, false);
                tapOverlay.GetComponent<RectTransform>().anchoredPosition  = new Vector2(0, 160);
                // Destroys the overlay only if it still exists, since the card it sits on may
                // already have been removed.
                justPress = Disposable.Create(() =>
                {
                    if (tapOverlay != null)
                    {
                        Destroy(tapOverlay.gameObject);
                    }
                });
                SetDimOverUI(true);
                MainMenu.inst.dimState.value = new DimState(0.5f, 0.5f, 0f, true);
                // Moves the abilities canvas under topMostNode, keeping its world position, so the
                // cards stay visible and clickable above the dim.
                abilitiesCanvas.transform.SetParent(ic.hud.topMostNode.transform, true);
                touchRestrictor.Set(true, tutorialCardView.content.GetComponent<RectTransform>(), true);
            }
            else if (val == null || val.times == 0)
            {
                justPress.Dispose();
                MainMenu.inst.dimState.value = new DimState(0, 0.3f, 0.5f, true);
                abilitiesCanvas.transform.SetParent(ic.hud.hudNode.transform, true);
                SetDimOverUI(false);
                TouchRestrict(false);
                // Resetting to Empty lets the next forced use pass the check above and create a
                // fresh overlay.
                justPress = Disposable.Empty;
            }
        }));

        BindConsumables();
        BindPets();

        collector.Add(ic.effectResisted.Listen(val =>
        {
            // Item1 supplies the position the resist effect appears at and Item2 is passed through
            // to the view, with the rising-text duration from the battle design data.
            ic.view.ShowResistEffect(val.Item2, 1f, val.Item1.position.value, primalBody.gameData.battleDesign.risingTextDuration);
        }));

        uiVisible.value = true;
    }

    void BindBasicData()
    {
        // Recycles a low-health effect still alive from earlier so it is not orphaned when the
        // bindings are rebuilt.
        if (lowHealthEffect != null) lowHealthEffect.Recycle();
        // Everything inside is registered on bodyConnector, the collector handed to this callback,
        // so BindToCombat's DisconnectAll does not tear these bindings down.
        instanceConnectionClollector.Add(GameController.instance.reactiveBody.WhateverBind(
                        (body, bodyConnector) =>
            {
                bodyConnector.Add(ic.player.health.Bind(val =>
                {
                    // hpMark is the health fraction; for example 12 of 100 gives 0.12, below 0.15,
                    // so the low-health effect starts and the sound plays once, and climbing back
                    // to 20 gives 0.2, which recycles the effect.
                    var hpMark = val / ic.player.maxHp.value;
                    var isLow = hpMark < 0.15f;
                    if (isLow)
                    {
                        if (lowHealthEffect == null)
                        {
                            lowHealthEffect = visuals.ApplyEffectToSquad("low_health", null, true, 0.5f);
                            SoundManager.PlaySoundUI("Almostdead");
                        }
                    }
                    else if (lowHealthEffect != null)
                    {
                        lowHealthEffect.Recycle();
                        lowHealthEffect = null;
                    }
                    
                    // The bar receives the fraction, the health truncated to an int and the low
                    // flag, so it can show the number and the warning look together.
                    bearHp.SetValue(hpMark, (int)val, isLow);
                }));

                bodyConnector.Add(manaMeter.bindView(ic.player.mana, ic.player.maxMana));

                bodyConnector.Add(ic.abilitySuccesfullyInvoked.Listen(_ =>
                {
                    // Matches the invoked ability to a card by visibleIndex from Item2; elements
                    // that are not BattleCardView, or an index with no card, simply play no use
                    // animation.
                    var view = abilityIconsNode.elements.FirstOrDefault(e => e.visibleIndex == _.Item2) as BattleCardView;
                    if (view != null)
                    {
                        view.Use();
                    }
                }));

                // Pause is offered only while no tutorial is active, no card use is forced, health
                // is above 1, the fight is not finished and the first marker of the first chapter
                // is Complete; any one failing hides the button.
                ICell<bool> pauseAvailable = tutorial.stateData.active.SelectMany(t => ic.abilityController.forceUse, (t, f) => new { t, f })
                    .SelectMany(a => ic.player.health, (a, hp) => new { a, hp })
                    .SelectMany(a => ic.finished, (a, finish) => new { a, finish }).SelectMany(a => primalBody.chapters[0].markers[0].progress, (a, firstMarkerComplete) => !a.a.a.t && a.a.a.f == null && a.a.hp > 1f && !a.finish && firstMarkerComplete == MarkerProgress.Complete);
                bodyConnector.Add(ReactiveUI.SetActive(pauseButton.gameObject, pauseAvailable));
                bodyConnector.Add(PauseWindow.inst.result.Where(val => !val).Listen(() =>
                {
                    //Не тратим время на анимацию
                    pauseButton.gameObject.SetActive(false);
                }));
                bodyConnector.Add(ZergEngineTools.ClickStream(pauseButton).Listen(() =>
                {
                    // Availability is checked again on click because the button's active state and
                    // the cell can briefly disagree, and no pause is sent while killAllEnemies is
                    // set.
                    if (!ic.killAllEnemies && pauseAvailable.value)
                    {
                        ic.PushCommand(new Actions.PauseGame());
                    }
                }));
            }));

        instanceConnectionClollector.Add(PopupController.inst.current.Bind(val =>
        {
            // A Retry popup fades the HUD out, and its closed event fades it back in; that
            // listener lives on the popup's own collector.
            if (val == PopupType.Retry)
            {
                ShowUIFade(false);
                var popup = PopupController.inst.windows.FirstOrDefault(w => w.type == val);
                popup.connectionCollector.Add(popup.closed.Listen(() => ShowUIFade(true)));
            }
        }));
    }

    public BattleCardView GetCardView(BaseAbility ability)
    {
        // Skips views that are dying or zombies, so a card being removed is never returned; the
        // result is null when no live card has the ability's id.
        var views = abilityIconsNode.elements.Where(c => !c.isZombie && !c.isDying).Select(val => val as BattleCardView);
        return views.FirstOrDefault(val => val.id == ability.id);
    }

    public IEnumerable<BattleCardView> GetCardsView()
    {
        return abilityIconsNode.elements.Where(c => !c.isZombie && !c.isDying).Select(val => val as BattleCardView);
    }

    public void TouchRestrict(bool state, GameObject target = null)
    {
        // A null target passes a null rect to the restrictor, which is how callers lift the
        // restriction without naming an area.
        touchRestrictor.Set(state, target != null ? target.GetComponent<RectTransform>() : null);
    }
    public void TouchRestrict(bool state, GameObject target, bool hightlight)
    {
        touchRestrictor.Set(state, target != null ? target.GetComponent<RectTransform>() : null, hightlight);
    }

    public int GetBattleAbilityPosition(BaseAbility ability)
    {
        // Looks for the element whose BattleCardView is the live view of this ability and returns
        // its hand index, or -1 if none is found.
        var nullCardView = abilityIconsNode.elements.FirstOrDefault(val => GetCardView(ability) == val.GetComponent<BattleCardView>());
        if (nullCardView != null)
        {
            return nullCardView.currentIndex.value;
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// One punch tween slot per booster button; BindConsumables kills both so old animations stop
    /// when the buttons are rebound.
    /// </summary>
    private List<Tween> consumableTweens = new List<Tween> { null, null };

    public void BindConsumables()
    {
        // Holds only the listeners for the current consumable list; every change of the list
        // disconnects them before new ones are made.
        var localCollector = new ConnectionCollector();
        for (var i = 0; i < 2; i++)
        {
            if (consumableTweens[i] != null)
            {
                consumableTweens[i].Kill();
                consumableTweens[i] = null;
            }
        }
        collector.Add(ic.consumables.asCell.Bind(consumables =>
        {
            localCollector.DisconnectAll();
            // Walks the booster views, not the consumables: a view past the end of the list or
            // with a consumable whose count is zero or null is hidden.
            for (var i = 0; i < boosterViews.Count; i++)
            {
                // idx is a per-iteration copy so each click closure stores its tween in its own
                // slot.
                var idx = i;
                var view = boosterViews[i];
                if (i < consumables.Count)
                {
                    var consumable = ((BioCollection<Consumable>)consumables)[i];
                    if (consumable != null && consumable.container.GetState<ConsumableState>().count.value > 0)
                    {
                        ReactiveUI.SetActiveFast(view.gameObject, true);
                        view.icon.SetSprite(TagEnum.consumable, consumable.icon);
                        view.id = consumable.id;
                        view.transform.localScale = Vector3.one;
                        localCollector.Add(consumable.container.GetState<ConsumableState>().count.Bind(val =>
                        {
                            view.count.text = val.ToString();
                            // Once the count falls below 1 the consumable is put to sleep while
                            // its button still shows the count.
                            if (val < 1)
                                consumable.ToSleep();
                        }));

                        localCollector.Add(ZergEngineTools.ClickStream(view.buton).Listen(() =>
                        {
                            // Clicks are ignored after the player dies or when no battle is
                            // running.
                            if (ic.player.dead.value || !ic.enemies.battleOngoing)
                                return;
                            // The use command is only pushed while the booster tutorial trigger is
                            // true, but the punch below plays whenever the count is above zero.
                            if (primalBody.tutorialCustomTrigger.boosterTutorial.value)
                            {
                                ic.PushCommand(new Actions.UseConsumable(consumable));
                            }
                            if (consumable.container.GetState<ConsumableState>().count.value > 0)
                            {
                                // Punch of 0.34 on each axis over 0.3 seconds with 10 vibrations
                                // and elasticity 1, kept so a later rebind can kill it.
                                consumableTweens[idx] = view.GetComponent<RectTransform>().DOPunchScale(new Vector3(0.34f, 0.34f, 0.34f), 0.3f, 10, 1f);
                            }
                        }));
                        localCollector.Add(view.tapCatcher.Listen(() =>
                        {
                            ic.PushCommand(new Actions.ShowCardInfo(consumable));
                        }));
                    }
                    else
                    {
                        ReactiveUI.SetActiveFast(view.gameObject, false);
                    }
                }
                else
                {
                    ReactiveUI.SetActiveFast(view.gameObject, false);
                }
            }
        }));
        // Registering localCollector in collector means BindToCombat's DisconnectAll also removes
        // the per-consumable listeners.
        collector.Add(localCollector);
    }

    public void BindPets()
    {
        // Only passives active at bind time get listeners; one added later is not shown until
        // BindToCombat runs again.
        foreach (var pet in ic.passivesController.activePassives)
        {
            var petCopy = pet;
            collector.Add(pet.activateStream.Listen(() =>
            {
                petViewController.Activate(petCopy);
            }));
            collector.Add(pet.activateStreamWithOption.Listen((val =>
            {
                petViewController.ActivateSpecial(petCopy, val);
            })));
        }
    }

    /// <summary>
    /// Fan tilt by hand position 0 to 3: the outer cards lean 4 degrees and the inner ones 2,
    /// mirrored around the centre.
    /// </summary>
    private List<Quaternion> cardRotations = new List<Quaternion>
        {
            Quaternion.Euler(0, 0, -4f),
            Quaternion.Euler(0, 0, -2f),
            Quaternion.Euler(0, 0, 2f),
            Quaternion.Euler(0, 0, 4f),
        };

    /// <summary>
    /// The two middle cards pivot lower, at 0.43, so their rotation swings them differently from
    /// the outer ones; both lists need currentIndex between 0 and 3.
    /// </summary>
    private List<Vector2> cardPivots = new List<Vector2>
        {
            new Vector2(0.5f, 0.5f),
            new Vector2(0.5f, 0.43f),
            new Vector2(0.5f, 0.43f),
            new Vector2(0.5f, 0.5f),
        };

    public void BindAbilities(IObservableCollection<BaseAbility> abilities, ICell<BaseAbility> preview)
    {
        // Link builds one card view per ability in the collection from the pooled prefab slot, and
        // each card's listeners live on its own connections.
        abilityIconsNode.Link(abilities, ability =>
        {
            var cardView = abilityIconsNode.GetSlot("Prefabs/UI/PreviewIcons/BattleAbility") as BattleCardView;
            cardView.Fill(ability.container);
            var rect = cardView.GetComponent<RectTransform>();

            // pos of card from hand
            cardView.currentIndex.Bind(ix =>
            {
                rect.localRotation = cardRotations[ix];
                rect.pivot = cardPivots[ix];
            }).AddTo(cardView.connections);

            cardView.connections.Add(ic.player.mana.CombineBind(ic.abilityController.forceUse, ability.manaCost,
                ability.isEffective, ability.isLocked,
                (mana, forced, cost, effective, locked) =>
                {
                    // A 0.05 tolerance counts nearly full mana as enough: mana 2.96 against cost 3
                    // gives 3.01, which is ready; while another card is forced, this one is never
                    // ready.
                    var isReady = mana + 0.05f >= cost && (forced == null || forced.card == ability) && !locked;

                    // The overlay covers the share of mana still missing: mana 1.5 against cost 3
                    // gives 0.5, and at or past the cost it reaches zero or below.
                    var fillAmount = 1 - mana / cost;
                    // Glow triggers are skipped for used, inactive or animation-locked cards so
                    // they do not override a running animation.
                    if (!cardView.used && cardView.gameObject.activeSelf && !cardView.lockAnim)
                    {
                        cardView.animator.SetTrigger(isReady ? "IdleGlow" : "Idle");
                    }
                    ReactiveUI.SetActiveFast(cardView.notEffective, effective == Efficiency.notEffective);
                    cardView.artwork.SetBlackAndWhite(isReady ? 0 : 1, 0);
                    cardView.manaImage.SetBlackAndWhite(isReady ? 0 : 1, 0);
                    cardView.fillOverlay.fillAmount = (float)fillAmount;
                }));

            cardView.connections.Add(ZergEngineTools.ClickStream(cardView.button).Listen(() =>
            {
                if (ic.player.dead.value || !ic.enemies.battleOngoing)
                    return;
                var currentMana = ic.player.mana.value + 0.05f;
                var forcedState = ic.abilityController.forceUse.value;
                // While the instance is suspended, only a click on the forced card goes through.
                if (!ic.suspended || (forcedState != null && forcedState.card == ability))
                {
                    // At most one ActivateAbility waits in the queue; further clicks are dropped
                    // until it is processed.
                    if (ic.commandsQueue.Any(action => action is Actions.ActivateAbility))
                    {
                        return;
                    }

                    if (!cardView.blockClicks && !ability.isLocked.value && ability.isAlive)
                    {
                        var isReady = currentMana >= ability.manaCost.value;

                        // Not having enough mana still sends the command while the mana tutorial
                        // has not been shown and the level id is not TutorNode1.
                        if (isReady || (!primalBody.manaTutorialShown && primalBody.instanceController.level.GetDesc().id != "TutorNode1" /*isn't tutor1 level*/))
                        {
                            ic.PushCommand(new Actions.ActivateAbility(ability.numericId));
                        }
                    }
                }
            }));

            cardView.connections.Add(cardView.LongTapCatcherButton.Listen(() =>
            {
                // Long-tap info is blocked during a forced use so the tutorial step cannot be
                // interrupted.
                if (ic.abilityController.forceUse.value == null)
                {
                    ic.PushCommand(new Actions.ShowCardInfo(ability));
                }
            }));

            return cardView;
        });

        // Clears all card views when collector disconnects, which also ends their own connections.
        collector.Add(Disposable.Create(abilityIconsNode.Clear));
    }

    public void ShowText(string text, Color color, float scale)
    {
        ReactiveUI.SetActiveSafe(hit, true);
        hit.Adjust(text);
        hit.textView.color = color;
        // Shakes the text for 0.5 seconds with a strength of 35 on each axis before the appear
        // trigger plays at half speed.
        hit.innerRect.DOShakeAnchorPos(0.5f, new Vector2(35, 35), 10, 90);
        hit.innerRect.localScale = new Vector3(scale, scale, 1f);
        hit.anim.speed = 0.5f;
        hit.anim.SetTrigger("appear");
    }

    public void ShowUI(bool state, bool dim = false)
    {
        // Instant change of only the root group's alpha and interactable, without touching the
        // per-group canvases.
        uiElements[UIVisibilityState.all].canvas.alpha = state ? 1 : 0;
        uiElements[UIVisibilityState.all].canvas.interactable = state;
        uiVisible.value = state;
        currentUIState = (state ? UIVisibilityState.all : UIVisibilityState.none);
        Logger.Say("Show UI: {0}", state);
    }

    Tween cardTween;
    public void ShowUIFade(bool state, bool dim = false)
    {
        TweenCanvas tw = uiElements[UIVisibilityState.all];
        tw.Fade(state ? 1 : 0);
        uiElements[UIVisibilityState.all].canvas.interactable = state;
        uiVisible.value = state;
        currentUIState = (state ? UIVisibilityState.all : UIVisibilityState.none);

        // The cards group is hidden at once; on showing, a zero-length fade delayed by 0.5 seconds
        // snaps it back to full, so the cards appear after the HUD.
        uiElements[UIVisibilityState.cards].canvas.alpha = 0;
        // Killing the pending tween stops a delayed reappearance from an earlier show from
        // restoring the cards after a hide.
        if (cardTween != null)
            cardTween.Kill();
        if (state)
        {
            cardTween = uiElements[UIVisibilityState.cards].canvas.DOFade(1, 0.0f);
            cardTween.SetDelay(0.5f).Delay();
        }
        Logger.Say("Fade UI: {0}", state);
    }

    public void ShowUI(UIVisibilityState state)
    {
        if (state == currentUIState)
            return;
        // For a combined state, for example cards with hp, each registered group fades to 1 when
        // its bit is set and to 0 otherwise; none skips this loop and only fades the root out.
        if (state != UIVisibilityState.none)
        {
            uiElements.ForEach(ue =>
            {
                TweenCanvas tw = ue.Value;
                tw.Fade((state & ue.Key) != 0 ? 1 : 0);
            }
            );
        }
        TweenCanvas tw2 = uiElements[UIVisibilityState.all];
        tw2.Fade(state != UIVisibilityState.none ? 1 : 0);

        currentUIState = state;
        Logger.Say("Show UI: {0}", state);
    }


    public void SetDimOverUI(bool state)
    {
        // Moves the dim screen and all its children between the two layers; true is used while the
        // abilities canvas is lifted above the dim during a forced use.
        dimScreen.gameObject.SetLayerRecursively(state ? 24 : 21);
    }

    void OnDestroy()
    {
        // Ends both the per-combat and the Start-time subscriptions so no listener outlives the
        // HUD.
        collector.DisconnectAll();
        instanceConnectionClollector.DisconnectAll();
    }
}
