using System;

/// <summary>
/// Bit flags: a cast stops when the unit's position news shares a bit with its ability's flags.
/// </summary>
[Flags]
public enum EnemyCastStopConditions
{
	None = 0,
	Front = 1,
	Back = 2,
	Alone = 4
}
