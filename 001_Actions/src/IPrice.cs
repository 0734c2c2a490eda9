/*
 * Declares a price that a PrimalBody can pay or check per count, including an observable ICell of
 * availability.
 */
using MsgPack.Serialization;

[MessagePackRuntimeType]
public interface IPrice
{
	bool Pay(PrimalBody body, int amount = 1);
	bool Available(PrimalBody body, int count = 1);
	ICell<bool> Availability(PrimalBody body, int count = 1);

	string iconName();
	int Count { get; }
}
