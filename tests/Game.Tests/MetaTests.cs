using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The meta game's rules on the booted body: a chest's status through its timer and what skipping
/// it costs, and a shop offer's price rising with each purchase.
/// </summary>
public class MetaTests : IClassFixture<MetaTests.Booted>
{
	public class Booted
	{
		public Booted()
		{
			MainScene.Prepare(Path.Combine(Path.GetTempPath(), "meta-" + Guid.NewGuid().ToString("N")));
			MainScene.Build();
			Program.Run(5f);
		}
	}

	[Fact]
	public void ChestStatusFollowsItsTimerAndSkipCost()
	{
		var body = GameController.instance.primalBody;
		var proto = GameData.instance.chests.First(c => body.chestController.GetSkipCost(c) > 1);
		var fullCost = body.chestController.GetSkipCost(proto);
		var openMinutes = body.chestController.GetOpenTimeMinutes(proto);

		// A chest put into a slot waits locked; skipping it then costs the full price.
		var chest = proto.Materialize();
		chest.activateDate.value = DateTime.MaxValue;
		Assert.Equal(ChestStatus.Lock, chest.Status(body).value);
		Assert.Equal(fullCost, chest.GetSkipCost(body));

		// Activated, it runs for its opening time, and the cost falls with the time left.
		chest.Activate(body);
		Assert.Equal(ChestStatus.InProgress, chest.Status(body).value);
		Assert.InRange((chest.activateDate.value - body.GetNow()).TotalMinutes, openMinutes - 1, openMinutes);
		chest.activateDate.value = body.GetNow().AddMinutes(openMinutes / 2);
		Assert.InRange(chest.GetSkipCost(body), Math.Max(1, fullCost / 2 - 1), Math.Max(1, (fullCost + 1) / 2));

		// Skipping pays the cost in acorns and makes the chest ready; a ready chest costs nothing.
		body.acorn.value = fullCost + 10;
		var cost = chest.GetSkipCost(body);
		Assert.True(chest.TrySkip(body, cost));
		Assert.Equal(fullCost + 10 - cost, body.acorn.value);
		Assert.Equal(ChestStatus.Ready, chest.Status(body).value);
		Assert.Equal(0, chest.GetSkipCost(body));

		// Without the acorns the skip fails and the chest stays locked.
		var other = proto.Materialize();
		other.activateDate.value = DateTime.MaxValue;
		body.acorn.value = 0;
		Assert.False(other.TrySkip(body, other.GetSkipCost(body)));
		Assert.Equal(ChestStatus.Lock, other.Status(body).value);

		// Once the timer has passed, an activated chest is ready.
		other.Activate(body);
		other.activateDate.value = body.GetNow().AddSeconds(-1);
		Assert.Equal(ChestStatus.Ready, other.Status(body).value);
	}

	[Fact]
	public void ShopOfferPriceRisesWithEachPurchase()
	{
		var body = GameController.instance.primalBody;
		var trader = body.traderController;
		var rate = GameData.instance.shopGameData.ResourceRate;

		// Base price, plus one rate step for each earlier purchase under the key.
		Assert.Equal(10, trader.GetPrice("test", 10, 5));
		trader.purchaiseCoeff["test"] = 3;
		Assert.Equal(25, trader.GetPrice("test", 10, 5));

		var offer = (ResourceOffer) trader.resources.First();
		var res = (UpgradeResource) offer.target;
		var key = res.type + res.color.ToString();
		var bought = trader.purchaiseCoeff.ContainsKey(key) ? trader.purchaiseCoeff[key] : 0;
		body.acorn.value = 1000;
		var before = body.acorn.value;
		var price = offer.priceAcorn.count;

		trader.Accept(offer);

		Assert.Equal(before - price, body.acorn.value);
		Assert.Equal(bought + 1, trader.purchaiseCoeff[key]);
		Assert.Equal(rate.Item2 + rate.Item3 * (bought + 1), offer.priceAcorn.count);
	}

	/// <summary>
	/// The quest popup's paid skip of a quest's wait, without the crystals for it: the crystal offer
	/// opens (NotEnoughCrystals, a window of Acorn) and the game goes on.
	/// </summary>
	[Fact]
	public void QuestWaitSkipWithTooFewCrystalsOpensTheCrystalOffer()
	{
		var body = GameController.instance.primalBody;
		var quests = body.questController;
		var acorns = body.acorn.value;
		PopupController.CloseAll();
		// A quest's wait, as QuestController.FreeSkipQuest starts it (its own id, so the shared game's quests stay as they are).
		var timer = new QuestTimer("skipTest", QuestType.Simple, GameData.bd.questCancelTimeSimple, true);
		timer.skipStartTime = Utils.TotalSecondsSince1970(body.GetNow());
		quests.pendingQuests.Add(timer);
		try
		{
			Assert.True(timer.GetSkipCostByTime() > 0);
			body.acorn.value = 0;
			PopupController.Show(PopupType.Quests, "quests");
			Program.Run(0.5f);
			var menu = PopupController.inst.windows.OfType<QuestMenu>().First();
			menu.pendingGrid.elements.Select(e => e.GetComponent<SkipQuestUI>()).Single().skipWaitButton.onClick.Invoke();
			Program.Run(0.5f);

			Assert.Equal(PopupType.NotEnoughCrystals, PopupController.inst.current.value);
			Assert.Contains(timer, quests.pendingQuests);
		}
		finally
		{
			PopupController.CloseAll();
			quests.pendingQuests.Remove(timer);
			body.acorn.value = acorns;
		}
	}
}
