using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The engine and the game keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the program as the example does (its scene builders, the engine's frames) and drives it with the
// example's own console commands.
public static class Phone
{
	static List<KeyValuePair<FieldInfo, object>> gameStatics;

	// A fresh phone: the engine, the server and the game's static fields as a new process has them.
	public static void Boot(int seed = 1)
	{
		EngineHost.Reset();
		PhotonHost.Reset();
		AndroidPermissionsManager.Reset();
		StandardPurchasingModule.TestPaysNextPurchase = false;
		ResetGameStatics();
		UnityEngine.Random.InitState(seed);
		Scenes.Register();
		EngineHost.Boot("Menu", 1280, 720);
		EngineHost.Run(0.2f);
	}

	static void ResetGameStatics()
	{
		if (gameStatics == null)
		{
			gameStatics = new List<KeyValuePair<FieldInfo, object>>();
			foreach (Type t in typeof(GameManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly)
						gameStatics.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
		}
		foreach (var s in gameStatics)
			s.Key.SetValue(null, s.Value);
	}

	// Runs console commands as a user types them; a command that can't be done fails the test.
	public static void Do(params string[] commands)
	{
		foreach (string c in commands)
			Program.Do(c);
	}

	public static bool Shows(string text)
	{
		return EngineHost.Controls.Any(c => c.text == text);
	}

	public static GuiControl Control(string text)
	{
		return EngineHost.Controls.FirstOrDefault(c => c.text == text);
	}

	// Clicks a control at a fraction of its width (a slider's value, a toggle's box).
	public static void Click(GuiControl c, float fraction = 0.5f)
	{
		Assert.NotNull(c);
		Do("click " + (c.rect.x + c.rect.width * fraction) + " " + c.rect.center.y);
	}

	public static bool Logged(string line)
	{
		return EngineHost.Log.Contains(line);
	}

	// From the consent page (if it shows) to an offline game on a map, in the team picked (red is the left picture).
	// The map strip shows maps 9 to 6 until it is dragged.
	public static void PlayOffline(int map = 9, bool red = true)
	{
		if (Shows("Allow"))
			Do("click Allow");
		Do("click START GAME", "click OFFLINE EXPLORER");
		Do("click " + Mivalix.HammerTeam.Utility.MapNames[map]);
		Do(red ? "click 491 342" : "click 789 342");
		Assert.Empty(EngineHost.Exceptions);
	}
}
