/*
 * Confirmation popup for resurrection. It shows the title, the description and the resurrection
 * cost, and sends the yes and no buttons to the data's actionYes or actionNo.
 */
using UnityEngine.UI;

public class ResurrectionView : PopupWindow<ConfirmData>
{
	public Button yesButton;
	public Button noButton;
	public Button addDiamonds;
	public Text titleText;
	public Text descText;
	public Text yesText;
	public Text noText;
	public Text acornText;

	public override void Fill(ConfirmData data)
	{
		titleText.text = data.title;
		descText.text = data.desc;
		yesText.text = battleDesign.resurrectionCost.ToString();
		Localization.Localize(noText, "button_no");
		// The no and add-diamonds buttons can only be used once the wannaRessurrectTutorial flag
		// is set.
		noButton.interactable = primalBody.tutorialCustomTrigger.wannaRessurrectTutorial.value;
		addDiamonds.interactable = primalBody.tutorialCustomTrigger.wannaRessurrectTutorial.value;
		connectionCollector.add = ZergEngineTools.ClickStream(yesButton, "TapButton").Listen(() => Send(true, data));
		connectionCollector.add = ZergEngineTools.ClickStream(noButton, "TapButton").Listen(() => Send(false, data));
		connectionCollector.add = GameController.instance.reactiveBody.Bind(body =>
		{
			// The acorn count follows the current body's acorn value.
			connectionCollector.add = ReactiveUI.SetContent(acornText, body.acorn);
		});
	}

	private void Send(bool result, ConfirmData data)
	{
		if (result)
			data.actionYes();
		else
			data.actionNo();
	}
}
