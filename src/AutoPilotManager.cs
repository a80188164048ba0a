/*
 * Keeps a saved auto-pilot on/off choice in PlayerPrefs, plus an in-memory temporary override that
 * wins when Enabled is read. The first read loads the saved choice, or saves the current default
 * if none exists. EnableTemporarily notifies listeners, but StopTemporaryState clears the override
 * without notifying them.
 */
using System;
using UnityEngine;
public class AutoPilotManager
{
	private const string AUTO_PILOT_ENABLED = "AUTO_PILOT_ENABLED";

	private const string AUTO_PILOT_MGDEFENCE_ENABLED = "AutoPilotMGDefence";

	private static bool _Enabled;

	/// <summary>
	/// Null means no override is active.
	/// </summary>
	private static bool? _TemporaryEnabled;

	private static bool _Initialized;

	private static bool _MGDefenceEnabled = true;

	public static Action<bool> OnAutoPilotTemporarilyChanged;

	public static bool Enabled
	{
		get
		{
			if (!_Initialized)
			{
				Initialize();
			}
			if (_TemporaryEnabled.HasValue)
			{
				return _TemporaryEnabled.Value;
			}
			return _Enabled;
		}
		// Setting does not clear a temporary override, so reads keep returning the override until
		// StopTemporaryState.
		set
		{
			if (_Enabled != value || !_Initialized)
			{
				// PlayerPrefs is written only when the value actually changes, or before the stored
				// choice has been read.
				PlayerPrefs.SetInt(AUTO_PILOT_ENABLED, value ? 1 : 0);
			}
			_Enabled = value;
		}
	}

	public static void Initialize()
	{
		if (PlayerPrefs.HasKey(AUTO_PILOT_ENABLED))
		{
			_Enabled = PlayerPrefs.GetInt(AUTO_PILOT_ENABLED) == 1;
		}
		else
		{
			// Nothing is saved yet, so going through the setter writes the default, false, while
			// _Initialized is still false.
			Enabled = _Enabled;
		}
		_Initialized = true;
	}

	public static void EnableTemporarily(bool bEnable)
	{
		_TemporaryEnabled = bEnable;
		if (OnAutoPilotTemporarilyChanged != null)
		{
			OnAutoPilotTemporarilyChanged(bEnable);
		}
	}

	public static void StopTemporaryState()
	{
		_TemporaryEnabled = null;
	}
}
