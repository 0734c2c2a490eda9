// Stand-in for UniRx: Unit, the "no value" value of a stream (a class here, as the game passes it where a class is required).
using System;

namespace UniRx
{
	[Serializable]
	public sealed class Unit : IEquatable<Unit>
	{
		public static readonly Unit Default = new Unit();

		public bool Equals(Unit other) => other != null;
		public override bool Equals(object obj) => obj is Unit;
		public override int GetHashCode() => 0;
		public override string ToString() => "()";
	}
}
