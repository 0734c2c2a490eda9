/*
 * Shows a confirmation popup for buying one offer, filling the same icons, texts and buy button in
 * one of three layouts chosen by the offer's runtime type. Show first clears the buy-button
 * listeners and icon scale left by the previous offer, then a Fill method sets the layout and adds
 * a fresh buy listener to connectionCollector. Crystal offers go to the purchase controller by
 * product id. Resource and booster offers check the acorn price when tapped, then accept the offer
 * or open the not-enough-crystals popup.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BuyConfirm : PopupWindow<IOffer>
{
    public Image mainIcon;
    public Image costIcon;
    public Image countIcon;

    public Text header;
    public Text costText;
    public Text desc;
    public Text countText;

    public Button buyButton;
    public Button closeButton;

    public void Awake()
    {
        desc.text = string.Format("{0} ?", Localization.GetLocale("buy", LocalizationDataType.ui));
        // The close listener is set up once here and kept out of connectionCollector, so Clean
        // never removes it and it survives every Show.
        closeButton.ClickStream("TapButton").Listen(Hide);
    }

    public override void Show(bool state, IOffer data)
    {
        // Clean must come before the Fill methods, or the buy listener from an earlier offer would
        // still fire along with the new one.
        Clean();

        base.Show(state, data);

        // Sets the default cost text position; FillGemOffer moves it to x 0 because the cost icon
        // is hidden there.
        costText.GetComponent<RectTransform>().anchoredPosition = new Vector2(-27f, 6.6f);

        // The type checks are separate ifs, so an offer of none of these types leaves the popup
        // with only the reset state.
        if (data is ResourceOffer)
            FillResourceOffer(data as ResourceOffer);
        
        if (data is AcornOffer)
            FillGemOffer(data as AcornOffer);

        if (data is BoosterOffer)
            FullBoosterOffer(data as BoosterOffer);

    }

    void FillGemOffer(AcornOffer acornOffer)
    {
        var controller = TraderController.purchaseController;

        header.text = Localization.GetLocale(acornOffer.id, LocalizationDataType.crystals);
        desc.text = Localization.GetLocale("shop.purchase.resourceSingle", LocalizationDataType.ui) +" ?";
        // The price is a localized store string for the product id rather than an acorn count,
        // which is why the cost icon is hidden.
        costText.text = controller.GetLocalizePriceString(acornOffer.id);
        costIcon.gameObject.SetActive(false);
        costText.color = Color.white;
        SetCount(true, acornOffer.target.count.ToString(), "gem", TagEnum.resource);
        mainIcon.SetSprite(TagEnum.shop, acornOffer.icon);
        mainIcon.transform.localScale = new Vector3(1.45f, 1.45f, 1f);
        costText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 6.6f);

        // The popup is hidden before the store purchase starts, so the purchase flow runs with the
        // popup already closed.
        connectionCollector.add = buyButton.ClickStream("TapButton")
        .Listen(() =>
        {
            Hide();
            controller.BuyProductID(acornOffer.id);
        });
    }

    void FillResourceOffer(ResourceOffer resOffer)
    {
        var resource = resOffer.target as UpgradeResource;

        // The title key comes from the resource color in lower case, so a color named Red would
        // give "redResource.title".
        header.text = string.Format("{0}", Localization.GetLocale(resource.color.ToString().ToLower() + "Resource.title", LocalizationDataType.ui));
        desc.text = Localization.GetLocale("shop.purchase.resourceSingle", LocalizationDataType.ui) + " ?";
        costText.text = resOffer.priceAcorn.count.ToString();
        costIcon.gameObject.SetActive(true);
        SetCount(true, resource.count.ToString(), resource.iconName(), TagEnum.resource);
        mainIcon.SetSprite(TagEnum.resource, resource.color + "_pack");
        mainIcon.transform.localScale = new Vector3(1.3f, 1.3f, 1f);

        // Availability only tints the cost red and greys its icon; the buy button stays clickable
        // either way.
        var available = resOffer.price.Available(primalBody);

        costText.color = available ? Color.white : Color.red;
        costIcon.SetBlackAndWhite(available ? 0 : 1);

        connectionCollector.add = buyButton.ClickStream("TapButton")
         .Listen(() =>
         {
             // The acorn price is checked again at tap time, so the outcome depends on the balance
             // when tapped, not when shown.
             if (resOffer.priceAcorn.Available(primalBody))
             {
                 GameController.instance.primalBody.traderController.Accept(resOffer);
             }
             else
             {
                 PopupController.Show<Acorn>(PopupType.NotEnoughCrystals, new Acorn(), true);
             }
             // Hide runs on both branches, so the popup closes whether the purchase goes ahead or
             // the crystal popup opens.
             Hide();
         });
    }

    void FullBoosterOffer(BoosterOffer boosterOffer)
    {
        header.text = boosterOffer.target.name;
        desc.text = Localization.GetLocale("shop.purchase.resourceSingle", LocalizationDataType.ui) + " ?";
        costText.text = boosterOffer.priceAcorn.count.ToString();
        costIcon.gameObject.SetActive(true);
        // Boosters show no count, so the description moves down to its lower position and the
        // count widgets are hidden.
        SetCount(false);
        mainIcon.SetSprite(TagEnum.consumable, boosterOffer.target.iconName);
        mainIcon.transform.localScale = new Vector3(1.45f, 1.45f, 1f);

        var available = boosterOffer.price.Available(primalBody);

        costText.color = available ? Color.white : Color.red;
        costIcon.SetBlackAndWhite(available ? 0 : 1);

        connectionCollector.add = buyButton.ClickStream("TapButton")
            .Listen(() =>
            {
                if (boosterOffer.priceAcorn.Available(primalBody))
                {
                    GameController.instance.primalBody.traderController.Accept(boosterOffer);
                }
                else
                {
                    PopupController.Show<Acorn>(PopupType.NotEnoughCrystals, new Acorn(), true);
                }
                Hide();
            });

        // This binding also goes into connectionCollector, so Clean removes it along with the buy
        // listener on the next Show.
        connectionCollector.add = mainIcon.BindClick(delegate
        {
            // Shows the player's own booster with the same numericId when there is one, so the
            // info popup shows owned data; otherwise it falls back to the offer's target.
            var myBooster = GameController.instance.primalBody.availableConsumables.FirstOrDefault(val => val.numericId == boosterOffer.target.numericId) ?? boosterOffer.target;

            PopupController.Show<ConsumableContainer>(PopupType.BoosterInfo,
                                                      myBooster as ConsumableContainer,
                                                      false);
        });
    }

    public void SetCount(bool hasCount, string count = "", string icon = "", TagEnum tag = TagEnum.resource)
    {
        // The description sits at y 180 when a count row is shown and y 100 without one, leaving
        // room for the count icon and text.
        desc.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, hasCount ? 180 : 100f);
        countIcon.SetActiveSafe(hasCount);
        countText.SetActiveSafe(hasCount);

        // Icon and text are only set when shown; when hidden their old values stay but are not
        // visible.
        if (hasCount)
        {
            countIcon.SetSprite(tag, icon);
            countText.text = count;
        }
    }

    public void Clean()
    {
        connectionCollector.DisconnectAll();
        // Each Fill method sets its own icon scale (1.3 or 1.45), so it is reset to one first.
        mainIcon.transform.localScale = Vector3.one;
    }

    public void OnDisable()
    {
        // Resets the icon scale as Clean does, so a popup that is disabled without another Show
        // does not keep an enlarged icon.
        mainIcon.transform.localScale = Vector3.one;
    }
}
