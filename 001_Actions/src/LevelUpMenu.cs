/*
 * Fades a level-up panel in and out as a coroutine. Showing waits, activates and fades the panel,
 * pauses once per perk-list element, then fades in the bottom text. Hiding fades both out before
 * deactivating the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class LevelUpMenu : LivingBehavior
{
    public AbstractGrid perkList;
    public Text barValue;
    public Animator anim;
    public CanvasGroup bottomTextCanvas;

    /// <summary>
    /// Being an iterator, Show runs only when started as a coroutine. With three perk elements, the
    /// waits before the bottom text fades sum to 0.5+0.5+3×0.2+0.2 = 1.8.
    /// </summary>
    public IEnumerator Show(bool state)
    {
        if (state)
        {
            yield return view.GetWait(0.5f);
            // The object is activated before its fade starts, so the tween runs on a visible
            // panel.
            gameObject.SetActive(true);
            gameObject.GetComponent<CanvasGroup>().DOFade(1, 0.5f);
            yield return view.GetWait(0.5f);
            foreach (AbstractGameObject card in perkList.elements)
            {
                AbilityCardView abilityCard = card as AbilityCardView;
                yield return view.GetWait(0.2f);
            }
            yield return view.GetWait(0.2f);
            bottomTextCanvas.DOFade(1, 0.5f);
            yield break;
        }
        else
        {
            gameObject.GetComponent<CanvasGroup>().DOFade(0, 0.2f);
            bottomTextCanvas.DOFade(0, 0.2f);
            // This wait matches the 0.2 fade duration, so Hide does not cut the fade-out short.
            yield return view.GetWait(0.2f);
            Hide();
        }
    }
	
	public void DiscardOtherThan(AbilityCardView selectedCard)
	{
		foreach(AbstractGameObject perkListElement in perkList.elements)
		{
			AbilityCardView abilityCard = perkListElement as AbilityCardView;
			if(abilityCard != selectedCard)
			{
			}
		}
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
	
	void Update()
	{
		
	}
}
