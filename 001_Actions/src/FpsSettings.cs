/*
 * Saves the target frame rate and a first-on flag in PlayerPrefs and applies the rate to Unity.
 * LoadSettings chooses 30 or 45 as the fallback from InstanceLoader.oldHardware, Init turns vSync
 * off and applies the current rate, and SetFrameRate switches between 30 and 45, then applies and
 * saves the new rate.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FpsSettings {
	private bool _firstOn = false;
	private int _lowFrameRate = 30;
	private int _highFrameRate = 45;
	private int _defaultFrameRate = 45;
	private int _currentFrameRate = 45;

	/// <summary>
	/// Both values are always written together, so setFirstOn also rewrites the frame rate.
	/// </summary>
	public void SaveSettings()
	{
		PlayerPrefs.SetInt("FS_currentFrameRate", _currentFrameRate);
		PlayerPrefs.SetInt("FS_firstOn", _firstOn ? 1 : 0);
	}

	public void LoadSettings()
	{
		// Must run before the read below, because it sets the fallback used when no rate has been
		// saved.
		initDefaultFrameRate();
		_currentFrameRate = PlayerPrefs.GetInt("FS_currentFrameRate", _defaultFrameRate);
		_firstOn = PlayerPrefs.GetInt("FS_firstOn", 0) == 1 ? true : false; 		
	}

	void initDefaultFrameRate()
	{
	   _defaultFrameRate = InstanceLoader.oldHardware ? _lowFrameRate : _highFrameRate;
	}

	public void SetFrameRate(bool val)
	{
		_currentFrameRate = val ? _highFrameRate : _lowFrameRate;
		Application.targetFrameRate = _currentFrameRate;		
		this.SaveSettings();
	}

	public bool IsLowFrameRate()
	{
		return _currentFrameRate == _lowFrameRate;
	}

	public void setFirstOn()
	{
		this._firstOn = true;
		this.SaveSettings();
	}

	public bool getFirstOn()
	{
		return this._firstOn;
	}

	public void Init()
	{
		// vSync is turned off because Unity ignores targetFrameRate while vSyncCount is nonzero.
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = _currentFrameRate;		
	}

}
