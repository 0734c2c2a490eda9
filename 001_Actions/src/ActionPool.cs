/*
 * Stores instances in one list per concrete type and returns the first one marked available,
 * creating and registering a new one when none is.
 */
using System;
using System.Collections.Generic;

public class ActionPool
{
	private Dictionary<Type, List<IActionPullable>> pools =
		new Dictionary<Type, List<IActionPullable>>();
		

	public ActionPool()
	{
	}
	
	public IActionPullable Get<T>() where T : IActionPullable, new()
	{
		Type type = typeof(T);
		if (pools.ContainsKey(type))
		{
			var list = pools[type];
			for (var i = 0; i < list.Count; i++)
			{
				if (list[i].isAvailable)
				{
					return list[i];
				}
			}
			
			
		}
		
		// The new instance joins its type's list before it is returned, so later calls can hand it
		// out again.
		var a = new T();
		if (!pools.ContainsKey(type))
			pools[type] = new List<IActionPullable>();
		pools[type].Add(a);
		return a;
	}
}
