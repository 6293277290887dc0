using UnityEngine;

namespace Example
{
	public static partial class Scenes
	{
		// The on-screen controls for a 1280 x 720 phone (GUI rects, y from the top): the stick bottom left, the action
		// buttons bottom right, the siege aim arrows bottom centre, boost under the hotbar, talk top left of centre.
		// Background (on while a siege weapon is used) covers the screen.
		public static readonly string[] Buttons = { "Jump", "Action", "AlterAction", "Up", "Down", "Left", "Right", "Background", "Talk", "Dismount", "Boost" };

		static readonly Rect[] buttonRects =
		{
			new Rect(1130f, 570f, 120f, 120f),
			new Rect(990f, 570f, 120f, 120f),
			new Rect(1130f, 430f, 120f, 120f),
			new Rect(520f, 470f, 100f, 100f),
			new Rect(520f, 600f, 100f, 100f),
			new Rect(410f, 535f, 100f, 100f),
			new Rect(630f, 535f, 100f, 100f),
			new Rect(0f, 0f, 1280f, 720f),
			new Rect(380f, 10f, 120f, 60f),
			new Rect(990f, 430f, 120f, 120f),
			new Rect(1160f, 90f, 100f, 100f)
		};

		static void Game()
		{
			Make("EasyTouch").AddComponent<EasyTouch>();
			EasyJoystick stick = Make("Move").AddComponent<EasyJoystick>();
			stick.rect = new Rect(40f, 400f, 300f, 300f);
			stick.radius = 100f;
			for (int i = 0; i < Buttons.Length; i++)
				Make(Buttons[i]).AddComponent<EasyButton>().rect = buttonRects[i];

			GameAudio();

			GameObject log = Make("GameLogManager");
			log.AddComponent<GameLogManager>().skin = skin;

			GameObject go = Make("GameManager");
			AudioSource ambient = Sound(go, Clip("ambient", 60f), true);
			ambient.playOnAwake = true;
			GameManager g = go.AddComponent<GameManager>();
			g.skin = skin;
			g.redTeamTexture = Tex("red_team");
			g.blueTeamTexture = Tex("blue_team");
			g.winClip = Clip("win", 2f);
			g.gameOverClip = Clip("game_over", 2f);
		}
	}
}
