using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Generic popup filled from CongratulationsInfo; the confirm and close buttons both just close it.
/// </summary>
public class CongratulationsWindow : PopupWindow<CongratulationsInfo>
{
	//header text on window
	public Text header;
	//description
	public Text desc;
	//text on button
	public Text yesText;
	//count of heal or cost of gold
	public Text count;
	
	public Button yes;
	
	public Button close;
	//image
	public Image icon;

	public void Awake()
	{
		// Default button label set once; Show overwrites it with data.buttonText.
		Localization.Localize(yesText, "button_yes", LocalizationDataType.ui);
		yes.ClickStream("TapButton").Listen(AnimationClose);
		close.ClickStream("TapButton").Listen(AnimationClose);
	}

	public override void Show(bool s, CongratulationsInfo data)
	{
		base.Show(s, data);

		// When hiding, the fields are left unchanged and no data is read.
		if (!s)
			return;
		//fill
		Localization.Localize(header, data.header, LocalizationDataType.ui);
		Localization.Localize(desc, data.desc, LocalizationDataType.ui);
		Localization.Localize(yesText, data.buttonText, LocalizationDataType.ui);
		// count is put in as given and is not localized, unlike the other texts.
		count.text = data.count;
		icon.SetSprite(data.tag, data.icon);
	}
}
public class CongratulationsInfo
{
	// Header of window
	public string header;
	//Description
	public string desc;
	//Text in buttons
	public string buttonText;
	//Icon sprite
	public string icon;
	//Tag of sprite
	public TagEnum tag;
	//Count of cost or heal
	public string count;
}
