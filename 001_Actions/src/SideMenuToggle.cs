/*
 * Menu toggle that fires an Activate or Diactivate animator trigger when its selection changes and
 * locks the toggle while selected. When re-enabled, it restores the animator state saved on
 * disable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SideMenuToggle : MonoBehaviour
{
    public MenuCategory category;
    public bool Interactible;

    private Toggle _toggle;
    public Animator anim;
    private bool cashed;
    public Toggle toggle
    {
        get { return _toggle ?? (_toggle = GetComponent<Toggle>()); }
    }

	private AnimatorStateInfo animState;

    public void SetPressed(bool selected)
    {
		// Repeat calls with the same value are skipped, so a trigger fires only on a real change.
		if (!Interactible || !isActiveAndEnabled || cashed == selected)
			return;

		StartCoroutine(SwitchAnim(selected ? "Activate" : "Diactivate"));
        toggle.interactable = !selected;
        toggle.isOn = selected;

		cashed = selected;
    }

    IEnumerator SwitchAnim(string trigger)
    {
        yield return new WaitForEndOfFrame();
        if (anim != null)
        {
            anim.SetTrigger(trigger);
        }
    }

    public void OnEnable()
    {
        anim.Play(animState.shortNameHash);
    }

    public void OnDisable()
    {
		animState = anim.GetCurrentAnimatorStateInfo(0);
    }
}
