/*
 * Declares the states Playing, Paused and Stopped, with Playing as the default 0.
 */
using UnityEngine;


public enum PlayerState
{
    Playing,
    Paused,
    Stopped
}
