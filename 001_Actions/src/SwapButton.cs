/*
 * Groups references to a button, its cooldown overlay and mana display elements.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwapButton : MonoBehaviour
{
    public Button button;
    public Image cooldownOverlay;

    public GameObject mana;
    public Text manaValue;
    public Image manaRed;
}
