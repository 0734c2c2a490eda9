/*
 * Popup for one consumable. It fills a preview card, a title and a description, plus the first
 * stat found by reflection. When the trader has a matching booster offer, it shows the price and
 * wires a buy button. Buying spends one offer if affordable, or else shows a not-enough-crystals
 * popup; the window hides in both cases.
 */
using System.Linq;
using UnityEngine;

  public class BoosterInfoWindow : PopupWindow<ConsumableContainer>
  {
    public BoosterCardView boosterView;

    public UnityEngine.UI.Text header;

    public UnityEngine.UI.Text desc;

    public UnityEngine.UI.Text statText;

    public UnityEngine.UI.Text costText;

    public UnityEngine.UI.Button closeButton;

    public UnityEngine.UI.Button buyButton;

    public UnityEngine.UI.Image statImage;

    override public void Fill(ConsumableContainer data)
    {
      boosterView.Fill(data, true, null);

      header.text = data.name;
      desc.text = data.filledDescription;

      // Collects public fields of the implementation that carry ViewAbilityAttrib, sorted by the
      // attribute's index.
      var fieldInfos = data.implementation.GetType().GetFields();

      var stats = fieldInfos
        .Select(field => new { field, attrib = field.GetCustomAttributes(typeof(ViewAbilityAttrib), true).FirstOrDefault() as ViewAbilityAttrib })
        .Where(a => a.attrib != null)
        .OrderBy(a => a.attrib.index)
        .Select(a => a.field.GetValue(data.implementation) as FormattableItem);

      // The first stat, or null when no field is marked. A null or non-AbilityStat first entry
      // leaves statText unchanged.
      var stat = stats.ToList().FirstOrDefault();
      if (stat is AbilityStat) {
        AbilityStat abilityStat = stat as AbilityStat;
        string statValue = abilityStat.ComposeValue(data, data.implementation);
        statText.text = string.Format("{0} <color=#FFE672FF>{1}</color>", abilityStat.name, statValue);
      }

      // An offer matches when its target id equals this consumable's id. With no match, the price
      // is not set and the buy button is not wired.
      var offer = primalBody.traderController.boosters.OfType<BoosterOffer>().FirstOrDefault(val => val.target.id == data.id);

      if(offer != null) {
        costText.text = (offer.priceAcorn.count).ToString();
        connectionCollector.add = buyButton.ClickStream().Listen(() => {
          if(offer.priceAcorn.Available(primalBody, 1)) {
            GameController.instance.primalBody.traderController.Accept(offer, 1);

            // Refreshes the card build view only while the main menu is on the Cards category.
            if(MainMenu.currentScreen.category == MenuCategory.Cards) {
              BuildView.instance.Show(true);
            }
          } else {
            PopupController.Show<Acorn>(PopupType.NotEnoughCrystals, new Acorn(0));
          }

          Hide();
        });
      }

      connectionCollector.add = closeButton.ClickStream().Listen(() => {
        AnimationClose();
      });
    }
  }
