/*
 * A serializable 2D coordinate for map slots. Equality allows a difference below 0.0001 on each
 * axis.
 */
using System;
using MsgPack.Serialization;

[Serializable]
public class Position
{
    [MessagePackMember(0)]
    public float x;
    [MessagePackMember(1)]
    public float y;

    public Position()
    {
    }

    public Position(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    protected bool Equals(Position other)
    {
        return Aprox(x, other.x) && Aprox(y, other.y);
    }

    bool Aprox(float a, float b)
    {
        // For example, 1.00005 and 1.0 count as equal.
        return Math.Abs(a - b) < 0.0001f;
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj))
        {
            return false;
        }
        if (ReferenceEquals(this, obj))
        {
            return true;
        }
        // Requires the exact same runtime type, so an instance of a derived type never equals a
        // plain Position.
        if (obj.GetType() != GetType())
        {
            return false;
        }
        return Equals((Position) obj);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // Multiplies x's hash by 397 and XORs it with y's hash.
            return (x.GetHashCode() * 397) ^ y.GetHashCode();
        }
    }
}
