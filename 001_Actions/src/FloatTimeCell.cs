using System;
using Newtonsoft.Json;

/// <summary>
/// Holds the time step of the current frame; diff hears every step set, even one equal to the
/// last, so timers fed from it advance on every frame.
/// </summary>
[Serializable]
public class FloatTimeCell : Cell<float>
{
	[NonSerialized]
	Stream<float> diffStream;

	public FloatTimeCell()
	{
	}

	public FloatTimeCell(float initial) : base(initial)
	{
	}

	public new float value
	{
		get { return base.value; }
		set
		{
			base.value = value;
			if (diffStream != null)
				diffStream.Send(value);
		}
	}

	[JsonIgnore]
	public IStream<float> diff
	{
		get { return diffStream ?? (diffStream = new Stream<float>()); }
	}
}
