/*
 * Declares data elements identified by a read-only string id.
 */
using MsgPack.Serialization;

public interface IGameDataElement
{
    string id { get; }
}
