/*
 * Runs the deck-building screen: the player picks a deck, browses owned and locked cards of one
 * category and colour in a horizontal table, and drags cards into ability, passive and consumable
 * slot views. Show(true) wires every listener. Show(false) clears the colour choice and drops card
 * and slot subscriptions. Three cells drive it: selectedDeck rebinds the slots through BindSlots,
 * cardCategory rebuilds the table through UpdateTable, and cardColor swaps the shared filter
 * delegate that UpdateTable reads. Slot edits and swaps update the deck's cells and are also sent
 * as BuildSetCardMessage and BuildSwapCards messages.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class BuildView : MenuScreen
{

    #pragma warning disable

    /// <summary>
    /// Assigned in Awake, so it points at the most recently awakened BuildView.
    /// </summary>
    public static BuildView instance;

    #pragma warning restore

    public TableViewHorizontal tableView;
    public CardView[] AbilityCardsView = new CardView[8];
    public CardView[] PassivAbilityCardViews = new CardView[2];
    public CardView[] ConsumableCardViews = new CardView[2];
    public CardView cardSelected;
    public GameObject abilityViewPrefab;
    public GameObject petViewPrefab;
    public GameObject boosterViewPrefab;

    public AnimatedToggleButton[] buildButtons;
    public ToggleButton[] filterButtons;
    public ToggleButton[] colorButtons;
    public GameObject[] glows;
    public Image boosterSoon;

    public AbstractGrid resources;

    public Text commingSoon;

    public Text abilityText;
    public Text buddyText;
    public Text boosterText;
    public Text artefactsText;

    public Text colorFilterText;
    public Text setFilterText;
    public Text[] setText;

    /// <summary>
    /// Current tab. Its integer value is compared with filterButtons indices, so the buttons must
    /// be ordered like the CardType values.
    /// </summary>
    public Cell<CardType> cardCategory = new Cell<CardType>(CardType.Ability);
    /// <summary>
    /// Current colour. Its integer value is compared with colorButtons indices in the same way.
    /// </summary>
    public Cell<CollorType> cardColor = new Cell<CollorType>(CollorType.Any);

    /// <summary>
    /// Cleared to null whenever a bound slot becomes empty.
    /// </summary>
    public Cell<ICardInfo> selectedSlot = new Cell<ICardInfo>();

    /// <summary>
    /// Subscriptions for table cells and for the cards' equipped flags. UpdateTable clears them on
    /// every rebuild, and hiding the screen clears them too.
    /// </summary>
    private ConnectionCollector cardsConnections = new ConnectionCollector();

	/// <summary>
	/// Predicate that UpdateTable applies to ability and passive lists. Consumables ignore it. It
	/// is reset to accept-all on each show and when a selected colour is toggled off.
	/// </summary>
	private Func<CardContainerBase, bool> filter = (def => true);

	public BuildView()
	{

	}

    public override void Awake()
    {
        base.Awake();
        instance = this;
        Localization.Localize(commingSoon, "commingSoon", LocalizationDataType.ui);

        Localization.Localize(colorFilterText, "inventory.card_filter", LocalizationDataType.ui);
        Localization.Localize(setFilterText, "inventory.set.header", LocalizationDataType.ui);

        Localization.Localize(abilityText, "inventory.abilities", LocalizationDataType.ui);
        Localization.Localize(buddyText, "inventory.buddies", LocalizationDataType.ui);
        Localization.Localize(boosterText, "inventory.boosters", LocalizationDataType.ui);

        foreach (var text in setText)
            Localization.Localize(text, "inventory.set", LocalizationDataType.ui);

        Localization.Localize(artefactsText, "inventory.artefacts", LocalizationDataType.ui);
    }

    /// <summary>
    /// Slot subscriptions for the deck currently shown. They are dropped when the deck changes,
    /// when the screen hides and on destroy.
    /// </summary>
    private ConnectionCollector buildsConnection = new ConnectionCollector();

    public override void Show(bool state, string id = "")
    {
        // Hiding clears the colour buttons and resets cardColor to Any before base.Show runs.
        if (!state)
        {
            foreach (var val in colorButtons.Where(val => val.isSelected.value))
                val.isSelected.value = false;
            cardColor.value = CollorType.Any;
            cardsConnections.DisconnectAll();
            buildsConnection.DisconnectAll();
        }

        base.Show(state, id);
        tableView.isBent = false;

        if (!state)
            return;
        
        var tutorialCustomTrigger = primalBody.tutorialCustomTrigger;

        for (var i = 0; i < buildButtons.Length; i++)
        {
            // The index is copied so that each closure keeps its own button index instead of the
            // shared loop variable.
            var index = i;
            collector.add = buildButtons[index].button.ClickStream().Listen(() =>
            {
                // Setting selectedDeck triggers the deck binding below, which rebinds the slots.
                // The table is then refreshed for the current tab.
                primalBody.selectedDeck.value = primalBody.build[index];
                UpdateTable(cardCategory.value);
            });
            collector.add = primalBody.selectedDeck.Bind(val =>
            {
                // Only the button of the selected deck is highlighted and squashed to 0.96 of its
                // height.
                var b = val == primalBody.build[index];
                buildButtons[index].isSelected.value = b;
                (buildButtons[index].GetComponent<RectTransform>()).localScale = new Vector3(1, b?0.96f:1, 1);
            });
            // The first deck is always usable. The others follow the tutorial flag, which is read
            // once per show rather than bound.
            if (i > 0)
            {
                buildButtons[i].button.interactable = tutorialCustomTrigger.buildButtonsEnabled.value;
                ReactiveUI.SetActiveSafe(buildButtons[i].lockImage, !tutorialCustomTrigger.buildButtonsEnabled.value);
                ReactiveUI.SetActiveSafe(setText[i], tutorialCustomTrigger.buildButtonsEnabled.value);
            }        
        }

        for (var i = 0; i < filterButtons.Length; i++)
        {
            var index = i;
            collector.add = filterButtons[index].button.ClickStream().Listen(() =>
            {
                // The button index is cast straight to CardType. The glows array assumes that
                // slots 0, 1 and 2 belong to Ability, Passives and Consumable.
                cardCategory.value = (CardType)index;
            });
            collector.add = cardCategory.Bind(val =>
            {
                var a = (int) val == index;
                filterButtons[index].isSelected.value = a;
                glows[0].SetActive(cardCategory.value == CardType.Ability);
                glows[1].SetActive(cardCategory.value == CardType.Passives);
                glows[2].SetActive(cardCategory.value == CardType.Consumable);
            });
        }

        for (var i = 0; i < colorButtons.Length; i++)
        {
            var index = i;
            collector.add = colorButtons[index].button.ClickStream().Listen(() =>
            {
                // Clicking the colour that is already selected toggles it off. The filter goes
                // back to accept-all and the table is rebuilt. cardColor keeps its value, so the
                // next click on this button takes the branch below.
                if ((int) cardColor.value == index && colorButtons[index].isSelected.value)
                {
                    filter = (def => true);
                    colorButtons[index].isSelected.value = false;
                    UpdateTable(cardCategory.value);
                    return;
                }
                // The same colour is selected again after being toggled off. It is reapplied
                // directly, because cardColor is only assigned the value it already holds.
                if ((int)cardColor.value == index)
                    OnOffFilter(cardColor.value, index);
                cardColor.value = (CollorType)index;
            });
            // Every colour button binds to cardColor, so a single change runs OnOffFilter once per
            // button, and each run rebuilds the table.
            collector.add = cardColor.Bind(val => { OnOffFilter(val, index); });
        }

        filter = (cardBase => true);

        // On a deck change, the previous deck's slot subscriptions are dropped before each slot
        // group is bound to its view array.
        collector.add = primalBody.selectedDeck.Bind(build =>
        {
            buildsConnection.DisconnectAll();
            BindSlots(build.currBuild(CardType.Ability), AbilityCardsView, CardType.Ability);
            BindSlots(build.currBuild(CardType.Passives), PassivAbilityCardViews, CardType.Passives);
            BindSlots(build.currBuild(CardType.Consumable), ConsumableCardViews, CardType.Consumable);
        });

        collector.add = cardCategory.Bind(UpdateTable);
        // Adding cardsConnections to the collector means it is also disconnected whenever the
        // collector is.
        collector.add = cardsConnections;

        if (resources != null)
        {
            // Only upgrade resources whose key contains "Res0" get a view, each built from the
            // BuildResource prefab.
            resources.Link(
                ic.root.upgradeResources.Where(val => val.Key.Contains("Res0")),
                (res =>
            {
                var cell = Instantiate(Resources.Load("Prefabs/UI/Build/BuildResource")) as GameObject;

                var view = cell.GetComponent<ResourceView>();
                view.gameObject.SetActive(true);

                // The sprite name is the key with "Res0" removed plus "_Res0". For example, a key
                // "BlueRes0" gives "Blue_Res0".
                resources.connections.add = view.icon.SetSprite(TagEnum.resource, res.Key.Replace("Res0", string.Empty) + "_Res0");
                view.icon.SetNativeSize();
                resources.connections.add = res.Value.Bind(val => view.count.text = val.ToString());

                view.connections.add = ZergEngineTools.BindClick(view.buy, () =>
                {
                    // Looks up the trader offer whose ware colour matches the key with "Res0"
                    // removed. FirstOrDefault yields null when nothing matches, and that value
                    // still goes to the popup.
                    var offerResource = primalBody.traderController.resources.FirstOrDefault(val =>
                    {
                        return (val.ware as UpgradeResource).color.ToString() == res.Key.Replace("Res0", string.Empty);
                    });

                    PopupController.Show<IOffer>(PopupType.ConfirmBuy, offerResource);
                });

                collector.add = resources.connections;

                return view;
            }));
        }

        // The consumable tab, assumed to be filterButtons[2], opens only after the booster
        // tutorial flag is set. Until then the "soon" image is shown greyed out.
        var isBougth = primalBody.tutorialCustomTrigger.boosterTutorial.value;
        ReactiveUI.SetActiveSafe(boosterSoon, !isBougth);
        filterButtons[2].button.interactable = isBougth;

        if (!isBougth)
            boosterSoon.SetBlackAndWhite(0.75f, 0.25f);
    }

    /// <summary>
    /// Each button marks itself selected only when its index equals val. Every call sets the same
    /// colour filter and rebuilds the table.
    /// </summary>
    private void OnOffFilter(CollorType val, int index)
    {
        var a = (int)val == index;
        colorButtons[index].isSelected.value = a;
        filter = (cardBase => cardBase.color == val);
        UpdateTable(cardCategory.value);
    }

    /// <summary>
    /// Consumables open the booster popup. All other cards open the generic info window as
    /// CardContainerBase.
    /// </summary>
    private void ShowInfo(ICardInfo data)
    {
        if (data is ConsumableContainer)
            PopupController.Show<ConsumableContainer>(PopupType.BoosterInfo, data as ConsumableContainer);
        else
            PopupController.Show<CardContainerBase>(PopupType.InfoWindow, data as CardContainerBase);
    }

    /// <summary>
    /// Builds the table for one category: available cards plus locked cards of that type, then
    /// filtered and sorted. It installs a fresh data source with that category's prefab and hides
    /// any card while it is equipped.
    /// </summary>
    private void UpdateTable(CardType type)
    {
        // Old cell subscriptions are dropped first so that cells from the previous source stop
        // reacting.
        cardsConnections.DisconnectAll();
        System.Collections.Generic.IEnumerable<CardContainerBase> query = null;
        var genericDataSource = new GenericDataSource<CardContainerBase, CardViewCell>();
        switch (type)
        {
            case CardType.Ability:
                query = primalBody.availableAbilities.Concat(primalBody.lockedCards
                    .Where(val => val.type == CardType.Ability));

                query = query.Where(val =>
                {
                    return filter(val);
                })
                .OrderBy(tar => !tar.unlocked)
                .ThenBy(tar => tar.color)
                .ThenBy(tar => tar.baseCost());

                genericDataSource.cellPrefab = abilityViewPrefab;
                break;
            case CardType.Passives:
                query = primalBody.availablePassives.Concat(primalBody.lockedCards.Where(val => val.type == CardType.Passives));

                query = query.Where(val =>
                {
                    return filter(val);
                })
                .OrderBy(tar => !tar.unlocked)
                .ThenBy(tar => tar.color);

                genericDataSource.cellPrefab = petViewPrefab;
                break;
            case CardType.Consumable:
                query = primalBody.availableConsumables.Concat(primalBody.lockedCards.Where(val => val.type == CardType.Consumable));

                // Consumables skip the colour filter. Cards not flagged new come first, then
                // unlocked cards, then by colour.
                query = query.OrderBy(tar => tar.state.isNew.value)
                    .ThenBy(tar => !tar.unlocked)
                    .ThenBy(tar => tar.color);

                genericDataSource.cellPrefab = boosterViewPrefab;
                break;
            // For an unknown type the query stays null, so the source gets no data and no prefab.
            default:
                Debug.Log("Unknown CardType");
                break;
        }

        if (query != null)
        {
            var list = query.ToList();
            genericDataSource.data = list;
            list.ForEach(card =>
            {
                // Equipped cards are unlisted. For example, equipped true gives
                // SetItemListed(card, false).
                cardsConnections.add = card.equipped.Bind(val => { genericDataSource.SetItemListed(card, !val); });
            });
        }
        tableView.dataSource = genericDataSource;
        tableView.debugID = "horizontal01";

        // The fill factory runs per cell. Each cell gets its own copy of the UIGreyable material.
        genericDataSource.fillFactory = (s, cell) =>
        {
            var cardView = cell.view;
            cardView.gameObject.isStatic = true;

            cardView.Fill(s, false, Instantiate(Resources.Load("Images/FX/Materials/UIGreyable")) as Material);
            HideSlot(cardView, false);
            cell.connections.add = ZergEngineTools.BindClick(cardView.click, () =>
            {
                // Locked cards open no info except consumables. Views with blockClick set ignore
                // clicks.
                if ((!s.unlocked && cardView.cadrType != CardType.Consumable) || cardView.blockClick)
                    return;
                ShowInfo(cardView.cardInfo);
            });
            // Locked cards get no drag.
            if (!s.unlocked)
                return;
            // Dropping onto a slot view sends this card through letMeIn, which BindSlots turns
            // into an equip. While dragging, the source view is dimmed.
            cell.connections.add = cardView.SetDrag<CardView, CardView>(card => { card.letMeIn.Send(s); }, new StaticCell<bool>(true),
                true, false, false, false,
                val =>
                {
                    SoundManager.PlaySoundUI("CardDrag");
                    HideSlot(val, true);
                }, val =>
                {
                    SoundManager.PlaySoundUI("CardDrop");
                    HideSlot(val, false);
                });
            cardsConnections.add = cell.connections;
        };

        StaticBatchingUtility.Combine(gameObject);
    }

    /// <summary>
    /// Wires each slot cell of the deck to the view at the same index, so cardsView needs at least
    /// build.Count entries.
    /// </summary>
    private void BindSlots(System.Collections.Generic.IList<Cell<ICardInfo>> build, System.Collections.Generic.IList<CardView> cardsView, CardType cardType)
    {
        for (var i = 0; i < build.Count; i++)
        {
            var i1 = i;
            var cardView = cardsView[i];
            var slotCapture = build[i];

            HideSlot(cardView, false);
            cardView.gameObject.SetActive(true);
            cardView.content.gameObject.SetActive(false);
            if (string.IsNullOrEmpty(cardView.id))
                cardView.emptySlot.gameObject.SetActive(true);

            // Handles a card dropped from the table. Type mismatches are ignored. Otherwise the
            // slot cell is set and the server is told the deck index, card id, type and slot
            // index.
            buildsConnection.add = cardView.letMeIn.Listen(info =>
            {
                if (info.type != cardView.cadrType)
                    return;
                slotCapture.value = info;
                new BuildSetCardMessage()
                {
                    buildId = primalBody.selectedDeckIndex,
                    ability = info.id,
                    cardType = cardType,
                    slotId = i1
                }.Send();
            });

            // Handles another slot dragged onto this one. slot is the dragged slot's cell, and
            // cards of a different type are ignored.
            buildsConnection.add = cardView.swapCards.Listen(slot =>
            {
                if (slot.value.type != cardView.cadrType)
                    return;

                // The two cells exchange values. For example, dragging slot 3 (B) onto slot 0 (A)
                // leaves slot 0 with B and slot 3 with A, and the message says from 0 to 3.
                var temp = slot.value;
                slot.value = slotCapture.value;
                slotCapture.value = temp;
                if (ServerController.instance.useServer)
                {
                    var indexOf = build.IndexOf(slot);
                    var cardsSwapingMessage = new BuildSwapCards()
                    {
                        buildId = primalBody.selectedDeckIndex,
                        cardType = cardType,
                        from = i1,
                        to = indexOf,
                    };
                    cardsSwapingMessage.Send();
                }
            });

            buildsConnection.add = slotCapture.Bind(data =>
            {
                if (data != null)
                {
                    // The previous card's click and drag subscriptions are removed before wiring
                    // the new card.
                    cardView.connections.DisconnectAll();
                    var container = data as CardContainerBase;
                    cardView.Fill(container, true);
                    cardView.connections.add = ZergEngineTools.BindClick(cardView.click, () =>
                    {
                        // Info opens only when the current tab matches this slot group and the
                        // card is unlocked.
                        if (cardCategory.value != cardType || !container.unlocked || cardView.blockClick)
                            return;
                        ShowInfo(cardView.cardInfo);
                    });
                    if (!container.unlocked)
                        return;
                    cardView.connections.add = cardView.SetDrag<CardView, CardView>(view =>
                    {
                        // The drop target receives this slot's cell and performs the swap.
                        view.swapCards.Send(slotCapture);
                    }, new StaticCell<bool>(true), true, true, true, true,
                    val =>
                    {
                        SoundManager.PlaySoundUI("CardDrag");
                        HideSlot(val, true);
                    }, val =>
                    {
                        SoundManager.PlaySoundUI("CardDrop");
                        HideSlot(val, false);
                    });

                    cardView.connections.add = selectedSlot.Bind(val =>
                    {
                        if (val != data)
                            return;
                    });
                    // The view's subscriptions join buildsConnection so that a deck change
                    // disconnects them.
                    buildsConnection.add = cardView.connections;
                }
                else
                {
                    selectedSlot.value = null;
                    cardView.connections.DisconnectAll();
                }
                cardView.content.gameObject.SetActive(data != null);
                cardView.emptySlot.gameObject.SetActive(data == null);
                // Added after any DisconnectAll above, so it is rebound on each change. The slot
                // is interactable only while its own category tab is shown.
                cardView.connections.add = cardCategory.Bind(val => cardView.SetInteractable(val == cardType));
            });
        }
    }

    /// <summary>
    /// Fades the view's CanvasGroup to 0.3 while dragging and back to 1 on drop, over 0.2 seconds.
    /// DOKill stops any fade still running. Views without a CanvasGroup are left alone.
    /// </summary>
    private static void HideSlot(Component slot, bool state)
    {
        var component = slot.GetComponent<CanvasGroup>();
        if (component == null)
            return;
        ReactiveUI.SetActiveSafe(component, true);
        component.DOKill();
        component.DOFade(state ? 0.3f : 1, 0.2f);
    }

    /// <summary>
    /// cardsConnections is part of collector, so this also releases the table cell subscriptions.
    /// </summary>
    private void OnDestroy()
    {
        collector.DisconnectAll();
        buildsConnection.DisconnectAll();
    }
}
