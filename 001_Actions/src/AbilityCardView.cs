/*
 * Fills an ability card from a card container: it sets the background sprite, greys locked cards
 * through the shared material, and binds level, duplicate progress, mana cost and a pulsing "new"
 * marker to reactive cells. Every subscription is added to connections. A locked card stops after
 * its mana text is cleared, so it gets no progress, level or upgrade bindings.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AbilityCardView : CardView
{
    public Text manaCost;
    public Image manaImage;
    public override void Fill(CardContainerBase data, bool inBuild = false, Material material = null)
    {
        base.Fill(data, inBuild, material);
        var ability = data.state as AbilityState;
        
        connections += bg.SetSprite(TagEnum.ability_card, data.iconName) ;
        // Outside build mode all these images share cachedMaterial, so the single "isGrey" value
        // set below greys or ungreys them together.
        if (!inBuild)
        {
            bg.material = cachedMaterial;
            progressFill.material = cachedMaterial;
            progressFillBg.material = cachedMaterial;
            emptySlot.material = cachedMaterial;
            levelImage.material = cachedMaterial;
            manaImage.material = cachedMaterial;
            arrowReady.material = cachedMaterial;
        }
        if (cachedMaterial != null)
        {
           cachedMaterial.SetFloat("isGrey", data.unlocked ? 0 : 1);
               
        }
        if (!data.unlocked)
        {

            manaCost.text = string.Empty;
            return;
        }

        connections += CellReactiveApi.Merge(ability.level, ability.duplicates, (l, d) => { return new {l,d}; }).Bind(val =>
        {

            levelImage.SetActiveSafe(val.l > 0);
            int duplicatesCounerUI = ability.duplicates.value;
            int duplicatesNeedUI = ability.duplicatesNeededToUpgrade.value;
            int duplicatesPastUI = ability.duplicatesNeededToUpgradePrevious.value;
            // Progress counts only duplicates gained since the previous threshold. For example, 7
            // duplicates, previous 5 and needed 10 give a fill of 2/5 = 0.4 and the label "2/5".
            progressFill.fillAmount = (float)(duplicatesCounerUI - duplicatesPastUI) / (float)(duplicatesNeedUI - duplicatesPastUI);
            SetProgress(val.l >= GameData.bd.PlayerLevelMax ? "MAX LEVEL" : 
                string.Format("{0}/{1}", duplicatesCounerUI - duplicatesPastUI, duplicatesNeedUI - duplicatesPastUI));
        });
        // With the custom "####" format a cost of 0 prints as an empty string.
        manaCost.text = ability.impl.baseCost.ToString("####");
        // SelectMany joins the level and isNew cells so the binding below runs when either one
        // changes.
        var levelAndNew = data.level.SelectMany(lvl => data.state.isNew, (lvl, isNew) => new { lvl, isNew });
        connections += levelAndNew.Bind(obj =>
            {
                if (obj.isNew)
                {

                    // The looping punch tween (-1 loops) is created only once, so repeated isNew
                    // updates do not stack tweens.
                    if (newTween == null)
                    {
						newTween = level.transform.DOPunchScale(Vector3.one * 0.2f, 1, 2).SetLoops(-1);
                    }
                    level.SetContent(NewCardString);
                }
                else
                {
                    if (newTween != null)
                    {
						// The scale is reset before the kill because the punch can stop partway
						// through, leaving the label scaled.
						level.transform.localScale = Vector3.one;
	                    newTween.Kill();
                        newTween = null;
                    }
                    
                    // The level number is followed by LevelString, drawn 15 points smaller than
                    // the progress text.
                    level.SetContent(obj.lvl + Utils.SetStringFontSize(LevelString, progress.fontSize - 15));
                }
            });
        if (ability.carrier != null)
        {
            BindUpgrade(ability);
        }
    }


}
