/*
 * Pool entry that caches its RectTransform on first access.
 */
using UnityEngine;

public class UiPoolEntry : InstantiatableInPool {

	private RectTransform _rectTransform;
	public RectTransform rectTransform { 
		get {
			return _rectTransform ?? ( _rectTransform = GetComponent<RectTransform>());
		}	
	} 

}
