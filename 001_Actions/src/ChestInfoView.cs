/*
 * Plays the opening of a stored chest: one by one it reveals each card and consumable won, then
 * shows a summary grid of them with the other rewards beside it. Fill opens the chest, builds the
 * list of card prototypes and starts the Process coroutine on the menu producer, stopping any
 * earlier run first. Process moves through two stages, step1 for the single-card reveal and step2
 * for the summary, and waits for taps on the darken button to go on. After the last tap it hides
 * the popup and may fire tutorial streams. Pooled views are cleared at the start of each Fill and
 * reparented under the popup when recycled.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class ChestInfoView : PopupWindow<ChestStored>
{
    public Button darken;
    /// <summary>
    /// Assigned in both Awake and Initialize, so it points to the last instance that ran either
    /// one.
    /// </summary>
    public static ChestInfoView inst;
    /// <summary>
    /// These three pools are built from inspector prefabs, so they are created in the first Fill
    /// rather than at field setup.
    /// </summary>
    private InstantiationPool<PoolEntry> artPool;
    private InstantiationPool<PoolEntry> boostPool;
    private InstantiationPool<PoolEntry> cardPool;
    private InstantiationPool<PoolEntry> chestCardPool = new InstantiationPool<PoolEntry>("Prefabs/UI/Chest/CardView");
    private InstantiationPool<PoolEntry> abilityPool = new InstantiationPool<PoolEntry>("Prefabs/UI/Build/AbilityCardView");
    private InstantiationPool<PoolEntry> weaponPool = new InstantiationPool<PoolEntry>("Prefabs/UI/Build/WeaponCardView");
    private InstantiationPool<PoolEntry> passivePool = new InstantiationPool<PoolEntry>("Prefabs/UI/Build/PetCardView");

    public AbstractGrid cardsGrid;
    public Transform cardsParent;
    public Transform resourcesParent;
    public GameObject artPrefab;
    public GameObject boostPrefab;
    public GameObject cardPrefab;
    public Image unknowImage;
    public Sprite openChest;
    public Sprite closeChest;

    public CanvasGroup unknownCardInfo;

    public GameObject cardParent;
    public GameObject step1;
    public GameObject step2;

    public ChestOpenAnimation chestAnimation;
    public Text counterText;

    public Text cardInfoName;
    public Text cardInfoType;
    public Text cardInfoCount;
    public Text levelText;
    public Text progressText;
    public Text youVeGotText;

    public Image counter;
    public Image progressBg;
    public Image progressFill;

    public override bool transferrableBetweenBattleAndUI { get { return false; } }

    /// <summary>
    /// Handle for the running Process coroutine, kept so a new Fill can stop a reveal that is still
    /// playing.
    /// </summary>
    private IProcessExecution dispExecute;

    public override void Initialize(PrimalBody body)
    {
        base.Initialize(body);
        inst = this;
    }

    void Awake()
    {
        inst = this;
    }

    public override void Fill(ChestStored chest)
    {
        Localization.Localize(youVeGotText, "chest.opened.summary", LocalizationDataType.ui);

        // artPool is null only before the first Fill, so this block sets up the prefab pools and
        // the shared recycle action once.
        if (artPool == null)
        {
            artPool = new InstantiationPool<PoolEntry>(artPrefab);
            boostPool = new InstantiationPool<PoolEntry>(boostPrefab);
            cardPool = new InstantiationPool<PoolEntry>(cardPrefab);

            Action<PoolEntry> recycle = entry =>
            {
                entry.transform.SetParent(transform);
            };

            chestCardPool.onRecycle = abilityPool.onRecycle = weaponPool.onRecycle = passivePool.onRecycle
                = artPool.onRecycle = boostPool.onRecycle = cardPool.onRecycle = recycle;
        }

        // Every pool is cleared before a new chest is shown, so views from an earlier chest never
        // mix with this one.
        cardPool.KillAll();
        chestCardPool.KillAll();
        abilityPool.KillAll();
        weaponPool.KillAll();
        passivePool.KillAll();
        artPool.KillAll();
        boostPool.KillAll();

        var rew = chest.OpenChest(GameController.instance.primalBody);

        // Card rewards are turned into prototypes, dropped if their id has no prototype, and
        // sorted by type. Consumables are added after the sorted cards and keep their own order,
        // so they are always revealed last.
        System.Func<ICardImplementation, CardType> func = val => val.type;
        var cards = rew.items
                .OfType<RewardCards>()
                .SelectMany(rewardCards => rewardCards.cards)
                .Select(s => GameController.instance.primalBody.allPrototypes.FirstOrDefault(l => l.id == s.id))
                .Where(val => val != null)
                .OrderBy(func)
                .ToList();
        // Consumables with rolledQuantity 0 are left out, as is any rolledID
        // missing from allPrototypes.
        cards.AddRange(rew.items.OfType<RewardConsumables>()
            .Where(val => val.rolledQuantity > 0)
            .Select(r => GameController.instance.primalBody.allPrototypes.FirstOrDefault(l => l.id == r.rolledID))
            .Where(val => val != null));

        chestAnimation.Fill(chest);
        chestAnimation.SetActiveSafe(false);

        // The whole popup fades from alpha 0 to 1 over 0.3 seconds, and the card info panel starts
        // hidden.
        var wnd = UnityUtils.GetOrAddComponent<CanvasGroup>(gameObject);
        wnd.alpha = 0;
        unknownCardInfo.alpha = 0;

        wnd.DOFade(1, 0.3f);

        // Stopping an unfinished run keeps two coroutines from driving the same views at once.
        if (dispExecute != null && !dispExecute.finished)
            dispExecute.Stop();

        dispExecute = gameController.menuProducer.Execute(Process(rew, cards, chest));
        // Fill leaves the popup in its starting state: step1 shown, no card or counter visible,
        // until Process brings in the chest animation.
        cardParent.SetActive(false);
        unknowImage.enabled = false;
        counter.SetActiveSafe(false);
        step1.SetActive(true);
        step2.SetActive(false);
    }

    IEnumerator Process(RewardPack rewards, List<ICardImplementation> cards, ChestStored chest)
    {
        chestAnimation.SetActiveSafe(true);
        SoundManager.PlaySoundUI("OpenChest");
        yield return new BattleWait(.3);
        chestAnimation.Open();
        yield return new BattleWait(1);
        // The counter shows how many cards are still to come and is hidden when there are none.
        var cardsRemaining = cards.Count;
        counter.SetActiveSafe(cardsRemaining > 0);
        counterText.text = "" + cardsRemaining;
        yield return new BattleWait(.3);
        cardParent.SetActive(true);
        unknownCardInfo.alpha = 0;
        ChestsList.inst.Refresh();

        List<CardReward> rewardedCards = rewards.items
                                                .OfType<RewardCards>()
                                                .SelectMany(rewardCards => rewardCards.cards)
                                                .ToList();
        List<RewardConsumables> rewardedConsumables = rewards.items.OfType<RewardConsumables>().ToList();
        bool skipped = false;
        foreach (var cardInfo in cards)
        {
            // First throws if the player has no card with this id, so every revealed id must
            // already be in availableCards.
            CardContainerBase card = primalBody.availableCards.First(val => val.id == cardInfo.id);
            chestAnimation.ShowCard();

            skipped = false;

            SoundManager.PlaySoundUI("OpenChestCardSpawn");
            // A tap during the 0.15 second spawn wait sets skipped, which also skips the 0.75
            // second wait below.
            yield return new BattleWaitSkippable(0.15f, darken.ClickStream("TapButton"), delegate
            {
                skipped = true;
            });
            --cardsRemaining;
            counterText.text = "" + cardsRemaining;
            counter.DOKill();
            counter.rectTransform.DOPunchScale(Vector3.one * 0.3f, 0.3f);

            if (!skipped)
            yield return new BattleWaitSkippable(0.75f, darken.ClickStream("TapButton"), delegate
            {
                skipped = true;
            });
            // The last card always returns the chest animation to idle; otherwise a skip jumps the
            // animation ahead.
            if (cardsRemaining == 0)
            {
                chestAnimation.Idle();
            }
            else if (skipped)
                chestAnimation.SkipShow();

            cardParent.SetActive(true);
            // With simple set to true, GetCard always takes a view from the chest card pool.
            var entry = GetCard(cardInfo, true);
            if (entry != null)
            {
                var cardView = entry.GetComponent<ChestCardViewSimple>();

                cardView.transform.SetParent(cardParent.transform);
                cardView.Fill(card, 0, false, false);
                cardView.transform.localScale = Vector3.one * 1.5f;
                cardView.transform.localPosition = new Vector3(0, -50);

                cardInfoName.text = card.name;
                Localization.Localize(cardInfoType, "chest.opened.type_" + card.type.ToString().ToLower(), LocalizationDataType.ui);

                if (!(cardInfo is Consumable))
                {
                    levelText.text = Localization.GetLocale("chest.opened.level", LocalizationDataType.ui) + " " + card.level.value;
                    // Takes the duplicate count of the first card reward with this id, or 0 when
                    // none matches.
                    int cardDuplicates = rewardedCards
                        .Where(card1 => card1.id == cardInfo.id)
                        .Select(card1 => card1.duplicates)
                        .FirstOrDefault();
                    unknownCardInfo.alpha = 1;

                    var dup = card.state.duplicates.value;
                    var dupNeeded = card.state.duplicatesNeededToUpgrade.value;
                    var dupNeededPrevious = card.state.duplicatesNeededToUpgradePrevious.value;

                    // Counts are shifted so they run from the previous upgrade threshold. With dup
                    // 17, previous 10 and needed 30, current is 7 of 20; 5 gained duplicates make
                    // last 2.
                    var currentDuplicates = dup - dupNeededPrevious;
                    var lastDuplicates = currentDuplicates - cardDuplicates;
                    var currentNeededDuplicates = dupNeeded - dupNeededPrevious;

                    var duplicatesDelta = currentDuplicates - lastDuplicates;
                    // The count-up step is 15 percent of the gain but at least 1: a gain of 5
                    // steps by 1, a gain of 40 steps by 6.
                    var dupStep = Mathf.Max(1, duplicatesDelta * .15f);

                    progressFill.fillAmount = (float)lastDuplicates / (float)currentNeededDuplicates;
                    // Counts i up from the old value to the new one. The step that passes
                    // currentDuplicates is clamped to it and marked last, so the final tick always
                    // shows the exact total.
                    for (float i = lastDuplicates; ; )
                    {
                        var last = false;
                        if (i > currentDuplicates)
                        {
                            i = currentDuplicates;
                            last = true;
                        }

                        SoundManager.PlaySoundUI("OpenChestCardCounter");
                        cardView.Fill(card, Mathf.RoundToInt(i), false, true);
                        cardView.DOKill();
                        cardView.transform.DOPunchScale(new Vector2(0.15f, 0.1f), 0.15f, 10);

                        progressBg.DOKill();
                        progressBg.transform.localScale = Vector3.one;
                        progressBg.transform.DOPunchScale(new Vector2(.15f, .1f), 0.15f, 10);

                        progressFill.fillAmount = i / currentNeededDuplicates;
                        progressText.text = string.Format("{0}/{1}", Mathf.RoundToInt(i), currentNeededDuplicates);

                        cardInfoCount.text = "X " + Mathf.RoundToInt(i - lastDuplicates);
                        cardInfoCount.DOKill();
                        cardInfoCount.rectTransform.localScale = Vector3.one;
                        cardInfoCount.rectTransform.DOPunchScale(Vector3.one * 0.3f, 0.12f);

                        yield return new BattleWait(0.15f);

                        // When the count reaches the upgrade threshold, the upgrade arrow on the
                        // card is turned on and animated.
                        if (i >= currentNeededDuplicates)
                        {
                            cardView.arrow.gameObject.SetActive(true);
                            cardView.arrow.gameObject.GetOrAddComponent<ArrowAnimator>().play = true;
                        }
                        if (last)
                            break;
                        i += dupStep;
                    }
                }
                else
                {
                    var rewardCons = rewards.items.OfType<RewardConsumables>().FirstOrDefault(r => r.rolledID == cardInfo.id);
                    cardInfoCount.text = "X " + rewardCons.count;
                }

                // Level and progress bar are only used for cards, so they are hidden for
                // consumables.
                levelText.gameObject.SetActive(!(cardInfo is Consumable));
                progressBg.gameObject.SetActive(!(cardInfo is Consumable));
            }
            // Each revealed card stays until the player taps, then its view goes back to the pool.
            yield return new WaitForStreamEvent(darken.ClickStream("TapButton"));
            cardParent.SetActive(false);
            if (entry != null)
                entry.Recycle();
        }
        chestAnimation.Idle();
        step1.SetActive(false);
        step2.SetActive(true);
        // Four cards make a 2 by 2 grid; any other count uses rows of four, so 6 cards give 4
        // columns and 2 rows.
        int cols = cards.Count == 4 ? 2 : (4);
        float rows = Mathf.Ceil((float)cards.Count / cols);

        cardsGrid.itemsPerRow = cols;

        // Fewer cards get a larger scale, held between 1.2 and 1.5: one card gives 1.5, four give
        // 1.25, six or more give 1.2.
        var cardScale = Mathf.Clamp(1.25f + (4 - cards.Count) * .25f, 1.2f, 1.5f);

        cardsGrid.Link(cards, "Prefabs/UI/Chest/CardView", delegate(ICardImplementation cardInfo, AbstractGameObject v)
        {
            var card = primalBody.availableCards.FirstOrDefault(val => val.id == cardInfo.id);
            // Consumables show the rolled count of their reward. Cards show the sum of duplicates
            // over all matching card rewards.
            var cardAmount = cardInfo is Consumable
                ? rewardedConsumables.FirstOrDefault(card1 => card1.rolledID == cardInfo.id).count
                : rewardedCards
                             .Where(card1 => card1.id == cardInfo.id)
                             .Sum(card1 => card1.duplicates);

            var cardView = v.GetComponent<ChestCardViewSimple>();
            cardView.Fill(card, cardAmount, card.state.isNew.value, false, true);
        });

        // The grid is raised by 150 per extra row times the scale, so 6 cards at scale 1.2 move up
        // 180.
        cardsParent.localPosition = new Vector2(350, 150 * (rows - 1) * cardScale);
        cardsParent.localScale = Vector3.one*cardScale;
        // Beyond eight cards the summary heading moves to the left side, and beyond three it moves
        // up.
        var textX = cards.Count <= 8 ? 270 : -550;
        var textY = cards.Count <= 3 ? 320 : 450;

        youVeGotText.transform.localPosition = new Vector2(textX, textY);
        // Rewards other than cards and consumables are expanded into trophy entries for the
        // resource row, using the chest's own details.
        var resourcesRewardInfos = rewards.items
                .Where(rew => rew.typeOfReward != ChestRewardType.Cards &&
                              rew.typeOfReward != ChestRewardType.Consumables)
                .SelectMany(r => r.GetTrophies(primalBody, chest.acquiredFrom, 
                                               MonsterType.Casual,
                                               chest.nodeLevel, 
                                               chest.collor, 
                                               chest.id, 
                                               chest.HardcodedCampaign(), 
                                               chest.chestLevel)).ToList();

        foreach (var rewardInfo in resourcesRewardInfos)
        {
            // Consumable trophies use the boost prefab and all others the art prefab; both are
            // recycled on the next Fill.
            var entry = rewardInfo.SpriteType == RewardInfoSpriteType.Consumable ? boostPool.Create(resourcesParent) : artPool.Create(resourcesParent);
            var artPrefab = entry.GetComponent<MyChestRewardPrefab>();

            connectionCollector.add = artPrefab.Icon.SetSprite(
                                        rewardInfo.SpriteType == RewardInfoSpriteType.Consumable
                                            ? TagEnum.consumable
                                            : TagEnum.craft, rewardInfo.sprite);

            artPrefab.Count.text = Utils.GetNumberRepresentation(rewardInfo.count);
            artPrefab.transform.localScale = Vector3.one;
            // Disposing the entry's connections kills any tween still running on this reward view.
            entry.connections.add = Disposable.Create(delegate
            {
                artPrefab.DOKill();
            });
        }

        resourcesParent.SetActiveSafe(resourcesRewardInfos.Any()); 
        // Up to six resource entries are drawn at 1.2 scale; more drop to 1 to fit.
        resourcesParent.localScale = Vector3.one * (resourcesRewardInfos.Count > 6 ? 1f : 1.2f);

        yield return new WaitForStreamEvent(darken.ClickStream("TapButton"));
        Hide();
        // The tutorial chest sends the open-chest tutorial stream only while its flag is unset.
        if (!primalBody.tutorialCustomTrigger.openChestTutorial && chest.id == ChestController.BronzeChestTutorial)
        {
            primalBody.tutorialCustomTrigger.openChestTutorialStream.Send();
        }

        if (!primalBody.tutorialCustomTrigger.tutorialHave3FriendsOr9Abilities)
        {
            var abilitiesLevel = primalBody.availableAbilities.Count();
            var petsCount = primalBody.availablePassives.Count();

            // Reaching 9 abilities or 3 passives sends the tutorial stream, but only while the
            // game controller has nothing else executing.
            if (abilitiesLevel >= 9 || petsCount >= 3)
            {
                if (!gameController.currentlyExecuting.Any())
                    primalBody.tutorialCustomTrigger.tutorialHave3FriendsOr9AbilitiesStream.Send();
            }
        }
    }

    PoolEntry GetCard(ICardImplementation cardInfo, bool simple)
    {
        // Only the simple path is used in this class; otherwise ability and passive types get
        // their own pools and any other type returns null.
        if (simple)
            return chestCardPool.Create();

        switch (cardInfo.type)
        {
            case CardType.Ability:
                return abilityPool.Create();

            case CardType.Passives:
                return passivePool.Create();
        }

        return null;
    }
}
