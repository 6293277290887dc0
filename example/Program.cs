/*
 * Drives the game from the console. Main registers the scenes, boots the Menu at 1280 x 720, runs
 * 0.2 s and prints the screen. It then reads one command a line and hands it to Do, which turns
 * the command into EngineHost input calls and runs 0.2 s of frames afterwards. Print writes the
 * GUI controls, the touch controls that are on, the local player's state, the new log lines, and
 * the outgoing Photon calls other than OnPhotonSerializeView. The sent and errors counters
 * remember how much of the outgoing-call list and the exception list has already been printed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Example
{
	// The phone: boots the Menu on a 1280 x 720 screen, reads one command a line from standard input and after each
	// prints what the screen shows (the controls of the last frame) and the log since the command before.
	public static class Program
	{
		/// <summary>
		/// This help text is printed word for word by the help command, so its wording should keep
		/// matching Do's cases.
		/// </summary>
		const string Help =
@"commands (one a line; each runs 0.2 s of frames after its input):
  click <text>             click a visible point of the GUI control with this text (a line break in it may be
                           typed as a space; a caption such as a map's name clicks the button nearest to it)
  click <x> <y>            click at a GUI point (pixels, y from the top)
  tap <button>             touch an on-screen button for one frame: Jump Action AlterAction Up Down Left Right
                           Background Talk Dismount Boost
  hold <button> <seconds>  keep touching an on-screen button
  touch <x> <y>            tap the screen at a GUI point as a finger (e.g. a hotbar slot)
  stick <x> <y> <seconds>  push the Move stick by a fraction of its radius (y 1 = forward, x 1 = right)
  drag <dx> <dy>           swipe the right half by pixels (dx > 0 turns right, dy > 0 looks up; scrolls the map strip)
  key <KeyCode>            press a key (Escape is the phone's back key, Return ends typing)
  type <text>              type text into the focused field
  wait <seconds>           let time pass
  state                    print the screen again
  errors                   print the stack traces of the script exceptions so far
  help                     this text
  quit                     end (so does the end of input)";

		/// <summary>
		/// Index of the first outgoing Photon call that Print has not written yet.
		/// </summary>
		static int sent;
		/// <summary>
		/// Index of the first script exception that the errors command has not written yet.
		/// </summary>
		static int errors;

		public static void Main(string[] args)
		{
			// With the invariant culture, numbers are parsed and printed with a dot whatever the
			// machine's settings are.
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			// --seed N makes a session repeat exactly (spawn points and the like are picked at random).
			if (args.Length == 2 && args[0] == "--seed")
				UnityEngine.Random.InitState(int.Parse(args[1]));
			// The scenes must be registered before Boot loads Menu by name.
			Scenes.Register();
			EngineHost.Boot("Menu", 1280, 720);
			// The first 0.2 s lets the menu draw its controls before the first print.
			EngineHost.Run(0.2f);
			Print();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				// Blank lines and lines starting with # are skipped without being echoed.
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				// Each command is echoed before it runs, so its output follows it.
				Console.WriteLine("> " + line);
				// quit is checked here because Do has no case for it and would throw.
				if (line == "quit")
					break;
				try
				{
					if (Do(line))
						Print();
					// The back key on the main menu quits the app.
					if (EngineHost.HasQuit)
						break;
				}
				catch (Exception e)
				{
					// A bad command, such as a missing argument, an unparsable number or an
					// unknown button, prints its message, and reading goes on; any input the
					// command had already sent stays in effect.
					Console.WriteLine("! " + e.Message);
				}
			}
			// The process always exits with code 0.
			EngineHost.Quit();
			Environment.Exit(0);
		}

		static float Num(string s)
		{
			// An unparsable number throws a FormatException, which Main reports.
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		// Runs one command; false when there is nothing new to print. The tests drive the game through it too.
		public static bool Do(string line)
		{
			// w[0] is the command word; Main passes only trimmed, non-empty lines, so there is
			// always one.
			string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			// rest keeps everything after the command word, inner spaces included, for click text
			// and type.
			string rest = line.Substring(w[0].Length).Trim();
			int h = Screen.height;
			switch (w[0])
			{
				case "help":
					Console.WriteLine(Help);
					return false;
				case "state":
					return true;
				case "errors":
					// Only the exceptions added since the last errors command are printed.
					for (; errors < EngineHost.Exceptions.Count; errors++)
						Console.WriteLine(EngineHost.Exceptions[errors]);
					return false;
				case "click":
					float x, y;
					// Exactly two numbers are read as a point, so "click 10 20" clicks there,
					// while "click 10" or "click Play Online" is looked up as text.
					if (w.Length == 3 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
						EngineHost.Click(x, y);
					else if (!ClickText(rest))
						throw new Exception("no enabled control reads \"" + rest + "\"");
					break;
				case "tap":
					// The button's rect is in GUI coordinates; Jump's centre (1190, 630), for
					// example, becomes screen point (1190, 90) in Touch.
					Touch(Button(w[1]).rect.center, 0f);
					break;
				case "hold":
					Touch(Button(w[1]).rect.center, Num(w[2]));
					break;
				case "touch":
					Touch(new Vector2(Num(w[1]), Num(w[2])), 0f);
					break;
				case "stick":
					Stick(Num(w[1]), Num(w[2]), Num(w[3]));
					break;
				case "drag":
					Drag(Num(w[1]), Num(w[2]));
					break;
				case "key":
					// Key names match without regard to case, and an unknown name throws.
					EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
					break;
				case "type":
					EngineHost.TypeText(rest);
					break;
				case "wait":
					EngineHost.Run(Num(w[1]));
					break;
				default:
					throw new Exception("unknown command; try help");
			}
			// Every command that reaches this point runs another 0.2 s, so "wait 1" runs 1.2 s in
			// all.
			EngineHost.Run(0.2f);
			return true;
		}

		static string Flat(string text)
		{
			// Removes carriage returns, turns line breaks into spaces and trims the ends.
			return text.Replace("\r", "").Replace("\n", " ").Trim();
		}

		// The control's text as drawn, or with its line breaks read as spaces, any case.
		static bool ClickText(string text)
		{
			// First pass: the first enabled control that is not a label and whose flattened text
			// matches is clicked at the centre of its visible rect.
			foreach (GuiControl c in EngineHost.Controls)
			{
				if (c.enabled && c.kind != "Label" && string.Equals(Flat(c.text), text, StringComparison.OrdinalIgnoreCase))
				{
					EngineHost.Click(c.visible.center.x, c.visible.center.y);
					return true;
				}
			}
			// A caption (a map's name under its picture): the enabled button nearest to it.
			foreach (GuiControl c in EngineHost.Controls)
			{
				if (c.kind != "Label" || !string.Equals(Flat(c.text), text, StringComparison.OrdinalIgnoreCase))
					continue;
				GuiControl best = null;
				foreach (GuiControl b in EngineHost.Controls)
					if (b.kind == "Button" && b.enabled && (best == null || (b.rect.center - c.rect.center).sqrMagnitude < (best.rect.center - c.rect.center).sqrMagnitude))
						best = b;
				if (best != null)
				{
					EngineHost.Click(best.visible.center.x, best.visible.center.y);
					return true;
				}
			}
			// Do turns false into an exception naming the text.
			return false;
		}

		static EasyButton Button(string name)
		{
			// The on-screen buttons are objects named after the Buttons entries, so they are found
			// only while the game scene is loaded.
			GameObject go = GameObject.Find(name);
			EasyButton b = go != null ? go.GetComponent<EasyButton>() : null;
			if (b == null)
				throw new Exception("no on-screen button " + name + " (the buttons are in the game)");
			return b;
		}

		static Vector2 ToScreen(Vector2 gui)
		{
			// Turns GUI y, counted from the top, into screen y, counted from the bottom; for
			// example, y 630 on a 720-high screen becomes 90.
			return new Vector2(gui.x, Screen.height - gui.y);
		}

		// A finger down at a GUI point, held for seconds (at least one frame), then lifted.
		static void Touch(Vector2 gui, float seconds)
		{
			// One frame is stepped after the finger goes down and another after it lifts, so even
			// a zero-second tap is seen both down and up.
			EngineHost.TouchBegin(0, ToScreen(gui));
			EngineHost.Step();
			EngineHost.Run(seconds);
			EngineHost.TouchEnd(0);
			EngineHost.Step();
		}

		static void Stick(float x, float y, float seconds)
		{
			GameObject go = GameObject.Find("Move");
			EasyJoystick stick = go != null ? go.GetComponent<EasyJoystick>() : null;
			if (stick == null)
				throw new Exception("no Move stick (it is in the game)");
			// The stick moves by a fraction of its radius in screen space, where y points up; for
			// example, y = 1 with radius 100 moves the finger from the stick's centre at screen
			// (190, 170) to (190, 270).
			Vector2 start = ToScreen(stick.rect.center);
			EngineHost.TouchBegin(0, start);
			EngineHost.Step();
			EngineHost.TouchMove(0, start + new Vector2(x, y) * stick.radius);
			// The push is held at least 0.05 s, even when zero seconds are asked for.
			EngineHost.Run(Mathf.Max(seconds, 0.05f));
			EngineHost.TouchEnd(0);
			EngineHost.Step();
		}

		// A swipe over six frames from a point of the look area that no button covers.
		static void Drag(float dx, float dy)
		{
			// On 1280 x 720 the swipe starts at screen (960, 396), which is GUI point (960, 324).
			Vector2 p = new Vector2(Screen.width * 0.75f, Screen.height * 0.55f);
			EngineHost.TouchBegin(0, p);
			EngineHost.Step();
			for (int i = 1; i <= 6; i++)
			{
				// Each of the six frames adds one sixth of the offset, so a dx of 60 moves the
				// finger 10 pixels a frame.
				EngineHost.TouchMove(0, p + new Vector2(dx, dy) * (i / 6f));
				EngineHost.Step();
			}
			EngineHost.TouchEnd(0);
			EngineHost.Step();
		}

		static string R(Rect r)
		{
			// Formats a rect as "x,y wxh" with each value rounded to a whole number.
			return string.Format(CultureInfo.InvariantCulture, "{0:0},{1:0} {2:0}x{3:0}", r.x, r.y, r.width, r.height);
		}

		static void Print()
		{
			StringBuilder s = new StringBuilder();
			s.AppendFormat(CultureInfo.InvariantCulture, "== {0} t={1:0.0}s ==\n", Application.loadedLevelName, Time.time);
			foreach (GuiControl c in EngineHost.Controls)
			{
				string text = Flat(c.text);
				// Text longer than 70 characters is cut to 67 and ends in "...", so it is never
				// longer than 70.
				if (text.Length > 70)
					text = text.Substring(0, 67) + "...";
				s.Append("  ").Append(c.kind).Append(text.Length > 0 ? " \"" + text + "\"" : "").Append(" @").Append(R(c.rect)).Append(c.kind == "Toggle" ? (c.on ? " on" : " off") : "").Append(c.enabled ? "" : " (off)").Append('\n');
			}

			// The touch plugin's stick and buttons that are on.
			GameObject move = GameObject.Find("Move");
			// The Move stick exists only in the game scene, so the touch-control line appears only
			// there.
			if (move != null)
			{
				List<string> on = new List<string>();
				if (move.GetComponent<EasyJoystick>().enable)
					on.Add("Move");
				foreach (string b in Scenes.Buttons)
				{
					GameObject go = GameObject.Find(b);
					if (go != null && go.GetComponent<EasyButton>().enable)
						on.Add(b);
				}
				s.Append("  touch controls on: ").Append(on.Count > 0 ? string.Join(" ", on) : "none").Append('\n');
			}

			// What the 3D view shows of the local player.
			PlayerManager me = PlayerManager.me;
			if (me != null)
			{
				Vector3 pos = me.transform.position;
				// localEulerAngles.x runs from 0 to 360; DeltaAngle maps it into -180 to 180, and
				// the negation makes looking up positive, so 350 prints as pitch 10.
				float pitch = -Mathf.DeltaAngle(0f, me.cam.transform.localEulerAngles.x);
				s.AppendFormat(CultureInfo.InvariantCulture, "  player: {0} team {1} at {2:0.0},{3:0.0},{4:0.0} heading {5:0} pitch {6:0}, health {7}, item {8}",
					me.multiplayerState, me.playerTeam, pos.x, pos.y, pos.z, me.transform.eulerAngles.y,
					Mathf.Abs(pitch) < 0.5f ? 0f : pitch, me.health, InventoryManager.me != null ? InventoryManager.me.selectedItem.ToString() : "-");
				Vector3i hit, before;
				// A block is reported only while the player is alive and the ray from the screen
				// centre hits one within 3 units.
				if (me.multiplayerState == MultiplayerState.Alive && MapRayIntersection.Raycast(Map.instance, new Ray(DGUI.ScreenCenterToWorld(me.cam), me.cam.transform.forward), 3f, out hit, out before))
				{
					Block b = Map.instance.GetBlock(hit).block;
					s.AppendFormat(", looks at {0} {1},{2},{3}", b != null ? b.name : "?", hit.x, hit.y, hit.z);
				}
				s.Append('\n');
			}

			List<string> log = EngineHost.TakeLog();
			for (; sent < PhotonHost.Sent.Count; sent++)
				if (PhotonHost.Sent[sent].method != "OnPhotonSerializeView")
					log.Add("net: " + PhotonHost.Sent[sent]);
			// Runs of equal lines next to each other are printed once with a count, so a, a, a, b
			// prints "a (x3)" and then "b".
			for (int i = 0; i < log.Count; )
			{
				int n = 1;
				while (i + n < log.Count && log[i + n] == log[i])
					n++;
				s.Append("  | ").Append(log[i]).Append(n > 1 ? " (x" + n + ")" : "").Append('\n');
				i += n;
			}
			Console.Write(s.ToString());
		}
	}
}
