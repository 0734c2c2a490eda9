/*
 * Abstract marker base for battle actions that add no behaviour.
 */
using UnityEngine;

public abstract class SingletonAction : BattleAction
{
    protected SingletonAction() { }
}
