/*
 * MonoBehaviour whose Start and Update bodies are empty.
 */
using UnityEngine;

public class SideMenuView : MonoBehaviour
{
	void Start()
	{
		
	}
	
	void Update()
	{
		
	}
}
