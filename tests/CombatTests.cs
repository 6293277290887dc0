/*
 * Drives combat through simulated phone input and checks the network messages that come out of it:
 * melee and arrow hits on remote players, the kill handshake between victim and killer, bow
 * volleys by draw length, boost and mode, and fire hurting the local player. Each test sets up a
 * match and places this player and the remote ones. It then clears the record of sent messages
 * just before the action under test, so only that action's RPCs are counted. Every test ends by
 * asserting that the engine recorded no exceptions.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

public class CombatTests
{
	/// <summary>
	/// Read anew at each use, since every test sets up its own match and so its own local player.
	/// </summary>
	PlayerManager Me
	{
		get { return PlayerManager.me; }
	}

	// The sword (slot 3) reaches 3 units, the mace (slot 5) 4.5; a hit is sent to the enemy's own phone.
	[Theory]
	[InlineData(3, 2f, 15)]
	[InlineData(5, 4f, 25)]
	[InlineData(3, 4f, 0)]
	public void MeleeHurtsAnEnemyInReach(int slot, float distance, int damage)
	{
		Play.Online();
		Play.Stand(24.5f, 36.5f, 90f);
		// The enemy stands the given distance along x from the player, on the same z; in the third
		// row the sword's target is 4 units off, past its 3, so no damage may go out.
		GameObject enemy = Play.Remote("Enemy", Team.Blue, new Vector3(24.5f + distance, 9f, 36.5f));
		Phone.Do(Play.Slot(slot));
		// Drops whatever setup and the slot change sent, so the asserts below see only the swing.
		PhotonHost.Sent.Clear();
		Phone.Do("tap Action");
		var hits = Play.Sent("ReceiveDamageRPC");
		if (damage == 0)
		{
			Assert.Empty(hits);
		}
		else
		{
			Assert.Single(hits);
			Assert.Same(Play.Owner(enemy), hits[0].target);
			// Expected arguments: this player, the damage as a byte and false; e.g. the mace at 4
			// units gives (player, 25, false).
			Assert.Equal(new object[] { PhotonNetwork.player, (byte)damage, false }, hits[0].args);
		}
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void MeleeSparesATeammate()
	{
		Play.Online();
		Play.Stand(24.5f, 36.5f, 90f);
		// Two units off and on the local player's own team, well inside the sword's reach.
		Play.Remote("Friend", Team.Red, new Vector3(26.5f, 9f, 36.5f));
		Phone.Do(Play.Slot(3));
		PhotonHost.Sent.Clear();
		// A long hold rather than a tap, and still no damage message may leave.
		Phone.Do("hold Action 1.5");
		Assert.Empty(Play.Sent("ReceiveDamageRPC"));
		Assert.Empty(EngineHost.Exceptions);
	}

	// The killer's phone hears of the kill from the victim's; each side counts and logs it, and the others are told.
	[Fact]
	public void AKillIsCountedAndLoggedOnBothSides()
	{
		Play.Online();
		GameObject enemy = Play.Remote("Enemy", Team.Blue, new Vector3(40.5f, 9f, 36.5f));
		// A third player, who must be the only one told of the kill; the victim is not told.
		PhotonPlayer other = PhotonHost.AddRemotePlayer("Other", new Hashtable { { "GodMode", false } });
		PhotonView mine = Me.networkManager.photonView;
		PhotonHost.Sent.Clear();

		// Arrives as if sent by the enemy's owner to this player's network manager view, with the
		// enemy's owner as its argument.
		PhotonHost.DeliverRPC(Play.Owner(enemy), mine, "ConfirmKillRPC", Play.Owner(enemy));
		EngineHost.Run(0.1f);
		// The kill is counted in this player's custom properties, from none to 1.
		Assert.Equal(1, PhotonNetwork.player.CustomProperties["killCount"]);
		Assert.True(Play.ShowsText("YOU killed Enemy"));
		var told = Play.Sent("SendMessageToOthersRPC");
		Assert.Single(told);
		Assert.Same(other, told[0].target);
		// The broadcast uses this player's network name where the local log line says YOU.
		Assert.Equal(PhotonNetwork.player.name + " killed Enemy", told[0].args[0]);

		// The enemy's sword takes the last of the health: this phone dies and tells the killer.
		PhotonHost.DeliverRPC(Play.Owner(enemy), enemy.GetComponent<PhotonView>(), "ReceiveDamageRPC", Play.Owner(enemy), (byte)Me.health, false);
		EngineHost.Run(0.1f);
		Assert.Equal(MultiplayerState.Dead, Me.multiplayerState);
		Assert.Equal(1, PhotonNetwork.player.CustomProperties["deathCount"]);
		// The death sends ConfirmKillRPC to the enemy's owner alone, naming this player as the
		// victim.
		var confirm = Play.Sent("ConfirmKillRPC");
		Assert.Single(confirm);
		Assert.Same(Play.Owner(enemy), confirm[0].target);
		Assert.Same(PhotonNetwork.player, confirm[0].args[0]);
		Assert.True(Play.ShowsText("Enemy killed YOU"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void AnArrowFliesWithGravityAndHurtsTheEnemyAndBlocks()
	{
		Play.Online();
		Play.Stand(24.5f, 36.5f, 90f);
		// Eight units east of the player, on the same row.
		GameObject enemy = Play.Remote("Enemy", Team.Blue, new Vector3(32.5f, 9f, 36.5f));
		Phone.Do(Play.Slot(4));
		PhotonHost.Sent.Clear();
		// A 0.7 s draw fires one arrow; the bow theory shows 0.2 s fires none.
		Phone.Do("hold Action 0.7");
		Assert.Single(Play.Sent("ShootArrowRPC"));
		Phone.Do("wait 0.5");
		var hits = Play.Sent("ReceiveDamageRPC");
		Assert.Single(hits);
		Assert.Same(Play.Owner(enemy), hits[0].target);
		// The damage byte sits in the second argument, as in the melee hits.
		Assert.Equal((byte)Constants.DamageArrowToPlayer, hits[0].args[1]);

		// Over open ground the arrow falls as it flies and damages the block it lands on.
		Play.Stand(24.5f, 30.5f, 90f);
		// Moved six units along z, off the enemy's row, so this shot meets only the map.
		PhotonHost.Sent.Clear();
		Phone.Do("hold Action 0.7");
		// Taken right after release, while the arrow is still near its launch height.
		GameObject arrow = GameObject.Find("Arrow(Clone)");
		float y = arrow.transform.position.y;
		EngineHost.Run(0.3f);
		// After 0.3 s the arrow must be more than 0.2 units lower than at launch.
		Assert.True(arrow.transform.position.y < y - 0.2f);
		Phone.Do("wait 1.5");
		var damage = Play.Sent("ApplyDamageRPC");
		Assert.Single(damage);
		Assert.Equal((byte)ProjectileAmmoType.Arrow, damage[0].args[3]);
		// The first three arguments are the hit cell; its block must have lost exactly one arrow's
		// map damage from full.
		Vector3i cell = new Vector3i((int)damage[0].args[0], (int)damage[0].args[1], (int)damage[0].args[2]);
		Assert.Equal(Constants.BlockFullEnergy - Constants.DamageArrowToMap, Map.instance.GetBlock(cell).energy);

		// A heroes-mode enemy's shot shows here with his spread, though this phone plays unboosted.
		int arrows = Object.FindObjectsOfType<ProjectileAmmoManager>().Length;
		PhotonHost.DeliverRPC(Play.Owner(enemy), enemy.GetComponent<PhotonView>(), "ShootArrowRPC", 32.5f, 10f, 36.5f, 0f, -90f, 0f, -1f, 0f, 0f, true, false);
		// Five new projectiles from one RPC, the same count as the unboosted heroes row of the bow
		// theory.
		Assert.Equal(arrows + 5, Object.FindObjectsOfType<ProjectileAmmoManager>().Length);
		Assert.Empty(EngineHost.Exceptions);
	}

	// A short draw cancels; a boost shoots a spread, narrower online; heroes mode shoots a small one unboosted.
	[Theory]
	[InlineData(null, false, 0.2f, 0)]
	[InlineData(null, false, 0.7f, 1)]
	[InlineData(null, true, 0.7f, 17)]
	[InlineData("CAPTURE THE FLAG", true, 0.7f, 3)]
	[InlineData("HEROES DEATH MATCH", false, 0.7f, 5)]
	public void TheBowShootsByDrawBoostAndMode(string online, bool boost, float draw, int arrows)
	{
		// The mode name is passed when going online; offline rows pass null.
		if (online != null)
			Play.Online(true, online);
		else
			Play.Offline();
		if (boost)
			Phone.Do("tap Boost");
		Play.Stand(24.5f, 30.5f, 90f);
		Phone.Do(Play.Slot(4), "hold Action " + draw);
		// Counts every projectile in the scene right after release: 0.2 s draws none, 0.7 s one,
		// boosted offline 17, boosted in capture the flag 3, heroes mode 5.
		Assert.Equal(arrows, Object.FindObjectsOfType<ProjectileAmmoManager>().Length);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void WalkingIntoFireBurns()
	{
		Play.Offline();
		Play.Stand(30.5f, 26.5f, 90f);
		// Empties the log first, so the sound check below sees only what the walk logged.
		EngineHost.TakeLog();
		byte health = Me.health;
		// The stick pushed straight forward for 0.4 s, onto the fire.
		Phone.Do("stick 0 1 0.4");
		// Exactly one fire hit's damage is taken in that time.
		Assert.Equal(health - Constants.DamageFireToPlayer, Me.health);
		Assert.NotNull(Me.model.transform.Find("FireBurning(Clone)"));
		Assert.Contains("sound: burning", EngineHost.Log);
		Assert.Empty(EngineHost.Exceptions);
	}
}
