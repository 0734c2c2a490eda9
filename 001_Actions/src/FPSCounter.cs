/*
 * Keeps a sliding window of recent frame times, each divided by Time.timeScale, and returns frames
 * counted divided by their summed time, which is the average FPS.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Object = System.Object;

public class FPSCounter
{
	
		private Queue queue;
		private int capacity;
		private Single currentSum;
		private int realCapacity;
 
		public FPSCounter(int currentCapacity)
		{
			this.capacity = currentCapacity;
			this.queue = new Queue(capacity);
		}
 
		public Single Recount(Single time)
		{
			// realCapacity grows up to capacity, so early calls average fewer frames; after three
			// 0.02s frames it returns 3 / 0.06 = 50.
			if (this.realCapacity < this.capacity)
			{
				this.realCapacity++;
			}
			if (this.queue.Count >= this.capacity)
			{
				Single popTime = (float)this.queue.Dequeue();
				this.currentSum -= popTime;
			}
			Single gameSpeed = Time.timeScale;
	
			// At timeScale 0.5, a 0.02s frame counts as 0.04s.
			this.currentSum += (time / gameSpeed);
			this.queue.Enqueue(time / gameSpeed);
			return (this.realCapacity / this.currentSum);
		}
}
