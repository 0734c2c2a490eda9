/*
 * A Cell of int, built empty or with an initial value.
 */
using System;

[Serializable]
public class IntCell : Cell<int>
{
	public IntCell()
	{
	}

	public IntCell(int initial) : base(initial)
	{
	}
}
