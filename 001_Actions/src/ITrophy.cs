/*
 * Declares a trophy applied to a PrimalBody with a count that defaults to 1.
 */
using MsgPack.Serialization;

[MessagePackRuntimeType]
public interface ITrophy
{
	void Apply(PrimalBody body, int count = 1);
}
