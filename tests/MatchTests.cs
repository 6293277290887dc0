/*
 * Plays whole matches and menu screens through simulated phone input to check the rules around the
 * fighting: the master's countdown and time limit with each mode's winner, pause and exit
 * confirmation, the team-change cooldown, the rewarded boost, the periodic tired prompt and the
 * scrolling game log. Most tests turn to long waits, some with a frame time set larger, and check
 * state through GameManager, PlayerManager, saved prefs and the shown text. ControlsOn and GameLog
 * read the screen in the same way for all tests.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The match around the play: countdown, timer and end, pause and team change, boost, rest break, game log.
public class MatchTests
{
	/// <summary>
	/// The Move joystick's enable flag stands for whether play input is on; pause, the tired prompt
	/// and the match end turn it off.
	/// </summary>
	static bool ControlsOn()
	{
		return GameObject.Find("Move").GetComponent<EasyJoystick>().enable;
	}

	static string GameLog()
	{
		// The game log is the label placed at 640,108; it is found by that position alone.
		return EngineHost.Controls.First(c => c.kind == "Label" && c.rect.x == 640f && c.rect.y == 108f).text;
	}

	// Online the master counts 15 s down and plays 600 s; at the end the winner goes by the mode: the blue flag not
	// taken in capture the flag, the team kills in team deathmatch, the one top killer in deathmatch (ties: nobody).
	[Theory]
	[InlineData("CAPTURE THE FLAG", 0, 0, "BLUE WINS!")]
	[InlineData("TEAM DEATH MATCH", 2, 1, "RED WINS!")]
	[InlineData("TEAM DEATH MATCH", 1, 1, null)]
	[InlineData("DEATH MATCH", 3, 1, "WINS: Top")]
	[InlineData("DEATH MATCH", 2, 2, null)]
	public void TheMatchEndsAtItsTimeWithTheWinnerOfItsMode(string mode, int topKills, int otherKills, string banner)
	{
		Lobby.Create(mode);
		// Only plain deathmatch plays without teams; the other two modes put Top on red and Other
		// on blue.
		bool teams = mode != "DEATH MATCH";
		Lobby.Join("Top", teams ? Team.Red : Team.None, topKills);
		Lobby.Join("Other", teams ? Team.Blue : Team.None, otherKills);
		// In the team modes a click at 491,342 comes before the countdown is shown.
		if (teams)
			Phone.Do("click 491 342");
		Assert.True(Phone.Shows("00:15"));
		Assert.Equal(MapState.Starting, GameManager.me.mapState);
		// Fifteen seconds of countdown take the map from Starting to Playing, and the master sends
		// the new state.
		Phone.Do("wait 15");
		Assert.Equal(MapState.Playing, GameManager.me.mapState);
		Assert.Equal((int)MapState.Playing, Lobby.LastSent("SetMapStateRPC").args[0]);
		Assert.True(Phone.Shows("10:00"));
		// Frames of one second from here on keep the long waits short.
		EngineHost.FrameTime = 1f;
		// 590 s of play is still inside the 600, and 12 more pass it.
		Phone.Do("wait 590");
		Assert.Equal(MapState.Playing, GameManager.me.mapState);
		Phone.Do("wait 12");
		Assert.Equal(MapState.End, GameManager.me.mapState);
		// The winner is red or blue by the banner, and None for deathmatch and for ties.
		Assert.Equal(banner == "RED WINS!" ? Team.Red : banner == "BLUE WINS!" ? Team.Blue : Team.None, GameManager.me.winner);
		object[] end = Lobby.LastSent("EndGameRPC").args;
		// The second argument of the end message is the winning player's ID in deathmatch and 0 in
		// all other rows.
		Assert.Equal(banner == "WINS: Top" ? PhotonNetwork.playerList.First(p => p.name == "Top").ID : 0, end[1]);
		string[] banners = { "RED WINS!", "BLUE WINS!", "WINS: Top", "WINS: Other" };
		// Exactly the expected banner shows and no other; in the tie rows none shows.
		Assert.Equal(banners.Where(b => b == banner), banners.Where(Phone.Shows));
		Assert.False(ControlsOn());
		// Leaving from the end screen loads the menu and drops the connection.
		Phone.Do("click MAIN MENU");
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.False(PhotonNetwork.connected);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void PauseShowsTheScoresAndResumesOrLeavesOnlyAfterConfirmation()
	{
		Phone.Boot();
		Phone.PlayOffline();
		// Escape pauses and shows the scores with the team change; a second Escape only goes to
		// Resuming.
		Phone.Do("key Escape");
		Assert.Equal(GameState.Paused, GameManager.me.gameState);
		Assert.True(Phone.Shows("RED") && Phone.Shows("CHANGE TEAM"));
		Assert.False(ControlsOn());
		Phone.Do("key Escape");
		Assert.Equal(GameState.Resuming, GameManager.me.gameState);
		// A click at 32,32 pauses as Escape does.
		Phone.Do("click 32 32");
		Assert.Equal(GameState.Paused, GameManager.me.gameState);
		Phone.Do("click RESUME");
		Assert.Equal(GameState.Resuming, GameManager.me.gameState);
		Assert.True(ControlsOn());
		// MAIN MENU only asks; NO stays in Level9 and YES leaves to the menu.
		Phone.Do("click 32 32", "click MAIN MENU");
		Assert.True(Phone.Shows("Are you sure you want to exit?"));
		Phone.Do("click NO");
		Assert.False(Phone.Shows("Are you sure you want to exit?"));
		Assert.Equal("Level9", Application.loadedLevelName);
		Phone.Do("click MAIN MENU", "click YES");
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.True(Phone.Shows("START GAME"));
		Assert.Empty(EngineHost.Exceptions);
	}

	// Online the team can change 20 s after the last change at the earliest; offline at any time. The change kills.
	[Theory]
	[InlineData(true, 5, false)]
	[InlineData(true, 21, true)]
	[InlineData(false, 0, true)]
	public void ChangeTeamWaitsTwentySecondsOnline(bool online, int wait, bool allowed)
	{
		if (online)
			Play.Online();
		else
			Play.Offline();
		// Waits the row's seconds after the start, then opens the pause screen and asks for a team
		// change.
		Phone.Do("wait " + wait, "key Escape", "click CHANGE TEAM");
		Assert.Equal(!allowed, Phone.Shows("You can't switch teams this quickly"));
		if (!allowed)
		{
			// Refused: after OK and RESUME the player is still red and alive.
			Phone.Do("click OK", "click RESUME");
			Assert.Equal(Team.Red, PlayerManager.me.playerTeam);
			Assert.Equal(MultiplayerState.Alive, PlayerManager.me.multiplayerState);
		}
		else
		{
			// Allowed: the click at 789,342 picks blue, and the change kills the player.
			Phone.Do("click 789 342");
			Assert.Equal(Team.Blue, PlayerManager.me.playerTeam);
			Assert.Equal(MultiplayerState.Dead, PlayerManager.me.multiplayerState);
		}
		Assert.Empty(EngineHost.Exceptions);
	}

	// The reward raises health, and offline also jump and damage, for 180 s.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TheBoostAdBoostsForThreeMinutes(bool online)
	{
		if (online)
			Play.Online();
		else
			Play.Offline();
		// Health is 40 before the reward and 120 after, in both modes.
		Assert.Equal(40, PlayerManager.me.health);
		Phone.Do("tap Boost");
		Assert.True(Phone.Logged("ad: rewarded shown"));
		Assert.Equal(120, PlayerManager.me.health);
		// Online the boost leaves jump at 3 and pickaxe damage at 5; offline they become 20 and
		// 255.
		Assert.Equal(online ? 3 : 20, Constants.JumpHeight);
		Assert.Equal(online ? 5 : 255, Constants.PickaxeDamagePerHit);
		Assert.True(Phone.Shows("BOOSTED"));
		Assert.False(GameObject.Find("Boost").GetComponent<EasyButton>().enable);
		EngineHost.FrameTime = 0.5f;
		// At 176 s the label reads WAIT...; at 180 s the boost is gone and jump and pickaxe are
		// back at 3 and 5, whichever mode raised them.
		Phone.Do("wait 176");
		Assert.True(Phone.Shows("WAIT..."));
		Phone.Do("wait 4");
		Assert.False(Phone.Shows("WAIT...") || Phone.Shows("BOOSTED"));
		Assert.Equal(3, Constants.JumpHeight);
		Assert.Equal(5, Constants.PickaxeDamagePerHit);
		Assert.True(GameObject.Find("Boost").GetComponent<EasyButton>().enable);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Every 300 s the tired prompt stops play; CONTINUE shows the ad. Bought REMOVE ADS: no prompt.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void EveryFiveMinutesTheTiredPromptLeadsToAnAd(bool noAds)
	{
		Phone.Boot();
		if (noAds)
		{
			// Buying REMOVE ADS with the store set to pay before play starts.
			Phone.Do("click Allow", "click REMOVE ADS");
			UnityEngine.Purchasing.StandardPurchasingModule.TestPaysNextPurchase = true;
			Phone.Do("click BUY");
		}
		Phone.PlayOffline();
		EngineHost.FrameTime = 0.5f;
		// 290 s is still short of the 300; 305 s is past it.
		Phone.Do("wait 290");
		Assert.False(Phone.Shows("YOU ARE TIRED!"));
		Phone.Do("wait 15");
		Assert.Equal(!noAds, Phone.Shows("YOU ARE TIRED!"));
		// The prompt stops play, so the controls are off only when it shows.
		Assert.Equal(noAds, ControlsOn());
		if (!noAds)
		{
			Phone.Do("click CONTINUE");
			Assert.True(ControlsOn());
			Assert.False(Phone.Shows("YOU ARE TIRED!"));
		}
		// The interstitial is logged only after CONTINUE, never for a player who bought no ads.
		Assert.Equal(!noAds, Phone.Logged("ad: interstitial shown"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void GameLogTellsJoinsKillsAndLeavesAndDropsALineEveryTwoSeconds()
	{
		Lobby.Create("DEATH MATCH");
		PhotonView mine = PlayerManager.me.GetComponent<PhotonView>();
		PhotonPlayer bob = Lobby.Join("Bob", Team.None);
		Lobby.Avatar(bob);
		// A 200 damage hit from Bob kills this player, who then sends ConfirmKillRPC to Bob.
		PhotonHost.DeliverRPC(bob, mine, "ReceiveDamageRPC", bob, (byte)200, false);
		Assert.Same(bob, Lobby.LastSent("ConfirmKillRPC").target);
		// Bob's confirmation gives this player the kill.
		PhotonHost.DeliverRPC(bob, mine, "ConfirmKillRPC", bob);
		Assert.Equal(1, PhotonNetwork.player.customProperties["killCount"]);
		PhotonHost.RemoveRemotePlayer(bob);
		Phone.Do("wait 1");
		// After 1 s all four lines show; at 2.2 s the first is gone, at 4.2 s the second, one line
		// per 2 s.
		Assert.Equal("Bob is connected\nBob killed YOU\nYOU killed Bob\nBob is disconnected\n", GameLog());
		Phone.Do("wait 1.2");
		Assert.Equal("Bob killed YOU\nYOU killed Bob\nBob is disconnected\n", GameLog());
		Phone.Do("wait 2");
		Assert.Equal("YOU killed Bob\nBob is disconnected\n", GameLog());
		Assert.Empty(EngineHost.Exceptions);
	}
}
