/*
 * Shows either the chest image or the cage image, depending on the flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterRewardView : MonoBehaviour
{
public Image card;
public Image chest;
public Image cage;

public void Fill(bool haveCage)
{
		chest.SetActiveSafe(!haveCage);
		cage.SetActiveSafe(haveCage);
}
}
