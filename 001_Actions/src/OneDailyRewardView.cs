/*
 * Holds references for one day tile; DailyRewardView toggles transf to show or hide the tile and
 * drives animator through default, get, idle and end.
 */
using UnityEngine;
using UnityEngine.UI;

public class OneDailyRewardView : MonoBehaviour
{
	public         Image          image;
	public         Image          imageKnot;
	public         Image          darkenImage;
	public         Image          darkenKnot;
	public         Text           text;
	public         Animator       animator;
	public         Button         reward;
	public         GiftElementView rewardView;
	public         GameObject     diamondWrap;
	public 		   GameObject 	  transf;
}
