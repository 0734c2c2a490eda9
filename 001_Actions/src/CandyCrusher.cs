/*
 * Weapon ability that adds no behaviour beyond what WeaponAbility provides.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;

[Serializable]
public class CandyCrusher:WeaponAbility
{
}
