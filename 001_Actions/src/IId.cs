/*
 * Declares a settable string id, with the interface marked MessagePackRuntimeType.
 */
using MsgPack.Serialization;

[MessagePackRuntimeType]
public interface IId
{
	string id { get; set; }
}
