/*
 * Declares marker attributes that tag ability fields with a slot index or name, with a value kind
 * such as percentage, chance, damage or time, or with a text through BasicText.
 */
using System;

[Serializable]
public class AbilityAttrib : Attribute
{
	public int index = -1;

	public string name = string.Empty;

	public AbilityAttrib(int i)
	{
		this.index = i;
	}

	public AbilityAttrib(string i)
	{
		this.name = i;
	}

	public AbilityAttrib()
	{
	}
}

public class ViewAbilityAttrib : AbilityAttrib
{
	/// <summary>
	/// These new fields hide the inherited index and name, so the constructors fill only these;
	/// read through an AbilityAttrib reference, the base fields stay at -1 and the empty string.
	/// </summary>
	public new int index = -1;

	public new string name = string.Empty;

	public ViewAbilityAttrib(int i)
	{
		this.index = i;
	}

	public ViewAbilityAttrib(string i)
	{
		this.name = i;
	}

	public ViewAbilityAttrib()
	{
	}
}

public class IsPercentValue : Attribute
{
}

public class IsChance : IsPercentValue
{
}

public class IsChanceAbsolute : IsPercentValue
{
}

public class IsXDamage : Attribute
{
}

public class ExtraDamage : Attribute
{
}

public class IsDamage : Attribute
{
}

public class IsTime : Attribute
{
}

public class DamageMultAttr : Attribute
{
}

public class EnemyDamageCoeff : Attribute
{
}

public class EnemyHealCoeff : Attribute
{
}

public class Integral : Attribute
{
}

public class BasicText : Attribute
{
	public BasicText(string txt)
	{
		this.Txt = txt;
	}

	public BasicText()
	{
	}

	public string Txt
	{
		get;
		set;
	}
}
