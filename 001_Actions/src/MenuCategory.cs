/*
 * Declares menu categories as bit flags with one bit each, so several can combine with |; None is
 * 0.
 */
using System;


[Flags]
public enum MenuCategory
{
	Campaign	= 1 << 0,
	Tournament	= 1 << 1,
	Random		= 1 << 2,
    Clan        = 1 << 3,
	Character	= 1 << 4,
	Shop		= 1 << 5,
    Cards       = 1 << 6,
    Settings    = 1 << 7,
    RandomDummy = 1 << 8,
    None        = 0
}
