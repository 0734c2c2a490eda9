using System;

[Serializable]
public class DoubleCell : Cell<double>
{
	public DoubleCell()
	{
	}

	public DoubleCell(double initial) : base(initial)
	{
	}

	/// <summary>
	/// Makes the listeners re-read the value, for when something they depend on besides it changed.
	/// </summary>
	public void UpdateStream()
	{
		SendUpdate();
	}
}
