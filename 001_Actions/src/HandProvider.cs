using System.Collections.Generic;

/// <summary>
/// The deck the battle hand is drawn from.
/// </summary>
public interface HandProvider
{
	int handSize { get; set; }
	int count { get; set; }
	BaseAbility draw(InstanceController ic);
	List<BaseAbility> GetCards();
	void add(BaseAbility card, bool toEnd = true);
	BaseAbility take(string card);
	void recycle(BaseAbility card);
	BaseAbility GetIfExists(string id);
	BaseAbility GetIfExists(int id);
}
