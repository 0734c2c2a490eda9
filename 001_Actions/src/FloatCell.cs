/*
 * A Cell of float, built empty or with an initial value.
 */
using System;

[Serializable]
public class FloatCell : Cell<float>
{
	public FloatCell()
	{
	}

	public FloatCell(float initial) : base(initial)
	{
	}
}
