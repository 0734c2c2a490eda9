/*
 * Shows a star's locked or upgraded image according to StarState; any other state hides both.
 */
using UnityEngine;
using UnityEngine.UI;

public class AbilityStar : AbstractGameObject
{
    public Image locked;
    public Image ugraded;

    public void SetState(StarState state)
    {
        this.locked.gameObject.SetActive(state == StarState.locked);
        ugraded.gameObject.SetActive(state == StarState.upgraded);
    }
}
