/*
 * Weapon card view that adds nothing to CardView's behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponCardView : CardView
{
  
}
