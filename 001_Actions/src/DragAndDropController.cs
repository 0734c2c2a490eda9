/*
 * Declares an empty MonoBehaviour that adds no behavior when attached.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class DragAndDropController : MonoBehaviour
{
}
