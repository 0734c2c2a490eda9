using System.Collections.Generic;

/// <summary>
/// A monster look: the descriptor and, for each of its customizations, the option chosen.
/// </summary>
public class EnemySkin
{
	public EnemyDescriptor descriptor;
	public OptionSet set = new OptionSet();

	public class OptionSet
	{
		public List<int> indexes = new List<int>();
	}
}
