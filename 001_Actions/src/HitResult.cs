/// <summary>
/// A strike worked out against one unit (or, from a monster, against the player).
/// </summary>
public class HitResult
{
	public HitInfo info;
	public Unit unit;
	public float damage;
	public bool critical;
	public bool succesful = true;

	public bool sideDamage
	{
		get { return info != null && info.isSideEffectDamage; }
	}

	/// <summary>
	/// Confirms the hit, letting listeners change it in place, then deals it to the unit.
	/// </summary>
	public void Apply(InstanceController ic)
	{
		ic.hitConfirmed.Send(this);
		unit.DealDamage(this);
	}
}
