// Stand-in for UniRx: InternalUtil.ImmutableList<T>, an array-backed list.
using System;

namespace UniRx.InternalUtil
{
	[Serializable]
	public class ImmutableList<T>
	{
		readonly T[] data;

		public T[] Data => data;

		public ImmutableList() { data = new T[0]; }
		public ImmutableList(T[] data) { this.data = data; }
	}
}
