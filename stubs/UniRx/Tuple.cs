// Stand-in for UniRx: Tuple (UniRx's own tuple, serializable, compared by value).
using System;
using System.Collections.Generic;

namespace UniRx
{
	public static class Tuple
	{
		public static Tuple<T1, T2> Create<T1, T2>(T1 item1, T2 item2) => new Tuple<T1, T2>(item1, item2);
		public static Tuple<T1, T2, T3> Create<T1, T2, T3>(T1 item1, T2 item2, T3 item3) => new Tuple<T1, T2, T3>(item1, item2, item3);
		public static Tuple<T1, T2, T3, T4> Create<T1, T2, T3, T4>(T1 item1, T2 item2, T3 item3, T4 item4) => new Tuple<T1, T2, T3, T4>(item1, item2, item3, item4);
	}

	/// <summary>
	/// A class with writable public fields here, so a tuple can be null and is shared by reference,
	/// unlike UniRx, whose Tuple is a struct with read-only items.
	/// </summary>
	[Serializable]
	public class Tuple<T1, T2> : IEquatable<Tuple<T1, T2>>
	{
		public T1 Item1;
		public T2 Item2;

		public Tuple(T1 item1, T2 item2) { Item1 = item1; Item2 = item2; }

		public bool Equals(Tuple<T1, T2> other) => other != null && EqualityComparer<T1>.Default.Equals(Item1, other.Item1) && EqualityComparer<T2>.Default.Equals(Item2, other.Item2);
		public override bool Equals(object obj) => Equals(obj as Tuple<T1, T2>);
		public override int GetHashCode() => HashCode.Combine(Item1, Item2);
		public override string ToString() => "(" + Item1 + ", " + Item2 + ")";
	}

	[Serializable]
	public class Tuple<T1, T2, T3> : IEquatable<Tuple<T1, T2, T3>>
	{
		public T1 Item1;
		public T2 Item2;
		public T3 Item3;

		public Tuple(T1 item1, T2 item2, T3 item3) { Item1 = item1; Item2 = item2; Item3 = item3; }

		public bool Equals(Tuple<T1, T2, T3> other) => other != null && EqualityComparer<T1>.Default.Equals(Item1, other.Item1) && EqualityComparer<T2>.Default.Equals(Item2, other.Item2) && EqualityComparer<T3>.Default.Equals(Item3, other.Item3);
		public override bool Equals(object obj) => Equals(obj as Tuple<T1, T2, T3>);
		public override int GetHashCode() => HashCode.Combine(Item1, Item2, Item3);
		public override string ToString() => "(" + Item1 + ", " + Item2 + ", " + Item3 + ")";
	}

	[Serializable]
	public class Tuple<T1, T2, T3, T4> : IEquatable<Tuple<T1, T2, T3, T4>>
	{
		public T1 Item1;
		public T2 Item2;
		public T3 Item3;
		public T4 Item4;

		public Tuple(T1 item1, T2 item2, T3 item3, T4 item4) { Item1 = item1; Item2 = item2; Item3 = item3; Item4 = item4; }

		public bool Equals(Tuple<T1, T2, T3, T4> other) => other != null && EqualityComparer<T1>.Default.Equals(Item1, other.Item1) && EqualityComparer<T2>.Default.Equals(Item2, other.Item2) && EqualityComparer<T3>.Default.Equals(Item3, other.Item3) && EqualityComparer<T4>.Default.Equals(Item4, other.Item4);
		public override bool Equals(object obj) => Equals(obj as Tuple<T1, T2, T3, T4>);
		public override int GetHashCode() => HashCode.Combine(Item1, Item2, Item3, Item4);
		public override string ToString() => "(" + Item1 + ", " + Item2 + ", " + Item3 + ", " + Item4 + ")";
	}
}
