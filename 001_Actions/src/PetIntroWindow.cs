/*
 * Plays a timed intro for one or two pets as a coroutine. Each Show waits, activates the window,
 * looks up passive prototypes by id to set icons and effect node scale, then fires appear, apply
 * and hide triggers with sounds and optional effects at fixed delays. It ends by resetting
 * triggers and deactivating the window, and OnDisable hides both pet views so each Show starts
 * from hidden views.
 */
using System.Collections;
using UnityEngine;

public class PetIntroWindow : InstanceBehaviour
{
    public PetIntroView firstPetView;
    public PetIntroView secondPetView;

    public Transform effectNode1;
    public Transform effectNode2;

    public IEnumerator Show(string petId)
    {
        yield return new BattleWait(1.0);
        gameObject.SetActive(true);
        firstPetView.SetActiveSafe(true);
        secondPetView.SetActiveSafe(false);

        var prot = primalBody.passivePrototypes.GetElementById(petId);
        firstPetView.icon.SetSprite(TagEnum.pet_card, prot.icon);
        firstPetView.transform.localPosition = new Vector3(0, 0, 0);
        // Scale is 1 when the prototype has an effect and 100 when it has none, with Z always 0.
        effectNode1.localScale = new Vector3(prot.isHaveEffect ? 1 : 100, prot.isHaveEffect ? 1 : 100, 0);

        firstPetView.animator.SetTrigger("appear");
        SoundManager.PlaySoundUI("FriendIntro_single");
        // The waits place apply at 2.05 after start, the effect at 2.30, hide at 2.75 and closing
        // at 3.05.
        yield return new BattleWait(1.05f);
        SoundManager.PlaySoundUI(prot.usedSound);
        firstPetView.animator.SetTrigger("apply");
        yield return new BattleWait(0.250f);
        if (!string.IsNullOrEmpty(prot.effectView))
        {
            // Effects are only applied when the prototype names one; index 0 targets the first
            // card.
            visuals.ApplyEffectToPetCardIntro(prot.effectView, 0);
        }
        yield return new BattleWait(0.450f);
        firstPetView.animator.SetTrigger("hide");
        yield return new BattleWait(0.3f);
        // Triggers are cleared so the next intro doesn't start with stale ones.
        firstPetView.ResetTriggers();
        
        gameObject.SetActive(false);
    }

    public IEnumerator Show(string firstPetId, string secondPetId)
    {
        yield return new BattleWait(1.0);
        gameObject.SetActive(true);
        firstPetView.SetActiveSafe(true);

        var firstProt = primalBody.passivePrototypes.GetElementById(firstPetId);
        var secondProt = primalBody.passivePrototypes.GetElementById(secondPetId);
        firstPetView.icon.SetSprite(TagEnum.pet_card, firstProt.icon);
        secondPetView.icon.SetSprite(TagEnum.pet_card, secondProt.icon);
        // The two cards sit 300 to either side of centre; the single intro places its card at 0.
        firstPetView.transform.localPosition = new Vector3(-300, 0, 0);
        secondPetView.transform.localPosition = new Vector3(300, 0, 0);
        effectNode1.localScale = new Vector3(firstProt.isHaveEffect ? 1 : 100, firstProt.isHaveEffect ? 1 : 100, 0);
        effectNode2.localScale = new Vector3(secondProt.isHaveEffect ? 1 : 100, secondProt.isHaveEffect ? 1 : 100, 0);

        firstPetView.animator.SetTrigger("appear");
        SoundManager.PlaySoundUI("FriendIntro");
        yield return new BattleWait(0.150f);
        // The second card appears 0.15 after the first, and later its apply and hide follow the
        // first card's by 0.7 and 0.05; the window closes 3.95 after start.
        secondPetView.SetActiveSafe(true);
        secondPetView.animator.SetTrigger("appear");
        yield return new BattleWait(1.05f);
        SoundManager.PlaySoundUI(firstProt.usedSound);
        firstPetView.animator.SetTrigger("apply");
        yield return new BattleWait(0.25f);
        if (!string.IsNullOrEmpty(firstProt.effectView))
        {
            visuals.ApplyEffectToPetCardIntro(firstProt.effectView, 0);
        }
        yield return new BattleWait(0.450f);
        SoundManager.PlaySoundUI(secondProt.usedSound);
        secondPetView.animator.SetTrigger("apply");
        yield return new BattleWait(0.25f);
        if (!string.IsNullOrEmpty(secondProt.effectView))
        {
            // Index 1 aims the second pet's effect at the second card.
            visuals.ApplyEffectToPetCardIntro(secondProt.effectView, 1);
        }
        yield return new BattleWait(0.450f);
        firstPetView.animator.SetTrigger("hide");
        yield return new BattleWait(0.05f);
        secondPetView.animator.SetTrigger("hide");
        yield return new BattleWait(0.3f);
        firstPetView.ResetTriggers();
        secondPetView.ResetTriggers();

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Hiding both views here lets each Show turn on only the views it needs.
    /// </summary>
    private void OnDisable()
    {
        firstPetView.SetActiveSafe(false);
        secondPetView.SetActiveSafe(false);
    }
}
