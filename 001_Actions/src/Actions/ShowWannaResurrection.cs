/*
 * Shows the resurrection popup with the battle paused and loops on its yes, no and add-diamonds
 * buttons until a choice closes it, then calls Resurect with whether yes was accepted and
 * unpauses. Yes either resurrects free while the wannaRessurrectTutorial flag is off, or charges
 * the acorn cost, first opening a crystal purchase offer when the player cannot pay.
 * forceBattleReconnect stays set while the popup is open.
 */
using System.Collections;
using System.Linq;

namespace Actions
{
	public class ShowWannaResurrection : SingletonAction
	{
		public override bool tickBlocking { get { return true; } }
		public override bool timeBlocking { get { return true; } }
		public override bool sequential { get { return true; } }
		
		public override IEnumerator ApplyCoro(InstanceController ic)
        {
            var yesClick = false;
            // Holds the index of the clicked stream: 0 is yes, 1 is no, 2 is add diamonds.
            var buttonNumber = -1;
            var wait = true;
            var process = ic.paused.AffectUnsafe(true);
            var header = Localization.GetLocale("resurrectionHead", LocalizationDataType.ui);
            var desc = string.Format(Localization.GetLocale("resurrectionBody", LocalizationDataType.ui));
            PopupController.Show(PopupType.Resurrection, new ConfirmData(header, desc, () => { }, () => { }), true);
            var resurrectionView = PopupController.GetWindow<ResurrectionView>();
            // Set back to false after the loop, so it covers only the time the popup is open.
            ServerController.forceBattleReconnect = true;
            while (wait)
            {
                yield return new WaitForFirst(new IEmptyStream[]
                    {
                        resurrectionView.yesButton.ClickStream("TapButton"),
                        resurrectionView.noButton.ClickStream("TapButton"),
                        resurrectionView.addDiamonds.ClickStream("TapButton")
                    },
                    i => buttonNumber = i);

                if (buttonNumber == 0)
                {
                    var cost = new Acorn(ic.root.gameData.battleDesign.resurrectionCost);
                    // The player is sent to the purchase offer only when the cost is unaffordable
                    // and the tutorial flag is on; with the flag off, the else branch resurrects
                    // free whatever the balance.
                    if (!cost.CheckPay(ic.root, 1) && ic.root.tutorialCustomTrigger.wannaRessurrectTutorial.value)
                    {
                        var offer =
                            ic.root.traderController.acorns.FirstOrDefault(
                                off => (off as AcornOffer).id == "com.minevex.bear.fisful_of_crystals_2");
                        if (offer != null)
                        {
                            var confirmBuy = PopupController.Show(PopupType.ConfirmBuy, offer, false) as BuyConfirm;
                            var selected = 0;
                            // Index 0 is the confirm popup closing and 1 is the buy button; only a
                            // buy waits for the purchase to finish processing.
                            yield return new WaitForFirst(new IEmptyStream[] { confirmBuy.closed, confirmBuy.buyButton.ClickStream("TapButton") }, i => selected = i);
                            if (selected == 1)
                            {
                                yield return new WaitWhile(() => PurchaseAPI.processingPurchase.value);
                            }
                            // The balance is checked again after the offer; if it is still short,
                            // the loop goes back to waiting on the three buttons.
                            if (cost.CheckPay(ic.root, 1))
                            {
                                yesClick = true;
                                resurrectionView.Hide();
                                cost.Pay(ic.root, 1);
                                resurrectionView.closed.Send();
                                var locationType = ic.level.GetDesc().locationType;
                                // Analytics receives the level's localitic name only for campaign
                                // levels, and an empty string otherwise.
                                AnalyticsUtils.Crystals(locationType==LocationType.Campaign? ic.level.GetDesc().localiticName:string.Empty,CrystalActionType.ressurrection, cost.count,locationType.ToString(), string.Empty, string.Empty, ComeType.decome);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // With the flag off, resurrection is free: the view closes and yes is
                        // recorded without paying.
                        if (!ic.root.tutorialCustomTrigger.wannaRessurrectTutorial.value)
                        {
                            yesClick = true;
                            resurrectionView.Hide();
                            resurrectionView.closed.Send();
                            break;
                        }
                        yesClick = true;
                        resurrectionView.Hide();
                        cost.Pay(ic.root, 1);
                        resurrectionView.closed.Send();
                        var locationType = ic.level.GetDesc().locationType;
                        AnalyticsUtils.Crystals(locationType==LocationType.Campaign? ic.level.GetDesc().localiticName:string.Empty,CrystalActionType.ressurrection, cost.count,locationType.ToString(), string.Empty, string.Empty, ComeType.decome);
                        break;
                    }
                }

                // No closes the view and leaves yesClick false, so Resurect receives false.
                if (buttonNumber == 1)
                {
                    resurrectionView.Hide();
                    resurrectionView.closed.Send();
                    break;
                }

                // Add diamonds opens the same purchase offer but never resurrects; the loop
                // returns to the buttons afterwards.
                if (buttonNumber == 2)
                {
                    var offer =
                        ic.root.traderController.acorns.FirstOrDefault(
                            off => (off as AcornOffer).id == "com.minevex.bear.fisful_of_crystals_2");
                    if (offer != null)
                    {
                        var confirmBuy = PopupController.Show(PopupType.ConfirmBuy, offer, false) as BuyConfirm;
                        var selected = 0;
                        yield return new WaitForFirst(new IEmptyStream[] { confirmBuy.closed, confirmBuy.buyButton.ClickStream("TapButton") },
                            i => selected = i);
                        if (selected == 1)
                        {
                            yield return new WaitWhile(() => PurchaseAPI.processingPurchase.value);
                        }
                    }
                }
            }

            // Every exit from the loop is a break, so this cleanup runs once for every outcome.
            ServerController.forceBattleReconnect = false;
            ic.Resurect(yesClick);
            process.Dispose();
        }
    }
}
