/*
 * Declares two visual states: Idle as the default 0 and Busy as 1.
 */
using UnityEngine;

public enum VisualState
{
    Idle,
    Busy
}
