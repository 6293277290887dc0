// Host calls of the mobile ads SDK stand-in (not SDK API): a test can keep a shown ad on screen until it closes it.
using System;
using UnityEngine;

public static class AdsHost
{
	// While true, Show raises only the opening; the ad stays on screen until Close. Else the user closes it on a later frame.
	public static bool Hold;

	static Action closing;

	public static bool Showing
	{
		get { return closing != null; }
	}

	// The user closes the ad on screen: (reward,) closed.
	public static void Close()
	{
		Action close = closing;
		closing = null;
		if (close != null)
			close();
	}

	internal static void Shown(Action close)
	{
		closing = close;
		if (!Hold)
			EngineHost.Later(Close);
	}
}
