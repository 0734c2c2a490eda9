/*
 * A serializable cell of bool, starting false unless an initial value is given.
 */
using System;

[Serializable]
public class BoolCell : Cell<bool>
{
	public BoolCell()
	{
	}

	public BoolCell(bool initial) : base(initial)
	{
	}
}
