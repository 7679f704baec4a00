// Stand-in for the UniAndroidPermission plug-in (UniAndroidPermission, AndroidPermission): there is no
// Android permission system; the host or a test fills Granted (and NeverAsk for permissions the user
// denied for good), and a request answers from those sets at once. Requested records every request.
// These are the device's state: they outlive Host.Reset() (a relaunch); a test clears them itself.
using System;
using System.Collections.Generic;

public enum AndroidPermission { WRITE_EXTERNAL_STORAGE, ACCESS_COARSE_LOCATION }

public static class UniAndroidPermission
{
	public static readonly HashSet<AndroidPermission> Granted = new HashSet<AndroidPermission>();
	public static readonly HashSet<AndroidPermission> NeverAsk = new HashSet<AndroidPermission>();
	public static readonly List<AndroidPermission> Requested = new List<AndroidPermission>();

	public static bool IsPermitted(AndroidPermission permission)
	{
		return Granted.Contains(permission);
	}

	public static void RequestPremission(AndroidPermission permission, Action onAllow, Action<bool> onDeny)
	{
		Requested.Add(permission);
		if (Granted.Contains(permission))
			onAllow?.Invoke();
		else
			onDeny?.Invoke(NeverAsk.Contains(permission));
	}
}
