/*
 * Arrow beside the chapter list that points at the next chapter, shows its localized name and,
 * while the player's level is too low, the required unlock level. Init creates the greyed material
 * once and binds to whichever PrimalBody GameController holds. Each new body clears the old arrow
 * bindings before BindArrow reattaches. BindArrow merges the player level, every chapter's
 * completed flag and isActive, so any of them re-evaluates visibility.
 */
using System. Collections;

using System.Collections. Generic;

using UnityEngine;

using UnityEngine.UI;

using Random = System.Random;



public class ArrowGreyView : MonoBehaviour  

{

	public Text textLvl;

	public Text nameChapter;

	public Material cachedMaterial;

	public ConnectionCollector collector = new ConnectionCollector ();

	public ConnectionCollector bodyCollector = new ConnectionCollector ();

	public Cell<bool> isActive = new Cell<bool>(false);

	public void Init()

	{

		if (cachedMaterial == null)

		{

			cachedMaterial = Instantiate (Resources.Load ("Images/FX/Materials/UIGreyable")) as Material;

		}

		cachedMaterial.SetFloat ("isGrey", 1f);

		bodyCollector.DisconnectAll ();

        // Activating and then deactivating leaves the arrow hidden until the binding below decides
        // its visibility.
        gameObject.SetActive(true);

        gameObject.SetActive(false);

        bodyCollector += GameController.instance.reactiveBody.Bind(body => {

			collector.DisconnectAll ();

			BindArrow (body);

		});

	}



	public void BindArrow(PrimalBody body)

	{



		collector += body.level.Merge(body.chapters.ToCellOfCollection(val => val.completed)	, (lvl, comp) => {return new {lvl,comp};}).Merge(isActive, (tuple, active) => {return new{tuple, active};}).Bind (upd => {

			if (upd.active)

			{

				// The arrow concerns the chapter right after the current one.
				var index = body.currentChapter.value + 1;

				// Hidden when the next chapter is already unlocked or when the main menu's
				// selected chapter is not the current one.
				if (body.chapters.Count > index && (body.IsChapterUnlocked (index)|| MainMenu.inst.lastSelectedChapter.value != body.chapters [body.currentChapter.value].id))

				{

					gameObject.SetActiveSafe (false);

					return;

				}

                // When no next chapter exists, nothing is changed, so the arrow keeps its previous
                // visibility.
                if (body.chapters.Count > index)

                {

                    var unlockLevel = GameData.instance.chaptersLevelUnlock[index];

                    // The unlock level is indexed by chapter position. For example, an unlock
                    // level of 5 at player level 5 shows only the name, while player level 3 also
                    // shows the unlock text with 5.
                    if (unlockLevel <= upd.tuple.lvl)

                    {
                        textLvl.SetActiveSafe(false);

                        var nameLocalKey = body.chapters[index].id;

                        Localization.Localize(nameChapter, "campaign_name." + nameLocalKey, LocalizationDataType.nodes);

                        gameObject.SetActiveSafe(true);
                    }
                    else if (unlockLevel > upd.tuple.lvl)
                    {
                        
                        textLvl.text = string.Format(Localization.GetLocale("chapters.unlockUnderArrow", LocalizationDataType.ui), unlockLevel);

                        var nameLocalKey = body.chapters[index].id;

                        Localization.Localize(nameChapter, "campaign_name." + nameLocalKey, LocalizationDataType.nodes);

                        textLvl.SetActiveSafe(true);

                        gameObject.SetActiveSafe(true);

                    }

                }
			}

			else

			{

				gameObject.SetActiveSafe (false);

			}



		});

	}

	/// <summary>
	/// Releases both the body binding and the arrow bindings so no callbacks reach a destroyed
	/// object.
	/// </summary>
	void OnDestroy()

	{

		collector.DisconnectAll ();

		bodyCollector.DisconnectAll ();

	}

}
