// Stand-in for the UniAndroidPermission plug-in (UniAndroidPermission, AndroidPermission): there is no
// Android permission system; the host or a test fills Granted (and NeverAsk for permissions the user
// denied for good), and a request for one of those is answered from the sets at once, as a phone does.
// Any other request shows the phone's prompt: it is kept as Prompt until whoever plays the user answers
// it with Allow() or Deny(neverAsk). Requested records every request.
// The sets are the device's state: they outlive Host.Reset() (a relaunch), which forgets the prompt;
// a test clears the sets itself.
using System;
using System.Collections.Generic;

public enum AndroidPermission { WRITE_EXTERNAL_STORAGE, ACCESS_COARSE_LOCATION }

public static class UniAndroidPermission
{
	public static readonly HashSet<AndroidPermission> Granted = new HashSet<AndroidPermission>();
	public static readonly HashSet<AndroidPermission> NeverAsk = new HashSet<AndroidPermission>();
	public static readonly List<AndroidPermission> Requested = new List<AndroidPermission>();

	/// <summary>The permission whose prompt waits for the user's answer; null when none shows.</summary>
	public static AndroidPermission? Prompt => _prompt?.permission;
	private static (AndroidPermission permission, Action onAllow, Action<bool> onDeny)? _prompt;

	static UniAndroidPermission() { UnityEngine.Host.ResetHooks += () => _prompt = null; }

	public static bool IsPermitted(AndroidPermission permission)
	{
		return Granted.Contains(permission);
	}

	public static void RequestPremission(AndroidPermission permission, Action onAllow, Action<bool> onDeny)
	{
		Requested.Add(permission);
		if (Granted.Contains(permission))
			onAllow?.Invoke();
		else if (NeverAsk.Contains(permission))
			onDeny?.Invoke(true);
		else
		{
			_prompt = (permission, onAllow, onDeny);
			UnityEngine.Debug.Log("Permission prompt: " + permission);
		}
	}

	/// <summary>The user allows the prompt's permission.</summary>
	public static void Allow()
	{
		var (permission, onAllow, _) = _prompt.Value;
		_prompt = null;
		Granted.Add(permission);
		onAllow?.Invoke();
	}

	/// <summary>The user denies the prompt's permission, for good when neverAsk.</summary>
	public static void Deny(bool neverAsk)
	{
		var (permission, _, onDeny) = _prompt.Value;
		_prompt = null;
		if (neverAsk) NeverAsk.Add(permission);
		onDeny?.Invoke(neverAsk);
	}
}
