using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One persistent OnGUI host that draws every registered IGUI in registration order.
/// </summary>
public class GUIDrawer : MonoBehaviour
{
	static GUIDrawer instance;
	static List<IGUI> guis = new List<IGUI>();

	int lastWidth;
	int lastHeight;

	public static void Register(IGUI gui)
	{
		if (instance == null)
		{
			GameObject go = new GameObject("GUIDrawer");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<GUIDrawer>();
		}
		guis.Add(gui);
	}

	public static void Unregister(IGUI gui)
	{
		guis.Remove(gui);
	}

	void OnGUI()
	{
		bool sizeChanged = Screen.width != lastWidth || Screen.height != lastHeight;
		if (sizeChanged)
		{
			lastWidth = Screen.width;
			lastHeight = Screen.height;
			DGUI.CalculateSizes();
		}

		// A handler may unregister others or load a scene, so the pass walks a copy and skips
		// the ones gone meanwhile.
		IGUI[] pass = guis.ToArray();
		for (int i = 0; i < pass.Length; i++)
		{
			Object o = pass[i] as Object;
			if (!guis.Contains(pass[i]) || (!ReferenceEquals(o, null) && o == null))
			{
				continue;
			}
			pass[i].OnDGUI(sizeChanged);
		}
	}
}
