/*
 * Extends CardView with shop UI references: price text, buy image, and a soldParent object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopCard : CardView {

    public Text priceText;

    public Image buyImage;

    public GameObject soldParent;
}
