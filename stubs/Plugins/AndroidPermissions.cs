// Stand-in for the Android permissions plugin (AndroidPermissionsManager, AndroidPermissionCallback): the device grants every request.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidPermissionCallback
{
	internal readonly Action<string> onGranted;

	public AndroidPermissionCallback(Action<string> onGrantedCallback, Action<string> onDeniedCallback)
	{
		onGranted = onGrantedCallback;
	}
}

public static class AndroidPermissionsManager
{
	static readonly HashSet<string> granted = new HashSet<string>();

	// Host call (not plugin API): a fresh device.
	public static void Reset()
	{
		granted.Clear();
	}

	public static bool IsPermissionGranted(string permissionName)
	{
		return granted.Contains(permissionName);
	}

	public static void RequestPermission(string[] permissionNames, AndroidPermissionCallback callback)
	{
		foreach (string permission in permissionNames)
		{
			granted.Add(permission);
			EngineHost.AddLog("permission: " + permission + " granted");
			if (callback.onGranted != null)
				callback.onGranted(permission);
		}
	}
}
