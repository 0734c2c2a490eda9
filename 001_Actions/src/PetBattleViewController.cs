/*
 * Shows pet portraits during battle using a fixed set of FriendPortrait slots marked by isShowing.
 * Activate shows the first slot if none is up; otherwise it slides the shown slot up and a free
 * one down to swap them, and does nothing if every slot is busy. ActivateSpecial plays a
 * color-based special animation on a free slot until sleepStream fires, then plays the end
 * animation and frees the slot a second later. The coroutines run on gameController, and the flags
 * reset whenever this object is enabled or disabled.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class PetBattleViewController : InstanceBehaviour
{
    public FriendPortrait[] pets;

    private Tween tween;
    private Tween tween2;
    
    public void Activate(Passive data)
    {
        var shownFriend = pets.FirstOrDefault(val => val.isShowing);
        if (shownFriend == null)
        {
            pets[0].rect.anchoredPosition = Vector3.zero;
            gameController.StartCoroutine(pets[0].Activate(data,false));
            return;
        }

        var hideFriend = pets.FirstOrDefault(val => !val.isShowing);
        if (hideFriend == null)
        {
            return;
        }
        // Earlier tweens are killed before both slots are reset to the origin, so an unfinished
        // swap can't keep moving them.
        if (tween != null)
        {
            tween.Kill();
        }
        if (tween2 != null)
        {
            tween2.Kill();
        }
        hideFriend.rect.anchoredPosition = Vector3.zero;
        shownFriend.rect.anchoredPosition = Vector3.zero;
        tween = shownFriend.rect.DOAnchorPos(new Vector2(0, 100), 0.5f);
        tween2 = hideFriend.rect.DOAnchorPos(new Vector2(0, -100), 0.5f);
        gameController.StartCoroutine(hideFriend.Activate(data,true));
    }

    public void ActivateSpecial(Passive data, IOnceEmptyStream sleepStream)
    {
        var pet = pets.FirstOrDefault(val => !val.isShowing);
        if (pet != null)
        {
            pet.isShowing = true;
            pet.gameObject.SetActive(true);
            
            pet.icon.SetSprite(TagEnum.pet_card, data.icon);
            // The trigger name comes from the container color's text in lower case: a color whose
            // text is Red plays "red_special" and later "red_end".
            pet.animator.SetTrigger(data.container.color.ToString().ToLower() + "_special");
            sleepStream.Once().Listen(() => gameController.StartCoroutine(EndAnimation(pet, data.container.color.ToString().ToLower() + "_end")));
        }
    }

    IEnumerator EndAnimation(FriendPortrait pet, string trigger)
    {
        pet.animator.SetTrigger(trigger);
        yield return new WaitForSeconds(1);
        pet.isShowing = false;
        pet.gameObject.SetActive(false);
    }

    public void OnEnable()
    {
        pets.ForEach(val => val.isShowing = false);
    }

    public void OnDisable()
    {
        pets.ForEach(val => val.isShowing = false);
    }
}
