using System;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

// Online play on the networking stand-in's server: the lobby and its rooms, loading and the late join, teams, and
// disconnects. Other players and their rooms come through PhotonHost.
public static class Lobby
{
	// From the consent page to the room list of a game type ("CAPTURE THE FLAG", "DEATH MATCH" ...), at a user's pace
	// (the list is built a second after start).
	public static void Open(string mode)
	{
		Phone.Do("click Allow", "click START GAME", "click ONLINE BATTLES", "wait 1", "click " + mode);
	}

	// A fresh phone in a room it created on map 9 (the list's first Create row): this client is the master.
	public static void Create(string mode)
	{
		Phone.Boot();
		Open(mode);
		Phone.Do("click Create");
		Assert.True(PhotonNetwork.isMasterClient);
	}

	// The lobby properties a room made by another client has.
	public static Hashtable Props(GameType type, int level)
	{
		return new Hashtable { { "level", level }, { "wave", 1 }, { "type", type }, { "lobbytime", 1L } };
	}

	// Another player joins and sets his properties as his client does.
	public static PhotonPlayer Join(string name, Team team, int kills = 0)
	{
		PhotonPlayer p = PhotonHost.AddRemotePlayer(name);
		p.SetCustomProperties(new Hashtable { { "GodMode", false }, { "state", true }, { "team", (byte)team }, { "killCount", kills }, { "deathCount", 0 } });
		return p;
	}

	// His player as this client sees it (not mine).
	public static PhotonView Avatar(PhotonPlayer p)
	{
		return PhotonHost.AddRemoteAvatar(p, "CastleWarsPlayer", new Vector3(32f, 20f, 32f), Quaternion.identity).GetComponent<PhotonView>();
	}

	public static PhotonHost.Message LastSent(string method)
	{
		return PhotonHost.Sent.LastOrDefault(m => m.method == method);
	}

	public static GuiControl TeamButton(bool red)
	{
		return EngineHost.Controls.Where(c => c.kind == "Button" && c.text == "" && c.rect.height > 300f).OrderBy(c => red ? c.rect.x : -c.rect.x).First();
	}
}

public class OnlineTests
{
	[Theory]
	[InlineData("CAPTURE THE FLAG", GameType.CaptureTheFlag, 16)]
	[InlineData("HEROES DEATH MATCH", GameType.HeroDeathmatch, 10)]
	public void CreateOpensARoomOfTheTypeAndMapAndLoadsIt(string mode, GameType type, int maxPlayers)
	{
		Phone.Boot();
		Lobby.Open(mode);
		Assert.Equal(type.ToString(), PhotonNetwork.lobby.Name);
		Phone.Do("click Create");
		Room room = PhotonNetwork.room;
		Assert.Equal(type, (GameType)room.customProperties["type"]);
		Assert.Equal(9, room.customProperties["level"]);
		Assert.Equal(maxPlayers, room.maxPlayers);
		Assert.IsType<long>(room.customProperties["lobbytime"]);
		Assert.IsType<long>(room.customProperties["starttime"]);
		Assert.Equal(type == GameType.HeroDeathmatch, (bool)PhotonNetwork.player.customProperties["GodMode"]);
		Assert.Equal("Level9", Application.loadedLevelName);
		Assert.Equal(type, GameManager.me.gameType);
		Assert.Equal(type == GameType.HeroDeathmatch, Constants.InGodMode);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void RoomListShowsTheLobbysValidRoomsWithFreeSeatsAndJoins()
	{
		Phone.Boot();
		PhotonHost.AddRoom("Castle A", Lobby.Props(GameType.CaptureTheFlag, 3), "CaptureTheFlag", 1, 16);
		Hashtable broken = Lobby.Props(GameType.CaptureTheFlag, 3);
		broken.Remove("lobbytime");
		PhotonHost.AddRoom("Broken", broken, "CaptureTheFlag", 1, 16);
		PhotonHost.AddRoom("Packed", Lobby.Props(GameType.CaptureTheFlag, 3), "CaptureTheFlag", 4, 4);
		PhotonHost.AddRoom("Elsewhere", Lobby.Props(GameType.Deathmatch, 3), "Deathmatch", 1, 16);
		Lobby.Open("CAPTURE THE FLAG");
		Assert.True(Phone.Shows("Castle A"));
		Assert.True(Phone.Shows("Pine Forest"));
		Assert.True(Phone.Shows("1/16"));
		Assert.True(Phone.Shows("10:15"));
		EngineHost.FrameTime = 1f;
		Phone.Do("wait 100");
		Assert.True(Phone.Shows("08:35"));
		EngineHost.FrameTime = 1f / 30f;
		Assert.False(Phone.Shows("Broken") || Phone.Shows("Packed") || Phone.Shows("Elsewhere"));
		Phone.Do("click Join");
		Assert.Equal("Castle A", PhotonNetwork.room.name);
		Assert.Equal(3, PlayerPrefs.GetInt("LevelToBeLoaded"));
		Assert.Equal("Level3", Application.loadedLevelName);
		Assert.Empty(EngineHost.Exceptions);
	}

	// A closed room (or one full by now) can't be joined, nor a room made under a name already taken.
	[Theory]
	[InlineData("Join")]
	[InlineData("Create")]
	public void AClosedRoomOrATakenNameShowsTheJoinFailedPage(string button)
	{
		Phone.Boot();
		PhotonHost.AddRoom("Shut", Lobby.Props(GameType.CaptureTheFlag, 2), "CaptureTheFlag", 2, 16, false);
		Lobby.Open("CAPTURE THE FLAG");
		if (button == "Create")
		{
			GuiControl create = Phone.Control("Create");
			string name = EngineHost.Controls.First(c => c.kind == "Label" && c.text.StartsWith("Room ") && Mathf.Abs(c.rect.center.y - create.rect.center.y) < 10f).text;
			PhotonHost.AddRoom(name, Lobby.Props(GameType.Deathmatch, 0), "Deathmatch", 1, 16);
		}
		Phone.Do("click " + button);
		Assert.Equal(1, PhotonNetwork.countOfRooms - (button == "Create" ? 1 : 0));
		Assert.Null(PhotonNetwork.room);
		Assert.True(Phone.Shows("ROOM IS FULL OR CLOSED. PLEASE TRY ANOTHER ROOM."));
		Phone.Do("click OK");
		Assert.True(Phone.Shows("Shut"));
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void AFailedConnectionShowsTheFailurePage()
	{
		Phone.Boot();
		PhotonHost.ConnectionFails = true;
		Phone.Do("click Allow", "click START GAME", "click ONLINE BATTLES");
		Assert.False(PhotonNetwork.connected);
		Assert.True(Phone.Shows("CONNECTION FAILED!\n\nCHECK YOUR INTERNET CONNECTION."));
		Phone.Do("click GO BACK");
		Assert.True(Phone.Shows("START GAME"));
		Assert.Empty(EngineHost.Exceptions);
	}

	// The phone's back key and the BACK buttons step back the same way: room list, game types, menu (disconnected).
	[Theory]
	[InlineData("key Escape")]
	[InlineData("click BACK")]
	public void BackLeavesTheRoomListThenTheServer(string back)
	{
		Phone.Boot();
		Lobby.Open("DEATH MATCH");
		Assert.True(Phone.Shows("Create"));
		Phone.Do(back);
		Assert.True(Phone.Shows("DEATH\nMATCH"));
		Assert.True(PhotonNetwork.connected);
		Phone.Do(back);
		Assert.False(PhotonNetwork.connected);
		Assert.True(Phone.Shows("START GAME"));
		Assert.Empty(EngineHost.Exceptions);
	}

	// The name is edited in the room list; Join or Create makes a blank or short one readable.
	[Theory]
	[InlineData("ab", "##ab##")]
	[InlineData("", "NO NAME")]
	public void EditedNameIsSavedAndMadeReadableOnCreate(string typed, string saved)
	{
		Phone.Boot();
		Lobby.Open("CAPTURE THE FLAG");
		Phone.Do("click ...");
		for (int i = PlayerPrefs.GetString("PlayerName").Length; i > 0; i--)
			Phone.Do("key Backspace");
		if (typed.Length > 0)
			Phone.Do("type " + typed);
		Phone.Do("key Return");
		Assert.Equal(typed, PlayerPrefs.GetString("PlayerName"));
		Assert.Equal(typed, PhotonNetwork.player.name);
		Assert.False(EngineHost.Controls.Any(c => c.kind == "TextField"));
		Phone.Do("click Create");
		Assert.Equal(saved, PlayerPrefs.GetString("PlayerName"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void LoadingImportsTheChosenMapFileLightsItAndStartsTheGame()
	{
		Phone.Boot();
		Phone.Do("click Allow", "click START GAME", "click OFFLINE EXPLORER", "click High Cliffs");
		Assert.Equal(new[] { "scene: Menu", "scene: Loading", "scene: Level7", "scene: Game" }, EngineHost.Log.Where(l => l.StartsWith("scene: ")));
		// Cells of the map file: the unbreakable floor, the open ground's grass, a pool of water.
		Map map = Map.instance;
		Assert.Equal(new[] { 64, 32, 64 }, new[] { map.SizeX, map.SizeY, map.SizeZ });
		Assert.Equal("Unbreakable", map.GetBlock(new Vector3i(0, 0, 0)).block.name);
		Assert.Equal("Grass", map.GetBlock(new Vector3i(0, 8, 0)).block.name);
		Assert.Equal("Water", map.GetBlock(new Vector3i(39, 8, 53)).block.name);
		// Sunlight: the open ground is lit down to its grass, the ground under a tree's leaves is in shade, water lets it through.
		Assert.Equal(8, SunLightmap.instance.GetHeight(0, 0));
		Assert.Equal(15, SunLightmap.instance.GetHeight(7, 58));
		Assert.Equal(5, SunLightmap.instance.GetHeight(39, 53));
		Assert.Equal(MultiplayerState.Spectating, PlayerManager.me.multiplayerState);
		Assert.Equal(MapState.Playing, GameManager.me.mapState);
		Assert.Equal(GameState.TeamSelection, GameManager.me.gameState);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Both sides of a late join: the master answers with its map changes, and the joiner's map takes them.
	[Fact]
	public void ALateJoinerGetsTheMapChangesMadeSoFar()
	{
		Lobby.Create("CAPTURE THE FLAG");
		PhotonPlayer digger = Lobby.Join("Digger", Team.Blue);
		PhotonView diggerView = Lobby.Avatar(digger);
		Vector3i hit = new Vector3i(30, Map.instance.GetMaxY(30, 30), 30);
		PhotonHost.DeliverRPC(digger, diggerView, "ApplyDamageRPC", hit.x, hit.y, hit.z, (byte)ProjectileAmmoType.CatapultAmmo);
		PhotonHost.DeliverRPC(digger, diggerView, "PlaceBlockRPC", 20, 25, 20, Map.instance.GetBlock(new Vector3i(hit.x, hit.y - 3, hit.z)).blockID, (byte)0);
		PhotonPlayer late = Lobby.Join("Late", Team.None);
		PhotonHost.DeliverRPC(late, Lobby.Avatar(late), "SendPlayerMapDataRPC", late.ID);
		PhotonHost.Message reply = Lobby.LastSent("ReceiveMapDataRPC");
		Assert.Same(late, reply.target);
		Vector3[] index = (Vector3[])reply.args[0];
		Assert.Contains(new Vector3(20f, 25f, 20f), index);
		Assert.Contains((Vector3)hit, index);
		Assert.Equal(Map.instance.SerializeModificationsIndex(), index);
		Assert.Equal(Map.instance.SerializeModificationsID(), reply.args[1]);
		Assert.Equal(Map.instance.SerializeModificationsEnergy(), reply.args[2]);
		Assert.Equal(Map.instance.SerializeModificationsDirection(), reply.args[3]);
		DataBlock[] masters = index.Select(v => Map.instance.GetBlock(new Vector3i((int)v.x, (int)v.y, (int)v.z))).ToArray();
		Assert.Empty(EngineHost.Exceptions);

		Phone.Boot();
		Hashtable props = Lobby.Props(GameType.CaptureTheFlag, 9);
		props["mapStartTime"] = 0f;
		props["playStartTime"] = 0f;
		PhotonHost.AddRoom("Battle", props, "CaptureTheFlag", 1, 16);
		Lobby.Open("CAPTURE THE FLAG");
		Phone.Do("click Join");
		PhotonPlayer master = PhotonPlayer.Find(1);
		master.customProperties["GodMode"] = false;
		Assert.Equal(MapState.WaitingForState, GameManager.me.mapState);
		Assert.True(Phone.Shows("GETTING ROOM INFO.\nPLEASE WAIT."));
		Assert.Equal(PhotonNetwork.player.ID, Lobby.LastSent("SendPlayerMapDataRPC").args[0]);
		Assert.Equal(PhotonTargets.MasterClient, Lobby.LastSent("SetMapStateOnPlayerRPC").target);
		PhotonView masterView = Lobby.Avatar(master);
		Assert.NotEqual(masters[Array.IndexOf(index, (Vector3)hit)].blockID, Map.instance.GetBlock(hit).blockID);
		PhotonHost.DeliverRPC(master, masterView, "ReceiveMapDataRPC", reply.args);
		Assert.True((bool)PhotonNetwork.player.customProperties["state"]);
		for (int i = 0; i < index.Length; i++)
		{
			DataBlock b = Map.instance.GetBlock(new Vector3i((int)index[i].x, (int)index[i].y, (int)index[i].z));
			Assert.Equal(masters[i].blockID, b.blockID);
			Assert.Equal(masters[i].energy, b.energy);
		}

		// Sent again (a new master answers), the mounts take its riders: none, or one whose warrior isn't here.
		PhotonPlayer walker = PhotonHost.AddRemotePlayer("Walker", new Hashtable { { "GodMode", false } });
		HorseManager horse = GameObject.Find("Horse").GetComponent<HorseManager>();
		DragonManager dragon = GameObject.Find("Dragon").GetComponent<DragonManager>();
		GiantManager giant = GameObject.Find("Giant").GetComponent<GiantManager>();
		foreach (int owner in new[] { master.ID, 0, master.ID, walker.ID })
		{
			object[] args = (object[])reply.args.Clone();
			foreach (int i in new[] { 5, 8, 10 })
				args[i] = ((int[])args[i]).Select(o => owner).ToArray();
			PhotonHost.DeliverRPC(master, masterView, "ReceiveMapDataRPC", args);
			Assert.All(new[] { horse.IsMounted, dragon.IsMounted, giant.IsMounted }, m => Assert.Equal(owner == master.ID, m));
		}
		PhotonHost.DeliverRPC(master, masterView, "SetMapStateRPC", (int)MapState.Playing);
		Phone.Do("wait 0.2");
		Assert.Equal(MapState.Playing, GameManager.me.mapState);
		Assert.NotNull(Lobby.TeamButton(true));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Theory]
	[InlineData(true, "RedSpawnPosition")]
	[InlineData(false, "BlueSpawnPosition")]
	public void TheTeamPickedSpawnsAtItsSpawnPoint(bool red, string spawnTag)
	{
		Phone.Boot();
		Phone.PlayOffline(9, red);
		Assert.Equal(red ? Team.Red : Team.Blue, PlayerManager.me.playerTeam);
		Assert.Equal(MultiplayerState.Alive, PlayerManager.me.multiplayerState);
		Vector3 at = PlayerManager.me.transform.position;
		Assert.Contains(GameObject.FindGameObjectsWithTag(spawnTag), s => Mathf.Abs(s.transform.position.x - at.x) + Mathf.Abs(s.transform.position.z - at.z) < 0.5f);
		Assert.True(GameObject.Find("Move").GetComponent<EasyJoystick>().enable);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Online a team's button is greyed when the team is full (half the room) or two ahead of the other.
	[Theory]
	[InlineData(8, 7)]
	[InlineData(0, 2)]
	public void AFullOrUnbalancedTeamIsGreyedOnline(int reds, int blues)
	{
		Lobby.Create("TEAM DEATH MATCH");
		for (int i = 0; i < reds + blues; i++)
			Lobby.Join("P" + i, i < reds ? Team.Red : Team.Blue);
		Phone.Do("wait 0.2");
		bool redFull = reds > blues;
		Assert.Equal(!redFull, Lobby.TeamButton(true).enabled);
		Assert.Equal(redFull, Lobby.TeamButton(false).enabled);
		Assert.True(Phone.Shows(reds + "/8"));
		Phone.Click(Lobby.TeamButton(redFull));
		Assert.Equal(Team.None, PlayerManager.me.playerTeam);
		Phone.Click(Lobby.TeamButton(!redFull));
		Assert.Equal(redFull ? Team.Blue : Team.Red, PlayerManager.me.playerTeam);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The master spawns when the map starts, a joiner when the master's state comes.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void DeathmatchSpawnsWithoutATeam(bool joiner)
	{
		if (joiner)
		{
			Phone.Boot();
			Hashtable props = Lobby.Props(GameType.Deathmatch, 4);
			props["mapStartTime"] = 0f;
			PhotonHost.AddRoom("Brawl", props, "Deathmatch", 3, 16);
			Lobby.Open("DEATH MATCH");
			Phone.Do("click Join");
			Assert.Equal(MultiplayerState.Spectating, PlayerManager.me.multiplayerState);
			PhotonHost.DeliverRPC(PhotonPlayer.Find(1), PlayerManager.me.GetComponent<PhotonView>(), "SetMapStateRPC", (int)MapState.Starting);
			Phone.Do("wait 0.2");
		}
		else
			Lobby.Create("DEATH MATCH");
		Assert.Equal(MultiplayerState.Alive, PlayerManager.me.multiplayerState);
		Assert.Equal(Team.None, PlayerManager.me.playerTeam);
		Assert.Equal(GameState.Resuming, GameManager.me.gameState);
		Assert.Equal(MapState.Starting, GameManager.me.mapState);
		Assert.False(EngineHost.Controls.Any(c => c.kind == "Button" && c.rect.height > 300f));
		Assert.Empty(EngineHost.Exceptions);
	}

	// Leaving the app online disconnects and returns to the menu, but not while an ad covers the game.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void LeavingTheAppOnlineReturnsToTheMenuUnlessAnAdIsShown(bool duringAd)
	{
		Lobby.Create("CAPTURE THE FLAG");
		Phone.Do("click 491 342");
		try
		{
			AdsHost.Hold = duringAd;
			if (duringAd)
			{
				Phone.Do("tap Boost");
				Assert.True(AdsHost.Showing);
				Assert.True(PhotonNetwork.isMasterClient);
			}
			EngineHost.ApplicationPause(true);
			Phone.Do("wait 0.2");
			Assert.Equal(duringAd, PhotonNetwork.connected);
			Assert.Equal(duringAd ? "Level9" : "Menu", Application.loadedLevelName);
		}
		finally
		{
			AdsHost.Hold = false;
			AdsHost.Close();
		}
		EngineHost.ApplicationPause(false);
		Phone.Do("wait 0.2");
		Assert.Equal(!duringAd, Phone.Shows("START GAME"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void APlayerWhoLeavesFreesHisMountsAndSiegeWeapons()
	{
		Lobby.Create("CAPTURE THE FLAG");
		PhotonPlayer rider = Lobby.Join("Rider", Team.Blue);
		PhotonView riderView = Lobby.Avatar(rider);
		SiegeWeaponManager ballista = GameObject.Find("SiegeWeapon-1").GetComponent<SiegeWeaponManager>();
		HorseManager horse = GameObject.Find("Horse").GetComponent<HorseManager>();
		DragonManager dragon = GameObject.Find("Dragon").GetComponent<DragonManager>();
		GiantManager giant = GameObject.Find("Giant").GetComponent<GiantManager>();
		PhotonHost.DeliverRPC(rider, ballista.GetComponent<PhotonView>(), "MountSiegeWeaponRPC", rider.ID);
		foreach (Component mount in new Component[] { horse, dragon, giant })
			PhotonHost.DeliverRPC(rider, mount.GetComponent<PhotonView>(), "MountRPC", rider.ID, riderView.viewID);
		Phone.Do("wait 0.2");
		Assert.True(ballista.IsMounted() && horse.IsMounted && dragon.IsMounted && giant.IsMounted);
		PhotonHost.RemoveRemotePlayer(rider);
		Phone.Do("wait 0.2");
		Assert.False(ballista.IsMounted() || horse.IsMounted || dragon.IsMounted || giant.IsMounted);
		Assert.Equal(0, horse.ownerId + dragon.ownerId + giant.ownerId);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Before an ad the master hands mastership to another active player (not one away at an ad himself) and marks
	// itself away until the ad closes; the audio pause it had before the ad is back after it.
	[Fact]
	public void TheHostHandsMastershipOverBeforeAnAd()
	{
		Lobby.Create("CAPTURE THE FLAG");
		Lobby.Join("Other", Team.Blue);
		Lobby.Join("Away", Team.Red).SetCustomProperties(new Hashtable { { "state", false } });
		Phone.Do("click 491 342");
		AudioListener.pause = true;
		Phone.Do("tap Boost");
		Assert.False(PhotonNetwork.isMasterClient);
		Assert.True(Phone.Logged("debug: New Master Client Set Manually As: Other"));
		Assert.True(System.Threading.SpinWait.SpinUntil(() => Phone.Logged("debug: Background Thread Abort"), 2000));
		Assert.True((bool)PhotonNetwork.player.customProperties["state"]);
		Assert.True(AudioListener.pause);
		Assert.Equal(120, PlayerManager.me.health);
		Assert.Empty(EngineHost.Exceptions);
	}
}
