/*
 * Holds one language row's caption, icon, button and language key.
 */
using UnityEngine;
using UnityEngine.UI;
using Tacticsoft;

public class LanguageView : TableViewCell
{
	public Text caption;
	public Image icon;
	public Button button;
	public string language = string.Empty;
}
