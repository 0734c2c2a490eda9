/*
 * Declares an island effect exposing a list of effect strings, marked MessagePackRuntimeType.
 */
using System.Collections.Generic;
using MsgPack.Serialization;

[MessagePackRuntimeType]
public interface IIslandEffect
{
    List<string> effects { get; }
}
