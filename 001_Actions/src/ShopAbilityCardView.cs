/*
 * Extends the card view for ability cards in the shop. It sets the card background and keeps the
 * upgrade progress bar and text in step with level and duplicates. It also prints the mana cost
 * and switches the level label between a pulsing new marker and the level number.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ShopAbilityCardView : CardView
{
    public Text manaCost; 
    
    public override void Fill(CardContainerBase data, bool inBuild = false, Material material = null)
    {
        base.Fill(data, inBuild, material);

        var ability = data.state as AbilityState;

        connections.Add(bg.SetSprite(TagEnum.ability_card, data.iconName));

        connections.Add(CellReactiveApi.Merge(ability.level, ability.duplicates, (l, d) => new {l, d}).Bind(val =>
        {        
            levelImage.SetActiveSafe(val.l > 0);
            var duplicates = ability.duplicates.value;
            var needed = ability.duplicatesNeededToUpgrade.value;
            var neededPrevious = ability.duplicatesNeededToUpgradePrevious.value;
            // Progress counts from the previous upgrade threshold: 7 duplicates with thresholds 5
            // and 10 give (7-5)/(10-5) = 0.4 and the text 2/5.
            progressFill.fillAmount = (float) (duplicates - neededPrevious) / (needed - neededPrevious);
            SetProgress($"{duplicates-neededPrevious}/{needed-neededPrevious}");
        }));
        // The #### format prints nothing for a zero cost.
        manaCost.text = $"{ability.impl.baseCost:####}";

        var cell = data.level.SelectMany(lvl => data.state.isNew, (lvl, isNew) => new {lvl, isNew});
        connections.Add(cell.Bind(obj =>
        {
            // The tween is created only once. It loops without end until the card stops being new
            // or appears among the available cards.
            if (obj.isNew && primalBody.availableCards.FirstOrDefault(val => val.id == ability.id) == null)
            {
                if (newTween == null)
                    newTween =
                        level.transform.DOPunchScale(Vector3.one*0.2f, 1, 2).SetLoops(-1);
                level.SetContent(NewCardString);
            }
            else
            {
                if (newTween != null)
                {
                    level.transform.localScale = Vector3.one;
                    newTween.Kill();
                    newTween = null;
                }

                level.SetContent(obj.lvl + Utils.SetStringFontSize(LevelString, progress.fontSize - 15));
            }
        }));

        if(ability.carrier != null) 
            BindUpgrade(ability);
    }
}
