/*
 * Keeps header texts in step with whichever body GameController currently exposes. Each new body
 * drops the previous subscriptions and rebinds level and experience, max hp, acorns and the
 * diamond button.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class PlayerLevel : InstanceBehaviour
{
	public Text levelText;
	public Text expText;
	public Text hpText;
    public Text acornText;
    public Button addDiamonds;

	ConnectionCollector collector = new ConnectionCollector();

	public void Awake()
	{
		GameController.instance.reactiveBody.Bind(body =>
		{
			collector.DisconnectAll();
			collector.add = body.level.Merge(body.experience, (lvl, exp) => new
			{
				lvl, exp
			}).Bind(obj =>
			{
				levelText.text = obj.lvl.ToString();
				// The text reads experience over the amount needed for this level: 120 experience
				// with 300 needed shows "120/300".
				var nextLvl = body.gameData.NeedExpForLevel(obj.lvl);
				expText.text = Utils.GetNumberRepresentation(obj.exp) + "/" + Utils.GetNumberRepresentation(nextLvl);
			});
			// Shown hp is max hp times the player's multiplier, so 100 with a multiplier of 2
			// shows 200.
			var cell = body.maxHp.SelectMany(b =>
			{
				return body.instanceController.player.maxHpMultiplier;
			}, (b, m) => b * m);

            collector.add = addDiamonds.BindClick(() =>
            {
                // After the shop screen loads, the callback switches the shop to toggle 2.
                MainMenu.LoadScreen(MenuCategory.Shop, false, string.Empty, new System.Action(() =>
                {
                    (MainMenu.currentScreen as ShopController).SwtichToggle(2, true);
                }));
            });
			var c = cell.Bind(val =>
			{
				hpText.text = val.ToString();
			});
			collector.add = body.collect = c;

            collector.add = acornText.SetContent(body.acorn);
        });
	}
}
