/*
 * Builds a detail window for a single card (ability, passive or consumable). FillBase picks the
 * card's implementation and prefab from its type, and Fill does the rest. Fill instantiates a
 * preview card, gathers the implementation's stats by reflection, and binds reactive streams.
 * Those streams drive the upgrade button, cost label and per-stat lines. Every subscription goes
 * into the shared connectionCollector, which FillBase empties first. OnDisable destroys the
 * instantiated previews.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 649


public class CardInfoWindow : BaseInfoWindow
{
    public Transform smallCard;
    public Transform perkContent;
    public Text upgradeCost;
    public Text nextLevel;
    public Text upgradeText;
    public Button upgradeButton;
    public Button dark;
    public Image upgradeRes;
    public Button closeButton;
    public AbstractGrid unlocks;
    public AbstractGrid stats;
    public Animator animator;
    public UnlockPrice upgradePrice;

    private List<GameObject> trashObject = new List<GameObject>();
    private bool haveResources;
    private string notEnoughReses = "Not enough resources to upgrade";
    private string notEnoughCards = "Not enough cards to upgrade";

    private int[] require = {24, 36, 48};

    public override void FillBase(CardContainerBase info)
    {
        notEnoughReses = Localization.GetLocale("inventory.cardInfo.no_resources");
        notEnoughCards = Localization.GetLocale("inventory.cardInfo.no_cards");

        upgradeText.SetLocale("inventory.cardInfo.upgrade");
        // Drops subscriptions from the previously shown card so its streams stop writing into this
        // window before new bindings are made.
        connectionCollector.DisconnectAll();
        switch (info.type)
        {
            case CardType.Ability:
                Fill(info, (info as AbilityContainer).implementation, "AbilityCardView");
                break;
            case CardType.Passives:
                Fill(info, (info as PassiveContainer).implementation, "PetCardView");
                break;
            case CardType.Consumable:
                Fill(info, (info as ConsumableContainer).implementation, "BoosterView");
                break;
            default:
                // Any card type other than these three makes FillBase throw.
                throw new ArgumentOutOfRangeException();
        }
    }

    void Fill<T>(CardContainerBase info, T impl, string path)
    {
        trashObject.Clear();
        name.SetContent(info.name);

        // The preview prefab is loaded from the Build UI folder by the name passed in from
        // FillBase.
        var card = Instantiate(Resources.Load("Prefabs/UI/Build/" + path) as GameObject);
        card.transform.transform.SetParent(smallCard);
        card.transform.localScale = new Vector3(1, 1, 1);
        card.transform.localPosition = Vector3.zero;
        trashObject.Add(card);
        var cardView = card.GetComponent<CardView>();
        cardView.Fill(info, false);
        // Forces the grey shader flag off so the preview card is shown in full colour.
        if (cardView.cachedMaterial)
            cardView.cachedMaterial.SetFloat("isGrey", 0);
        // Keeps the preview's background from catching raycasts, so taps pass through to the
        // window.
        cardView.bg.raycastTarget = false;
        // Only public fields are reflected, so stats must live in public fields of the
        // implementation.
        var fieldInfos = impl.GetType().GetFields();

        IEnumerable<FormattableItem> attribList;
        if (impl is BaseAbility)
        {
            // For each type name in parameterList, the first public field of that exact type name
            // is used. Failing that, the first field of type AbilityPower is used, and if neither
            // exists the name is skipped. Example: parameterList {"Damage","Cooldown"} with only a
            // Damage field and an AbilityPower field yields Damage's value, then the AbilityPower
            // value.
            attribList = from p in (impl as BaseAbility).parameterList
                let f = fieldInfos.FirstOrDefault(x => x.FieldType.Name == p) == null ? fieldInfos.FirstOrDefault(x => x.FieldType.Name == "AbilityPower") : fieldInfos.FirstOrDefault(x => x.FieldType.Name == p)
                where f != null
                select f.GetValue(impl) as FormattableItem;
        }
        else if (impl is Passive)
        {
            // Same lookup as for abilities, driven by the passive's own parameterList.
            attribList = from g in (impl as Passive).parameterList
                let f = fieldInfos.FirstOrDefault(x => x.FieldType.Name == g) == null ? fieldInfos.FirstOrDefault(x => x.FieldType.Name == "AbilityPower") : fieldInfos.FirstOrDefault(x => x.FieldType.Name == g)
                where f != null
                select f.GetValue(impl) as FormattableItem;
        }
        else
        {
            // Other implementations show only fields marked with ViewAbilityAttrib, sorted by that
            // attribute's index.
            attribList = (from field in fieldInfos select new {field, attrib = (ViewAbilityAttrib) field.GetCustomAttributes(typeof(ViewAbilityAttrib), true).FirstOrDefault()}
                into a where a.attrib != null orderby a.attrib.index select a.field.GetValue(impl) as FormattableItem).ToList();
        }

        // Lore is appended in italics at size 30 after a blank line.
        description.SetContent($"{info.filledDescription}<i><size=30>\n\n{info.lore}</size></i>");
        // Materialised once so the lazy queries above are not re-run on every level change and the
        // count used for grid sizing stays fixed.
        var attribView = attribList.ToList();

        // Either the close button or the dark backdrop closes the window.
        connectionCollector.Set(closeButton.ClickStreamTap().MergeWith(dark.ClickStreamTap()).Listen(AnimationClose));
        // Chains five cells into one stream that re-emits when any of them changes. These are the
        // resource amount keyed by resType plus color, duplicates, duplicates needed, resource
        // needed, and level. Each SelectMany wraps the previous pair, so a.have.have.have is the
        // resource amount and a.have.have.dup the duplicate count. Example: have 30, need 50, dup
        // 5, dupNeed 4 gives haveRes false, haveDub true, can false.
        var upgrade = GameController.instance.primalBody.upgradeResources[info.resType.ToString() + info.color].ToICell()
            .SelectMany(have => info.state.duplicates, (have, dup) => new {have = have, dup = dup})
            .SelectMany(a => info.state.duplicatesNeededToUpgrade, (a,  dupNeed) => new {have=a,dupNeed=dupNeed})
            .SelectMany(a => info.state.resourceNeededToUpgrade, (a, need) => new {have=a,need=need})
            .SelectMany(a => info.state.level, (a, lvl) => new
            {
                can = a.have.have.have >= a.need.count && a.have.have.dup >= a.have.dupNeed,
                need = a.need,
                available = a.have.have.have,
                haveRes = a.have.have.have >= a.need.count,
                haveDub = a.have.have.dup >= a.have.dupNeed,
                maxLvl = lvl >= GameData.instance.battleDesign.PlayerLevelMax
            });

        /*связка компенента отображающего полоску карты с состоянием левелом карты*/
        connectionCollector.Set(upgrade.Bind(val =>
        {
            // Whether the button is active depends only on duplicates and level cap, not on
            // resources, so a short-on-resources tap reaches the popup branch.
            cardView.arrowReady.SetActiveSafe(val.haveDub && !val.maxLvl);
            upgradeText.SetActiveSafe(val.can);
            // Cached for the click handler, which reads the latest emitted value.
            haveResources = val.haveRes;
            upgradeButton.enabled = val.haveDub && !val.maxLvl;
            if (val.haveDub && !val.maxLvl)
            {
                upgradeButton.image.material = null;
                upgradeCost.color = haveResources ? Color.white : Color.red;
            }
            else
            {
                // A disabled button is drawn greyscale and its cost is not tinted red.
                upgradeButton.image.SetBlackAndWhite(1, 0);
                upgradeCost.color = Color.white;
            }
            upgradePrice.transform.localScale = Vector3.one*1.1f;
            nextLevel.gameObject.SetActiveSafe(!val.can);

            if (!val.can)
            {
                // When resources are present but upgrading is impossible, cards are what's
                // missing; in every other failing case the resources message is shown.
                nextLevel.text = val.haveRes ? notEnoughCards : notEnoughReses;
            }

            connectionCollector.Set(upgradeRes.SetSprite(TagEnum.resource, val.need.iconName()));
            if (!val.maxLvl)
            {
                // Shows "available/required", e.g. "30/50".
                upgradeCost.text = val.available + "/" + val.need.count;
            }
            else
            {
                upgradeCost.text = "MAX";
            }
        }));

        connectionCollector.Set(upgradeButton.ClickStreamTap().Listen(() => 
        {
            // Only reached while the button is enabled. Resources then decide between levelling up
            // and showing the shortage popup.
            if (haveResources)
            {
                // Raising the level fires the level binding below, which rebuilds the stat grid
                // with new values.
                info.state.LevelUp();
                animator.SetTrigger("upgrade");
                SoundManager.PlaySoundUI("CardUpgrade");
            }
            else
            {
                PopupController.Show(PopupType.NotEnoughRes, info);
            }
        }));

        // The stat grid is relinked on every level change so current and next values stay in step
        // with the card.
        connectionCollector.Set(info.state.level.Bind(lvl =>
        {
            
            // Only ability cards with more than four stats use two columns, with a smaller offset
            // of 70 instead of 130.
            var isBigGrid = info.type == CardType.Ability && attribView.Count > 4;
            stats.itemsPerRow = isBigGrid ? 2 : 1;
            stats.Link(attribView, "Prefabs/UI/Build/StatView", (val, go) =>
            {
                var actualView = go.GetComponent<StatView>();
                actualView.name.text = val.name;
                actualView.SetOffset(isBigGrid ? 70 : 130);

                // Each stat line shows its next-level preview only while an upgrade is possible.
                connectionCollector.Set(upgrade.Bind(upgr =>
                {
                    actualView.addStat.SetActiveSafe(upgr.can);
                }));

                // Plain AbilityStat values get current and next-level text. DynamicPassiveStat and
                // any other item fall back to ToString with no preview.
                if (val is AbilityStat && !(val is Stats.DynamicPassiveStat))
                {
                    var valStat = val as AbilityStat;
                    actualView.stat.text = valStat.ComposeValue(info, impl);
                    actualView.addStat.text = valStat.ComposeNextValue(info, impl);
                }
                else
                {
                    actualView.addStat.text = string.Empty;
                    actualView.stat.text = val.ToString();
                }
            });
        }));
    }

    private void FillUnlock(CardContainerBase info, ICardImplementation impl)
    {
        bool isAbility = impl is BaseAbility;
        int i = 0;

        unlocks.Link(isAbility ? (impl as BaseAbility).allUnlocks : (impl as Passive).allUnlocks, (val) =>
        {
            var gameObj = Instantiate(Resources.Load("Prefabs/UI/Build/UnlockView")) as GameObject;
            var view = gameObj.GetComponent<UnlockView>();
            view.name.text = val.id;
            connectionCollector.Set(view.resource.SetSprite(TagEnum.resource, val.upPrice.value.color + "_" + val.upPrice.value.type));
            view.price.text = val.upPrice.value.count.ToString();
            view.require.text = require[i] + " <size=30>Lvl</size>";
            i++;
            return view;
        });
    }

    /// <summary>
    /// Destroys the instantiated preview cards and all perkContent children, then empties the
    /// unlocks grid, so the next FillBase starts from an empty layout.
    /// </summary>
    public void OnDisable()
    {
        trashObject.ForEach(Destroy);
        trashObject.Clear();
        for (int i = 0; i < perkContent.childCount; i++)
        {
            Destroy(perkContent.GetChild(i).gameObject);
        }

        unlocks.Clear();
    }
}
