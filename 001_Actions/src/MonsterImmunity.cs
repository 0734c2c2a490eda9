/// <summary>
/// Declares immunity kinds numbered 0 to 10; None comes last, so the default 0 is Fire, not None.
/// </summary>
public enum MonsterImmunity
{
    Fire,
    Ice,
    Acid,
    Lightning,
    Physical,
    Stun,
    Interrupt,
    Dispel,
    Swap,
    Freeze,
    None
}
