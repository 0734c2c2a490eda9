/*
 * Exposes a mission icon, a progress slider, a completion text object and an info button for
 * setting in the Unity inspector.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class MiniMissionHandler : MonoBehaviour
{    	
    public Image missionIcon;
    public Slider MissionProgress;

    public GameObject ComplitText;    
    public Button InfoButton;
	
    void Awake()
    {      
    }

	void Update () {
		
	}
}
