/*
 * Empty network message class with no fields beyond NetMessage.
 */
using MsgPack.Serialization;

public class CreateBattle : NetMessage
{
}
