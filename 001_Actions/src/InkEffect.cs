using System;

/// <summary>
/// Ink on a monster: while it lasts the player cannot see what the monster is casting.
/// </summary>
[Serializable]
public class InkEffect : EnemyEffect
{
}
