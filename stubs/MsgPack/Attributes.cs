// Stand-in for MsgPack.Cli: the serialization attributes the game marks its data with (attributes only; nothing serializes with them).
using System;

namespace MsgPack.Serialization
{
	public enum DateTimeMemberConversionMethod { Default, Native, UnixEpoc }

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class MessagePackMemberAttribute : Attribute
	{
		/// <summary>
		/// Only the id is kept; the library's attribute also carries NilImplication and Name
		/// settings.
		/// </summary>
		public MessagePackMemberAttribute(int id) { Id = id; }
		public int Id { get; }
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class MessagePackDateTimeMemberAttribute : Attribute
	{
		public DateTimeMemberConversionMethod DateTimeConversionMethod { get; set; }
	}

	[AttributeUsage(AttributeTargets.Enum)]
	public sealed class MessagePackEnumAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class MessagePackEnumMemberAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class MessagePackRuntimeCollectionItemTypeAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface | AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class MessagePackRuntimeTypeAttribute : Attribute { }
}
