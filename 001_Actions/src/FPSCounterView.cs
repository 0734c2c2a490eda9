/*
 * Writes a rounded FPS value into a Text every frame, and on Awake deactivates itself when the
 * saved FS_View flag marks release mode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FPSCounterView : MonoBehaviour
{
	FPSCounter fpsCounter;
	public Text countText;
	public Boolean isRelease;
	public int frames = 30;					

	void Awake()
	{
		LoadSettings();
		// With nothing saved, the flag reads as 1, so the counter starts hidden.
		if (this.isRelease) { this.gameObject.SetActiveSafe(false); } else {
			this.fpsCounter = new FPSCounter(frames);
		}
		
	}
			
	void Update()
	{
		if (this.fpsCounter == null) {
			this.fpsCounter = new FPSCounter(frames);
		}
		this.countText.text = MathUtil.RoundToInt(this.fpsCounter.Recount(Time.deltaTime)).ToString();
	}

	void SaveSettings()
	{
		PlayerPrefs.SetInt("FS_View", isRelease ? 1 : 0);	
	}

	void LoadSettings()
	{
		isRelease = PlayerPrefs.GetInt("FS_View", 1) == 1 ? true : false;
	}

	/// <summary>
	/// Saves the flag but leaves visibility as it is; the flag is only applied in the next Awake.
	/// </summary>
	public void Set(bool isRelease)
	{
		this.isRelease = isRelease;
		this.SaveSettings();
	}

}
