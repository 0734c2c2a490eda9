/*
 * Holds a pack's list of pre-fight monster views as a serialized field.
 */
using UnityEngine;
using System.Collections.Generic;

public class PackView : MonoBehaviour
{
    public List<PreFightMonsterView> pack;
}
