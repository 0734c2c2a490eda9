/// <summary>
/// Turns a skin number into a choice of options: the number is read digit by digit, each
/// customization's option count being the base of its digit, so every number up to the product
/// of the counts is a different look.
/// </summary>
public class EnemySkinGenerator
{
	private EnemyDescriptor descriptor;

	public EnemySkinGenerator(EnemyDescriptor descriptor)
	{
		this.descriptor = descriptor;
	}

	public EnemySkin GetEnemySkin(int skin)
	{
		var result = new EnemySkin { descriptor = descriptor };
		var rest = skin < 0 ? 0 : skin;
		foreach (var customization in descriptor.customizations)
		{
			var count = customization.options.Count;
			result.set.indexes.Add(count > 0 ? rest % count : 0);
			if (count > 0)
				rest /= count;
		}
		return result;
	}
}
