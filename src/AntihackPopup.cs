using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Start-up guard against turning the device clock back (daily rewards, energy recovery and turn
/// timers all read it). Each start that passes keeps its UTC time (in ticks); a start that finds the clock before
/// the last one shows this popup and goes no further.
/// </summary>
public class AntihackPopup : MonoBehaviour
{
	public static AntihackPopup instance;

	const string lastDateKey = "lastDateStarted";
	// Small backward steps happen when the clock is synchronised; the check ignores them.
	static readonly TimeSpan tolerance = TimeSpan.FromMinutes(5);

	public UILabel labelMessage;

	private Action onCheckPassed;

	void Awake()
	{
		instance = this;
		gameObject.SetActive(false);
	}

	public void Init(Action callback)
	{
		onCheckPassed = callback;
		if (IsDeviceTimeValid())
		{
			PlayerPrefs.SetString(lastDateKey, DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture));
			onCheckPassed();
		}
		else
		{
			labelMessage.text = I2.Loc.ScriptLocalization.Get("La fecha y hora de tu dispositivo no son correctas. Corrígelas para seguir jugando.");
			MenuManager.instance.MoveToPanel(GetComponent<CustomPopUp>());
		}
	}

	/// <summary>
	/// The retry button: the check runs again once the player has fixed the clock.
	/// </summary>
	public void OnRetryClicked()
	{
		if (IsDeviceTimeValid())
		{
			MenuManager.instance.Back();
			Init(onCheckPassed);
		}
	}

	bool IsDeviceTimeValid()
	{
		if (!PlayerPrefs.HasKey(lastDateKey))
		{
			return true;
		}
		long lastTicks;
		if (!long.TryParse(PlayerPrefs.GetString(lastDateKey), NumberStyles.None, CultureInfo.InvariantCulture, out lastTicks))
		{
			return false;
		}
		return DateTime.UtcNow.Ticks >= lastTicks - tolerance.Ticks;
	}
}
