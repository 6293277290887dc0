/*
 * Construction begins a horizontal GUILayout group and Dispose ends it, so a using block pairs
 * them.
 */
using System;
using UnityEngine;

public class HorizontalLayout : IDisposable
{
	public HorizontalLayout()
	{
		GUILayout.BeginHorizontal();
	}

	public void Dispose()
	{
		GUILayout.EndHorizontal();
	}
}
