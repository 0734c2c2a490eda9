/*
 * Visual effect view that adds a mana cost text and an art image.
 */
using System;
using DG.Tweening;
using MsgPack.Serialization;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class CardEffectView : VisualEffectView
{
	public Text manaCost;
	public Image art;
}
