/*
 * Declares an offer that pairs a trophy, exposed as ware, with its price.
 */
using MsgPack.Serialization;

public interface IOffer
{
	ITrophy ware { get; }
	IPrice price { get; }
}
