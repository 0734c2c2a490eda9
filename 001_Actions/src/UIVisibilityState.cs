/*
 * Declares UI visibility as bit flags; all is 0xFFFF, so it also sets bits that no member names.
 */
using System;


[Flags]
public enum UIVisibilityState
{
    all        = 0xFFFF,
    none       = 0,
    hp         = 1 << 0,
    mana       = 1 << 1,
    cards      = 1 << 2,
    enemyHp    = 1 << 3,
    friends    = 1 << 4,
    boosters   = 1 << 5,
    pause      = 1 << 6
}
