/*
 * Presents a choice between two cards, either both ability cards or both pet cards, plus the first
 * effect of a random-deck slot. Fill wires each card view's button to record the clicked card in
 * lastClicked. Fill also hides the window when the start button is tapped. SelectCardView clones a
 * template view for each chosen card into BottomTable, and FinishSelection moves those clones into
 * cardsTable. Clear, also run from OnDisable, drops subscriptions, streams and clones.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CardSelectionWindow : InstanceBehaviour
{
    public AbilityCardView[] abilityCardsView;
    public PetCardView[] petCardsView;
    public Text descLeft;
    public Text descRight;
    public Text titleText;
    public Text headerText;
    public Text orText;
    public Text effectText;
    public Text startButtonText;
    public Image effectIcon;
    public Transform BottomTable;
    public Transform cardsTable;
    public Component chooseCardContent;
    public Component previewCardsContent;
    public Button startButton;
    /// <summary>
    /// Set by the click listeners added in Fill to the card info of the last view tapped.
    /// </summary>
    public ICardInfo lastClicked;
    /// <summary>
    /// One click stream per card view, ability views first and then pet views, in array order.
    /// </summary>
    public List<IEmptyStream> streams = new List<IEmptyStream>();
    private List<GameObject> tableElements = new List<GameObject>();
    private ConnectionCollector connections = new ConnectionCollector();

    public void Awake()
    {
        orText.SetLocale("nodeInfo.or");
        titleText.SetLocale("nodeInfo.RandomDeck.title");
        startButtonText.SetLocale("nodeInfo.fight");
    }

    public void Fill(CardContainerBase first, CardContainerBase second, bool ability, RandomDeckSlot data)
    {
        // Clears earlier subscriptions and streams so repeated Fill calls do not stack listeners.
        connections.DisconnectAll();
        streams.Clear();
        headerText.SetLocale("nodeInfo.chooseCard");
        chooseCardContent.gameObject.SetActiveFast(true);
        previewCardsContent.gameObject.SetActiveFast(false);

        //Кликстрим нажатия
        foreach (var card in abilityCardsView)
        {
            // Copied into a local so each closure records its own view's card.
            var local = card;
            // The stream kept in the list is a separate ClickStream call from the one that updates
            // lastClicked.
            streams.Add(ZergEngineTools.ClickStream(card.button, null));
            connections.Set(ZergEngineTools.ClickStream(card.button, null).Listen(() =>
            {
                lastClicked = local.cardInfo;
            }));

            card.progressFillBg.gameObject.SetActiveFast(false);
            // Only the view set matching the choice type is shown; the other set stays hidden.
            card.gameObject.SetActiveFast(ability);
        }

        foreach (var card in petCardsView)
        {
            var local = card;
            streams.Add(ZergEngineTools.ClickStream(card.button, null));
            connections.Set(ZergEngineTools.ClickStream(card.button, null).Listen(() =>
            {
                lastClicked = local.cardInfo;
            }));
            card.progressFillBg.gameObject.SetActiveFast(false);
            card.gameObject.SetActiveFast(!ability);
        }

        // Only the first two views of the active set are filled, so each array needs at least two
        // entries.
        if (ability)
        {
            abilityCardsView[0].Fill(first, false);
            abilityCardsView[1].Fill(second, false);
        }
        else
        {
            petCardsView[0].Fill(first, false);
            petCardsView[1].Fill(second, false);
        }

        descLeft.text = first.filledDescription;
        descRight.text = second.filledDescription;

        // Only the first effect of the slot is shown. With no effects, the icon is hidden and
        // the text is cleared.
        var modificator = data.effects.FirstOrDefault();
        effectIcon.gameObject.SetActiveFast(modificator != null);
        if (modificator == null)
        {
            effectText.text = string.Empty;
        }
        else
        {
            // The effect id is looked up in the game's effect prototypes for its icon, while its
            // text comes from the instance-effect localisation table.
            var effect = primalBody.gameData.instaceEffectPrototypes.GetElementById(modificator);
            effectIcon.SetSprite(TagEnum.preview_bg, effect.icon);
            effectText.text = Localization.GetLocale("nodeInfo.effects." + modificator, LocalizationDataType.instanceEffects);
        }

        // Hiding the window triggers OnDisable, which clears subscriptions and destroys the
        // selected-card clones.
        connections.Set(startButton.ClickStreamTap().Listen((() =>
        {
            gameObject.SetActive(false);
        })));
    }

    /// <summary>
    /// The first view of the matching array serves as a template. Any info that is not an
    /// AbilityContainer gets a pet card view.
    /// </summary>
    public void SelectCardView(ICardInfo info)
    {
        GameObject go;
        if (info is AbilityContainer)
        {
            go = Instantiate(abilityCardsView[0].gameObject);
        }
        else
        {
            go = Instantiate(petCardsView[0].gameObject);
        }
        go.transform.SetParent(BottomTable);
        go.transform.localScale = Vector3.one;
        go.GetComponent<CardView>().Fill(info as CardContainerBase, false);
        // Tracked so FinishSelection can move the clone and Clear can destroy it.
        tableElements.Add(go);
    }

    /// <summary>
    /// Switches from the choice layout to the preview of chosen cards and reparents every clone
    /// onto the preview table.
    /// </summary>
    public void FinishSelection()
    {
        headerText.SetLocale("nodeInfo.chosenCards");
        chooseCardContent.gameObject.SetActiveFast(false);
        previewCardsContent.gameObject.SetActiveFast(true);
        foreach (var go in tableElements)
        {
            go.transform.SetParent(cardsTable);
        }
    }

    public void OnDisable()
    {
        Clear();
    }

    public void Clear()
    {
        connections.DisconnectAll();
        streams.Clear();
        tableElements.ForEach(Destroy);
        tableElements.Clear();
    }
}
