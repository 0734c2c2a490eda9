/*
 * Extends the card display for pet cards. After the base fill it sets the card sprite, gives
 * several card images the greyable material outside build views, and greys locked cards. Unlocked
 * pets then get bindings for duplicate progress, a level label that pulses while the card is new,
 * upgrade binding when a carrier exists, and a battle or rest timer while the pet is not free.
 * Subscriptions are added to connections.
 */
using DG.Tweening;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class PetCardView : CardView
{
    public GameObject timerContent;
    public Text timerText;
    public Image timerIcon;

    public override void Fill(CardContainerBase data, Boolean inBuild = false, Material material = null)
    {
        base.Fill(data, inBuild, material);

        var pet = data.state as PassiveState;

        connections.add = bg.SetSprite(TagEnum.pet_card, data.iconName);

        if (!inBuild)
        {
            // Only outside build views do these images take the greyable material.
            bg.material = cachedMaterial;
            progressFill.material = cachedMaterial;
            progressFillBg.material = cachedMaterial;
            emptySlot.material = cachedMaterial;
            levelImage.material = cachedMaterial;
            arrowReady.material = cachedMaterial;
        }

        if (cachedMaterial != null)
        {
            cachedMaterial.SetFloat("isGrey", data.unlocked ? 0 : 1);
        }

        // Locked cards stop here with the timer hidden and no progress, level or timer bindings.
        if (!data.unlocked)
        {
            timerContent.SetActive(false);
            return;
        }

        connections.add = pet.level.Bind(val =>
        {
            var duplicates = pet.duplicates.value;
            var needed = pet.duplicatesNeededToUpgrade.value;
            var prev = pet.duplicatesNeededToUpgradePrevious.value;

            // Progress counts within the current level band: duplicates 7, previous threshold 5,
            // needed 10 gives fill 2/5 = 0.4 and the label "2/5"; at PlayerLevelMax the label
            // reads "MAX LEVEL" instead.
            progressFill.fillAmount = (float)(duplicates - prev) / (float)(needed - prev);
            SetProgress(val >= GameData.bd.PlayerLevelMax ? "MAX LEVEL" : string.Format("{0}/{1}", duplicates - prev, needed - prev));
        });

        // Pairs the level with the state's isNew cell so the label reacts to either value.
        var levelTuple = data.level.SelectMany(lvl =>
        {
            return data.state.isNew;
        }, (lvl, isNew) =>
        {
            return new { lvl, isNew };
        });

        connections.add = levelTuple.Bind(obj =>
        {
            if (obj.isNew)
            {
                // The punch tween is created once and loops without end until the card stops being
                // new.
                if (newTween == null)
                {
                    newTween = level.transform.DOPunchScale(Vector3.one * 0.2f, 1f, 2).SetLoops(-1);
                }

                level.SetContent(NewCardString);
            }
            else
            {
                if (newTween != null)
                {
                    // Scale is put back to one before the tween is killed so the label doesn't
                    // stay mid-punch.
                    level.transform.localScale = Vector3.one;
                    newTween.Kill();
                    newTween = null;
                }

                // Shows the level number followed by LevelString in a font 15 smaller than the
                // progress text.
                level.SetContent(obj.lvl + Utils.SetStringFontSize(LevelString, progress.fontSize - 15));
            }
        });

        if (pet.carrier != null)
        {
            this.BindUpgrade(pet);
        }

        var container = data as PassiveContainer;

        connections.add = container.battleState.Bind(val =>
        {
            // Any state other than Free shows the timer and greys the card, replacing the grey
            // level set from unlocked.
            var active = !(val == PetBattleState.Free);
            timerContent.SetActive(active);

            if (cachedMaterial != null)
            {
                cachedMaterial.SetFloat("isGrey", active ? 1 : 0);
            }

            // Battle and Rest pick their icon, and the timer shows time left until restEnd,
            // refreshed whenever the global time changes.
            if (val == PetBattleState.Battle || val == PetBattleState.Rest)
            {
                timerIcon.SetSprite(TagEnum.ability_card, (val == PetBattleState.Battle) ? "Friend_icon_battle" : "Friend_icon_rest");
                connections.add = primalBody.globalTime.Bind(t =>
                {
                    timerText.text = (container.restEnd.value - primalBody.GetNow()).FormatDateTime();
                });
            }
        });
    }
}
