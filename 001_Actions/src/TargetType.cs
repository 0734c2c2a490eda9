/*
 * Declares target choices marked MessagePackEnum, from None as 0 through Any as 5.
 */
using MsgPack.Serialization;

[MessagePackEnum]
public enum TargetType
{
	None,
	Front,
	Back,
	Random,
	All,
    Any
}
