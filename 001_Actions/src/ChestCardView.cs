/*
 * Fills a card view from a card container. It sets colour sprites, mana cost, level text, a
 * duplicate-progress bar and the duplicate count. Reactive bindings are kept in connections and
 * dropped in OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;


public class ChestCardView : AbstractGameObject
{
public Text progress;
public Text level;
public Text duplicatesCount;
public Text manaCost;
public Image bg;
public Image progressFill;
public Image progressFillBg;
public GameObject content;
public ICardInfo cardInfo;
private string LevelString = "Level";

private string progressString = string.Empty;

/// <summary>
/// Stores the text so that a later isNew change can redraw it. While the card is new, the localized
/// "new" label is shown in its place.
/// </summary>
public void SetProgress(string value)
{
		progressString = value;
		var data = (CardContainerBase)cardInfo;
		if (data != null)
		{
				progress.text = data.state.isNew.value ? Localization.GetLocale("inventory.card_new", LocalizationDataType.ui) : progressString;
		}
}

public virtual void Fill(CardContainerBase data, int duplicates)
{
		LevelString = Localization.GetLocale("inventory.card_level", LocalizationDataType.ui);
		cardInfo = data;
		connections.Add(progressFill.SetSprite(TagEnum.ability_card, "card_bar_" + data.color.ToString().ToLower()));
		connections.Add(progressFillBg.SetSprite(TagEnum.ability_card, data.color.ToString().ToLower() + "_line"));

		if (data.type == CardType.Ability)
		{
				var info = (AbilityContainer)data;

				// With the "####" format a cost of 0 renders as an empty string.
				manaCost.text = info.implementation.baseCost.ToString("####");
				connections.Add(bg.SetSprite(TagEnum.ability_card, data.iconName));
		}
		else
		{
				manaCost.text = string.Empty;
				connections.Add(bg.SetSprite(TagEnum.pet_card, data.iconName));
		}

		connections.Add(data.level.Bind(val =>
		{
				level.SetContent(val + Utils.SetStringFontSize(LevelString, progress.fontSize - 15));
		}));

		// Progress is measured from the previous level's threshold. For example, with 7
		// duplicates, a previous threshold of 5 and a next threshold of 10, the fill is 2/5 = 0.4
		// and the text reads "2/5". This binding fires on level changes, not on duplicate changes.
		connections.Add(data.level.Bind(val =>
		{
				int d = data.state.duplicates.value;

				int dupNeed = data.state.duplicatesNeededToUpgrade.value;
				int dupNeedPrevious = data.state.duplicatesNeededToUpgradePrevious.value;

				progressFill.fillAmount = (float)(d - dupNeedPrevious) / (float)(dupNeed - dupNeedPrevious);

				SetProgress(string.Format("{0}/{1}", d - dupNeedPrevious, dupNeed - dupNeedPrevious));


		}));

		duplicatesCount.text = "X " + duplicates;


		// Redraws the stored progress text whenever the new flag flips.
		connections.Add(data.state.isNew.Bind(val =>
		{
				SetProgress(progressString);
		}));
}

private void OnDisable()
{
		connections.DisconnectAll();
}
}
