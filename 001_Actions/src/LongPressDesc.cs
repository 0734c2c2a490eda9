/*
 * Fills the text with the localized tap prompt whenever enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class LongPressDesc : MonoBehaviour
{

	public Text text;
	public Image circleFill;

	void OnEnable ()
	{
		Localization.Localize(text, "battle.tap", LocalizationDataType.misc);
	}
	
}
