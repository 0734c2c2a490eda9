/*
 * Tab entry with paired active and inactive images and texts; SetState shows one of each pair and
 * hides its counterpart.
 */
using UnityEngine;
using UnityEngine.UI;

public class SideMenuTab : AbstractGameObject
{
    public Text activeText;
    public Text diactiveText;
    public Button button;
    public Image activate;
    public Image diactivate;

    public Cell<bool> interactable = new BoolCell(false);

    public void SetState(bool state)
    {
        diactivate.gameObject.SetActive(!state);
        activate.gameObject.SetActive(state);
        
        activeText.gameObject.SetActive(state);
        diactiveText.gameObject.SetActive(!state);
    }

    /// <summary>
    /// Start and Update have empty bodies.
    /// </summary>
    void Start()
    {
    }

    void Update()
    {
    }
}
