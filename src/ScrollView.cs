/*
 * A using block brackets a GUILayout scroll view and updates the caller's scroll position.
 */
using System;
using UnityEngine;

public class ScrollView : IDisposable
{
	public ScrollView(ref Vector2 scrollPosition)
	{
		scrollPosition = GUILayout.BeginScrollView(scrollPosition);
	}

	public void Dispose()
	{
		GUILayout.EndScrollView();
	}
}
