/*
 * Helpers in Play start a game offline or as the online master, put the player on a column of the
 * map, and stand in other players whose avatars arrive through PhotonHost as RPCs and stream data.
 * The PlayTests facts then drive the phone with touch, stick and drag commands through Phone.Do
 * and read the player, map, inventory, flags and the messages sent. Play.Sent and Play.ShowsText
 * filter what EngineHost and PhotonHost recorded, so a test that clears PhotonHost.Sent or drains
 * the log first counts only what its own steps produced.
 */
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

// Starts of the playing jobs shared by the play, combat, mount and map tests.
public static class Play
{
	static PlayerManager Me
	{
		get { return PlayerManager.me; }
	}

	// The hotbar's six slots (GUI x of their centres on the 1280 wide screen): pickaxe, block, block window, sword, bow, mace.
	public static string Slot(int i)
	{
		// The x grows by 64 per slot from 928: slot 0 is at 928, slot 3 (sword) at 1120 and slot 5
		// (mace) at 1248, all on a row 32 down the screen.
		return "touch " + (928 + 64 * i) + " 32";
	}

	public static void Offline(bool red = true)
	{
		// Boots a fresh phone first, because PlayOffline starts from the consent page or the menu.
		Phone.Boot();
		Phone.PlayOffline(9, red);
	}

	// A room of the game type this phone creates on the server stand-in (it is the master), in the team picked
	// (deathmatch modes spawn at once without a team).
	public static void Online(bool red = true, string mode = "CAPTURE THE FLAG")
	{
		// Lobby.Create boots its own fresh phone, so Online has no Boot of its own; this phone
		// ends up as the master.
		Lobby.Create(mode);
		// Any mode whose name contains "DEATH" skips the team click; the two points are the same
		// red and blue pictures PlayOffline clicks.
		if (!mode.Contains("DEATH"))
			Phone.Do(red ? "click 491 342" : "click 789 342");
		Assert.Empty(EngineHost.Exceptions);
	}

	// Puts the player on the ground of the column at x, z, facing the heading, the camera level.
	public static void Stand(float x, float z, float heading)
	{
		// GetMaxY gives the top cell of the column, so +1 puts the feet on it: if the top block is
		// at y 8 the player stands at y 9.
		int y = Map.instance.GetMaxY(Mathf.FloorToInt(x), Mathf.FloorToInt(z)) + 1;
		Me.transform.position = new Vector3(x, y, z);
		Me.GetComponentInChildren<MouseLook>().CorrectLook(Me.transform);
		// The rotation is set after CorrectLook, so the heading passed is the body's final yaw.
		Me.transform.rotation = Quaternion.Euler(0f, heading, 0f);
		// A fifth of a second of frames lets the game take up the new position before the test
		// acts.
		EngineHost.Run(0.2f);
	}

	// Stands the player distance before the object's centre on x, facing it.
	public static void Before(GameObject target, float distance)
	{
		Vector3 p = target.transform.position;
		// A heading of 90 degrees faces +x, so standing distance units short of the target on x
		// faces it: at x 40 and distance 2 the player stands at x 38.
		Stand(p.x - distance, p.z, 90f);
	}

	// A player who joins the room, spawns his warrior at the position and takes the team (as the other players see it).
	public static GameObject Remote(string name, Team team, Vector3 at)
	{
		// The player joins with GodMode off; his team is set only after his avatar exists.
		PhotonPlayer p = PhotonHost.AddRemotePlayer(name, new Hashtable { { "GodMode", false } });
		GameObject avatar = PhotonHost.AddRemoteAvatar(p, "CastleWarsPlayer", at, Quaternion.identity);
		p.SetCustomProperties(new Hashtable { { "team", (byte)team } });
		PhotonView view = avatar.GetComponent<PhotonView>();
		PhotonHost.DeliverRPC(p, view, "SetCharacterWithPositionRPC", true, at.x, at.y, at.z);
		// One stream update gives the view a first synced state: the position, idle, sword in
		// hand.
		PhotonHost.DeliverStream(view, at, Quaternion.Euler(0f, -90f, 0f), (int)PlayerState.Idle, false, 0f, false, (byte)40, (byte)SelectableItem.Sword, false, false, false);
		// The frames apply the RPC and the stream before the avatar is returned.
		EngineHost.Run(0.1f);
		return avatar;
	}

	public static PhotonPlayer Owner(GameObject avatar)
	{
		return avatar.GetComponent<PhotonView>().owner;
	}

	public static List<PhotonHost.Message> Sent(string method)
	{
		// Where keeps send order, so callers can count messages or take Last() as the latest.
		return PhotonHost.Sent.Where(m => m.method == method).ToList();
	}

	public static bool ShowsText(string part)
	{
		// Unlike Phone.Shows this matches part of a text, and it skips controls with no text.
		return EngineHost.Controls.Any(c => c.text != null && c.text.Contains(part));
	}

	public static Block BlockAt(int x, int y, int z)
	{
		return Map.instance.GetBlock(new Vector3i(x, y, z)).block;
	}
}

public class PlayTests
{
	PlayerManager Me
	{
		get { return PlayerManager.me; }
	}

	[Fact]
	public void StickMovesDragLooksJumpJumps()
	{
		Play.Offline();
		Vector3 start = Me.transform.position;
		Vector3 forward = Me.transform.forward;
		// The log is drained here so the TakeLog after the stick move holds only sounds from
		// walking.
		EngineHost.TakeLog();
		Phone.Do("stick 0 1 0.5");
		// The dot product with the starting forward measures progress along the facing, not
		// sideways drift.
		Assert.True(Vector3.Dot(Me.transform.position - start, forward) > 1.5f);
		Assert.Contains(EngineHost.TakeLog(), l => l.StartsWith("sound: step"));

		float heading = Me.transform.eulerAngles.y;
		Phone.Do("drag 60 -30");
		Assert.InRange(Mathf.DeltaAngle(heading, Me.transform.eulerAngles.y), 30f, 90f);
		Assert.InRange(Mathf.DeltaAngle(0f, Me.cam.transform.localEulerAngles.x), 30f, 60f);

		float ground = Me.transform.position.y;
		Phone.Do("hold Jump 0.3");
		Assert.True(Me.transform.position.y > ground + 1.5f);
		Phone.Do("wait 1");
		// Compared to two decimals: after a second the jump has landed on the same ground.
		Assert.Equal(ground, Me.transform.position.y, 2);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void WalkingIntoThePondSwimsWithSoundsAndBubblesAndNoItemChange()
	{
		Play.Offline();
		// From this spot, walking east for a second reaches the pond.
		Play.Stand(30.5f, 10.5f, 90f);
		EngineHost.TakeLog();
		Phone.Do("stick 0 1 1", "wait 1");
		Assert.True(Me.characterMotorSwimming.IsInWater());
		Assert.Equal(PlayerState.Swim, Me.playerState);
		Assert.True(Me.twirl.enabled);
		Assert.Equal(0.5f, GameManager.me.ambient.pitch);
		Assert.Contains("sound: swim", EngineHost.Log);
		Assert.NotNull(GameObject.Find("Bubbles(Clone)"));
		// Slot 3 would pick the sword; in water the item stays the pickaxe.
		Phone.Do(Play.Slot(3));
		Assert.Equal(SelectableItem.Pickaxe, InventoryManager.me.selectedItem);

		// Jump held swims up out of the water.
		float y = Me.transform.position.y;
		Phone.Do("hold Jump 0.5");
		Assert.True(Me.transform.position.y > y + 1f);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void HotbarSlotsSelectTheItemsAndTheBlockWindowPicksABlock()
	{
		Play.Online();
		Phone.Do(Play.Slot(3));
		Assert.Equal(SelectableItem.Sword, InventoryManager.me.selectedItem);
		Assert.True(InventoryManager.me.sword.activeSelf);
		Phone.Do(Play.Slot(4));
		Assert.Equal(SelectableItem.BowArrow, InventoryManager.me.selectedItem);
		Assert.True(InventoryManager.me.bow.activeSelf);
		Assert.False(InventoryManager.me.sword.activeSelf);
		Phone.Do(Play.Slot(5));
		Assert.Equal(SelectableItem.Mace, InventoryManager.me.selectedItem);
		Assert.True(InventoryManager.me.mace.activeSelf);
		Phone.Do(Play.Slot(0));
		Assert.Equal(SelectableItem.Pickaxe, InventoryManager.me.selectedItem);
		Assert.True(InventoryManager.me.pickaxe.activeSelf);

		// A dug block is listed in the block window; picking it puts it in hand.
		Play.Stand(24.5f, 36.5f, 90f);
		// Looking down and holding Action digs the grass ahead, so one Grass is in the inventory
		// when slot 1 opens the block window.
		Phone.Do("drag 0 -40", "hold Action 2.5", Play.Slot(1));
		Assert.True(Phone.Shows("Inventory"));
		Phone.Do("click Grass", Play.Slot(1));
		Assert.Equal(SelectableItem.QuickBlock, InventoryManager.me.selectedItem);
		Assert.Equal("Grass", Me.GetSelectedBlock().name);
		Assert.False(Phone.Shows("Inventory"));

		// The window's own slot closes it and takes the block in hand; the others are told that item last.
		Phone.Do(Play.Slot(2), Play.Slot(2));
		Assert.False(Phone.Shows("Inventory"));
		Assert.Equal(SelectableItem.QuickBlock, InventoryManager.me.selectedItem);
		// The other players learn the last selection through SelectItemRPC, its first argument the
		// item as an int.
		Assert.Equal((int)SelectableItem.QuickBlock, Play.Sent("SelectItemRPC").Last().args[0]);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void PickaxeBreaksTheAimedBlockAfterTheHitsItsEnergyTakes()
	{
		Play.Online();
		Play.Stand(24.5f, 36.5f, 90f);
		Phone.Do("drag 0 -40");
		Vector3i cell = (Vector3i)Me.GetCursor(true);
		Assert.Equal("Grass", Map.instance.GetBlock(cell).block.name);
		EngineHost.TakeLog();
		// Clearing the sent messages here makes the counts below cover only the digging.
		PhotonHost.Sent.Clear();

		// Rounding up counts a last partial hit: with full energy 100 and 30 per hit that is 4,
		// and 3 taps leave 100 - 90 = 10 before the fourth breaks the block.
		int hits = Mathf.CeilToInt(Constants.BlockFullEnergy / (float)Constants.PickaxeDamagePerHit);
		for (int i = 1; i < hits; i++)
			Phone.Do("tap Action", "wait 0.4");
		Assert.Equal(Constants.BlockFullEnergy - (hits - 1) * Constants.PickaxeDamagePerHit, Map.instance.GetBlock(cell).energy);
		Phone.Do("tap Action");
		Assert.True(Map.instance.GetBlock(cell).IsEmpty());
		Assert.NotNull(GameObject.Find("BlockParticle(Clone)"));
		Assert.Equal(1, InventoryManager.me.GetAmount("Grass"));
		List<string> log = EngineHost.TakeLog();
		Assert.Equal(hits, log.Count(l => l == "sound: dig"));
		Assert.Equal(1, log.Count(l => l == "sound: break"));
		List<PhotonHost.Message> sent = Play.Sent("ApplyDamageRPC");
		Assert.Equal(hits, sent.Count);
		// Each hit sends the cell and the Pickaxe ammo type.
		Assert.Equal(new object[] { cell.x, cell.y, cell.z, (byte)ProjectileAmmoType.Pickaxe }, sent[0].args);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TheInventoryHoldsAtMostTwentyOfABlock()
	{
		Play.Offline();
		// The inventory starts at the cap, so digging one more block still breaks it but leaves
		// the count unchanged.
		for (int i = 0; i < Constants.MaxCarriableBlock; i++)
			InventoryManager.me.AddToInventory("Grass");
		Play.Stand(24.5f, 36.5f, 90f);
		Phone.Do("drag 0 -40");
		Vector3i cell = (Vector3i)Me.GetCursor(true);
		Phone.Do("hold Action 2.5");
		Assert.True(Map.instance.GetBlock(cell).IsEmpty());
		Assert.Equal(Constants.MaxCarriableBlock, InventoryManager.me.GetAmount("Grass"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TheBlockInHandIsPlacedOnTheAimedCell()
	{
		Play.Online();
		Play.Stand(24.5f, 36.5f, 90f);
		Phone.Do("drag 0 -40", "hold Action 2.5", Play.Slot(1), "click Grass", Play.Slot(1));
		// GetCursor(false) gives the empty cell a block would go into, while GetCursor(true) gives
		// the aimed solid block.
		Vector3i cell = (Vector3i)Me.GetCursor(false);
		Assert.True(Map.instance.GetBlock(cell).IsEmpty());
		PhotonHost.Sent.Clear();
		Phone.Do("tap Action");
		Assert.Equal("Grass", Map.instance.GetBlock(cell).block.name);
		Assert.Equal(0, InventoryManager.me.GetAmount("Grass"));
		Assert.Single(Play.Sent("PlaceBlockRPC"));
		// Only the first three arguments, the cell, are checked.
		Assert.Equal(new object[] { cell.x, cell.y, cell.z }, Play.Sent("PlaceBlockRPC")[0].args.Take(3).ToArray());

		// With none left in the inventory nothing more is placed.
		cell = (Vector3i)Me.GetCursor(false);
		Phone.Do("tap Action");
		Assert.True(Map.instance.GetBlock(cell).IsEmpty());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void NoBlockIsPlacedInsideThePlayer()
	{
		Play.Offline();
		Play.Stand(24.5f, 36.5f, 90f);
		// The second drag tilts the view further down, so the placement cell becomes the one the
		// player stands in.
		Phone.Do("drag 0 -40", "hold Action 2.5", Play.Slot(1), "click Grass", Play.Slot(1), "drag 0 -40");
		Vector3i cell = (Vector3i)Me.GetCursor(false);
		Assert.Equal(new Vector3i(24, 9, 36), cell);
		Phone.Do("tap Action");
		Assert.True(Map.instance.GetBlock(cell).IsEmpty());
		Assert.Equal(1, InventoryManager.me.GetAmount("Grass"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ADeadPlayerWatchesTheDeathCameraThenSpawnsAgain()
	{
		Play.Online();
		GameObject enemy = Play.Remote("Enemy", Team.Blue, new Vector3(40.5f, 9f, 36.5f));
		Transform camRoot = Me.cam.transform.parent;
		// Damage equal to the current health kills the player at once.
		PhotonHost.DeliverRPC(Play.Owner(enemy), enemy.GetComponent<PhotonView>(), "ReceiveDamageRPC", Play.Owner(enemy), Me.health, false);
		EngineHost.Run(0.1f);
		Assert.Equal(MultiplayerState.Dead, Me.multiplayerState);
		// While dead the camera hangs from the head node; after the respawn it is back under its
		// own root.
		Assert.Same(Me.headNode, Me.cam.transform.parent);

		// Three seconds after death the respawn page shows, with SPAWN disabled; four more seconds
		// and a click still leave the player respawning until two more seconds pass.
		Phone.Do("wait 3");
		Assert.Equal(MultiplayerState.Respawning, Me.multiplayerState);
		Assert.True(Phone.Shows("YOU ARE DEATH!"));
		Assert.False(EngineHost.Controls.First(c => c.text == "SPAWN").enabled);
		Phone.Do("wait 4", "click SPAWN");
		Assert.Equal(MultiplayerState.Respawning, Me.multiplayerState);
		Phone.Do("wait 2");
		Assert.Equal(MultiplayerState.Alive, Me.multiplayerState);
		Assert.Equal(Constants.PlayerFullHealth, Me.health);
		Assert.Same(camRoot, Me.cam.transform.parent);
		Assert.Contains(GameObject.FindGameObjectsWithTag("RedSpawnPosition"), s => Vector3.Distance(s.transform.position, Me.transform.position) < 0.05f);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Red takes the blue flag at the east castle and brings it home to the red flag: the match ends, red wins.
	[Fact]
	public void CarryingTheEnemyFlagHomeCapturesIt()
	{
		Play.Online();
		FlagManager blue = FlagManager.BlueFlag;
		Vector3 home = blue.transform.position;
		// Two units west of the blue flag facing east, a short walk touches it.
		Play.Stand(home.x - 2f, home.z, 90f);
		Phone.Do("stick 0 1 0.3");
		Assert.Same(Me.networkManager, blue.carryingPlayer);

		Vector3 red = FlagManager.RedFlag.transform.position;
		// Stand runs frames itself, enough for reaching the red flag with the blue one to end the
		// match.
		Play.Stand(red.x + 1f, red.z, -90f);
		Assert.Equal(MapState.End, GameManager.me.mapState);
		Assert.Equal(Team.Red, GameManager.me.winner);
		// The captured flag is back at its home.
		Assert.Equal(home, blue.transform.position);
		Assert.Single(Play.Sent("EndGameRPC"));
		Assert.Empty(EngineHost.Exceptions);
	}

	// Blue takes the red flag and dies: it drops where he fell and goes home after its return time, unless a
	// teammate takes it on.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ADroppedFlagReturnsAfterItsTime(bool takenOn)
	{
		// On the blue team, so the red flag is the one to take.
		Play.Online(false);
		FlagManager red = FlagManager.RedFlag;
		Vector3 home = red.transform.position;
		Play.Stand(home.x + 2f, home.z, -90f);
		Phone.Do("stick 0 1 0.3");
		Assert.Same(Me.networkManager, red.carryingPlayer);
		// Backing away before the death puts the drop away from home.
		Phone.Do("stick 0 -1 0.5");
		GameObject enemy = Play.Remote("Enemy", Team.Red, new Vector3(40.5f, 9f, 36.5f));
		PhotonHost.DeliverRPC(Play.Owner(enemy), enemy.GetComponent<PhotonView>(), "ReceiveDamageRPC", Play.Owner(enemy), Me.health, false);
		EngineHost.Run(0.1f);
		Assert.Null(red.carryingPlayer);
		Vector3 dropped = red.transform.position;
		Assert.NotEqual(home, dropped);
		if (takenOn)
		{
			GameObject mate = Play.Remote("Mate", Team.Blue, dropped);
			PhotonHost.DeliverRPC(Play.Owner(mate), red.GetComponent<PhotonView>(), "OnPickup", mate.GetComponent<PhotonView>().viewID);
			// Carried again, the flag does not return after its time, and its big flag stays
			// hidden.
			Phone.Do("wait " + red.returnTime);
			Assert.Same(mate.GetComponent<NetworkManager>(), red.carryingPlayer);
			Assert.False(red.BigFlag.activeSelf);
			return;
		}
		// One second short of the return time the flag still lies where it fell; a second later it
		// is home.
		Phone.Do("wait " + (red.returnTime - 1f));
		Assert.Equal(dropped, red.transform.position);
		Phone.Do("wait 1");
		Assert.Equal(home, red.transform.position);
		Assert.Empty(EngineHost.Exceptions);
	}

	// A blue player takes the red flag (red is warned) and falls; a red player who touches it sends it home.
	[Fact]
	public void ATeammateReturnsTheDroppedFlag()
	{
		Play.Online();
		FlagManager red = FlagManager.RedFlag;
		Vector3 home = red.transform.position;
		GameObject enemy = Play.Remote("Enemy", Team.Blue, home);
		PhotonView view = enemy.GetComponent<PhotonView>();
		PhotonHost.DeliverRPC(Play.Owner(enemy), red.GetComponent<PhotonView>(), "OnPickup", view.viewID);
		EngineHost.Run(0.1f);
		Assert.Same(enemy.GetComponent<NetworkManager>(), red.carryingPlayer);
		Assert.True(Play.ShowsText("Enemy team has your flag!"));

		Vector3 fell = home + new Vector3(4f, 0f, 0f);
		// A Die state in the stream, four units east of home, drops the flag there.
		PhotonHost.DeliverStream(view, fell, Quaternion.identity, (int)PlayerState.Die, false, 0f, false, (byte)0, (byte)SelectableItem.Sword, false, false, false);
		Phone.Do("wait 1");
		Assert.Null(red.carryingPlayer);
		Assert.NotEqual(home, red.transform.position);

		Vector3 dropped = red.transform.position;
		Play.Stand(dropped.x + 2f, dropped.z, -90f);
		// Walking into the dropped flag sends it home and shows its big flag again.
		Phone.Do("stick 0 1 0.3");
		Assert.Equal(home, red.transform.position);
		Assert.True(red.BigFlag.activeSelf);
		Assert.Empty(EngineHost.Exceptions);
	}
}
