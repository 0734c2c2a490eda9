/*
 * Reacts only to actual changes of isSelected, tracked in last. With an animator it fires the
 * Active or Diactive trigger at the end of the frame; without one it swaps the Image sprite.
 * OnEnable replays Active or Idle so the animator matches the stored state.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AnimatedToggleButton : ToggleButton {

    public Animator anim;
    public Image lockImage;
    bool last = false;
	bool inProcess = false;

    public override void Awake()
    {
        base.collector += isSelected.Bind(val => 
		{
			if (last == val)
			{
				return;
			}
			if (anim != null)
			{
				StartCoroutine(SwitchAnim(val ? "Active" : "Diactive"));
			}
			else
			{
				gameObject.GetComponent<Image>().sprite = !val ? normalSprite : pressedSprite;
			}
			last = val;
		});
    }
	IEnumerator SwitchAnim(string trigger)
	{
		inProcess = true;
		yield return new WaitForEndOfFrame ();
		// All three triggers are cleared first, so only the new trigger stays pending.
		anim.ResetTrigger ("Active");
		anim.ResetTrigger ("Diactive");
		anim.ResetTrigger ("Idle");
		anim.SetTrigger(trigger);
		inProcess = false;
	}
	public void OnEnable()
	{
		// Skipped while a switch is already waiting for the end of the frame.
		if (!inProcess&&anim != null)
		{
			StartCoroutine(last? SwitchAnim("Active") : SwitchAnim("Idle"));	
		}
	}
}
