/*
 * Popup shown when chest slots are busy, offering to start the level anyway. Ok starts the marker
 * or random-map slot on its map view and then hides. Cancel and close only hide. The base Show
 * handles visibility and binding cleanup.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class LevelWithoutChest : PopupWindow<ILevelState>
{
	public Button okButton;
	public Button cancelButton;
	public Button closeButton;
	public Text okText;
	public Text cancelText;
	public Text headerText;
	public Text descText;
	public Image chestImage;

	public void Awake()
	{
		Localization.Localize(okText, "button_ok");
		Localization.Localize(cancelText, "button_cancel");
		Localization.Localize(headerText, "slotsBusy.header");
	}

	public override void Show(bool s, ILevelState data)
	{
		base.Show(s, data);
		if (!s) {
			return;
		}
		Localization.Localize(descText, data is EventSlot ? "no_slots_randommap" : "slotsBusy.desc");
		// Uses the level's chest icon, or the wooden one when there is none, tinted red and
		// translucent.
		connectionCollector.add = chestImage.SetSprite(TagEnum.chest_ui, (data.GetChest() != null ? data.GetChest().icon : "wooden") + "_big");
		chestImage.color = new Color(1, 0, 0, 0.6f);
		connectionCollector.add = okButton.BindClick(() => {
			if (data is MarkerState) {
				LocalMapView.Instance.StartMarker(data as MarkerState);
			} else if (data is LevelSlot) {
				RandomMapView.Instance.StartMarker(data as LevelSlot);
			}
			Hide();
		});
		connectionCollector.add = cancelButton.BindClick(Hide);
		connectionCollector.add = closeButton.BindClick(Hide);
	}
}
