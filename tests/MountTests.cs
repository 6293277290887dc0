/*
 * Checks each mount a player can ride online, driving it through simulated buttons and stick and
 * checking the RPCs it sends and the state it changes: the ballista and catapult with their
 * turning limits, shots and damage, another player's ballista seen through the network, and the
 * horse, dragon and giant. Tests stand the player beside a mount, tap Action to get on, clear the
 * sent record before the actions they count, and tap Dismount to get off. On reads a button's
 * enabled flag; Yaw measures a turn from a starting heading.
 */
using UnityEngine;
using Xunit;

public class MountTests
{
	PlayerManager Me
	{
		get { return PlayerManager.me; }
	}

	static bool On(string button)
	{
		// The named button's enabled flag, which shows which controls a mount offers.
		return GameObject.Find(button).GetComponent<EasyButton>().enable;
	}

	static float Yaw(Transform t, float from)
	{
		// DeltaAngle gives the signed shortest difference between -180 and 180, so a turn left
		// reads negative instead of near 360; from 350 to 10 gives 20.
		return Mathf.DeltaAngle(from, t.localEulerAngles.y);
	}

	// The ballista west of the red castle: mount it, turn it to its limits, draw and shoot, get off.
	[Fact]
	public void TheBallistaIsMountedAimedFiredAndLeft()
	{
		Play.Online();
		SiegeWeaponManager ballista = GameObject.Find("SiegeWeapon-1").GetComponent<SiegeWeaponManager>();
		// Two units west of the ballista, on its z.
		Play.Stand(ballista.transform.position.x - 2f, ballista.transform.position.z, 90f);
		// A small vertical drag of the view comes before the tap.
		Phone.Do("drag 0 -10");
		PhotonHost.Sent.Clear();
		Phone.Do("tap Action");
		Assert.True(Me.isRidingSiegeWeapon);
		// The ballista holds this player's network ID as its controller.
		Assert.Equal(PhotonNetwork.player.ID, ballista.controllingPlayer);
		Assert.Single(Play.Sent("MountSiegeWeaponRPC"));
		Assert.True(ballista.siegeWeaponCamera.activeSelf);
		// While mounted the arrows and Dismount are on and Jump is off.
		Assert.True(On("Up") && On("Left") && On("Dismount"));
		Assert.False(On("Jump"));

		// Drawn for a second and let go: the bolt leaves along the shaft, hurts an enemy in its way and, once he is
		// gone, damages where it lands.
		GameObject enemy = Play.Remote("Enemy", Team.Blue, ballista.transform.position + new Vector3(6f, 0f, 0f));
		// Drawn for one second and released: one fire message and a bolt in the scene.
		Phone.Do("hold Action 1");
		Assert.Single(Play.Sent("FireSiegeWeaponRPC"));
		Assert.NotNull(GameObject.Find("BallistaAmmo(Clone)"));
		Phone.Do("wait 0.5");
		var hits = Play.Sent("ReceiveDamageRPC");
		Assert.Single(hits);
		Assert.Same(Play.Owner(enemy), hits[0].target);
		Assert.Equal(Constants.DamageBallistaToPlayer, hits[0].args[1]);
		// The bolt is gone after the hit.
		Assert.Null(GameObject.Find("BallistaAmmo(Clone)"));
		// With the enemy gone, the next shot lands on the map.
		PhotonHost.RemoveRemotePlayer(Play.Owner(enemy));
		Phone.Do("hold Action 1", "wait 2");
		var damage = Play.Sent("ApplyDamageRPC");
		Assert.Single(damage);
		Assert.Equal((byte)ProjectileAmmoType.BallistaAmmo, damage[0].args[3]);
		Vector3i cell = new Vector3i((int)damage[0].args[0], (int)damage[0].args[1], (int)damage[0].args[2]);
		// The block at the sent cell lost exactly the ballista's map damage from full.
		Assert.Equal(Constants.BlockFullEnergy - Constants.DamageBallistaToMap, Map.instance.GetBlock(cell).energy);

		// The arrows turn it no further than its limits.
		float heading = ballista.model.transform.localEulerAngles.y;
		// Three seconds right stop at the limit; four seconds left cross back and stop at the
		// opposite limit.
		Phone.Do("hold Right 3");
		Assert.Equal(Constants.BallistaXLimit, Yaw(ballista.model.transform, heading), 1);
		Phone.Do("hold Left 4");
		Assert.Equal(-Constants.BallistaXLimit, Yaw(ballista.model.transform, heading), 1);
		Phone.Do("hold Up 4");
		// Up tilts the shaft to the negative pitch limit.
		Assert.Equal(-Constants.BallistaYLimit, Mathf.DeltaAngle(0f, ballista.shaft.transform.localEulerAngles.x), 1);

		Phone.Do("tap Dismount");
		Assert.False(Me.isRidingSiegeWeapon);
		Assert.False(ballista.IsMounted());
		Assert.Single(Play.Sent("DismountSiegeWeaponRPC"));
		Assert.True(Me.cam.gameObject.activeSelf);
		Assert.True(On("Jump"));

		// Taken by another, it keeps him when this player, aiming at it, dies.
		GameObject gunner = Play.Remote("Gunner", Team.Red, ballista.transform.position);
		// A red teammate mounts through the RPC carrying his ID.
		PhotonHost.DeliverRPC(Play.Owner(gunner), ballista.GetComponent<PhotonView>(), "MountSiegeWeaponRPC", Play.Owner(gunner).ID);
		Play.Stand(ballista.transform.position.x - 2f, ballista.transform.position.z, 90f);
		Phone.Do("drag 0 -10");
		// Damage equal to this player's health kills him.
		PhotonHost.DeliverRPC(Play.Owner(gunner), gunner.GetComponent<PhotonView>(), "ReceiveDamageRPC", Play.Owner(gunner), Me.health, false);
		EngineHost.Run(0.1f);
		Assert.Equal(MultiplayerState.Dead, Me.multiplayerState);
		Assert.Equal(Play.Owner(gunner).ID, ballista.controllingPlayer);
		// Still one message: the sent record was last cleared before mounting, so the death sends
		// no second dismount.
		Assert.Single(Play.Sent("DismountSiegeWeaponRPC"));
		Assert.Empty(EngineHost.Exceptions);
	}

	// An empty catapult takes no rider without ammo; an Ammo block dug from the pile loads it, and its shot breaks
	// every block within its radius.
	[Fact]
	public void TheCatapultNeedsAmmoAndBreaksBlocksInItsRadius()
	{
		Play.Online(false);
		SiegeWeaponManager catapult = GameObject.Find("SiegeWeapon-2").GetComponent<SiegeWeaponManager>();
		Vector3 at = catapult.transform.position;
		Play.Stand(at.x, at.z + 3f, 180f);
		Phone.Do("drag 0 -10", "tap Action");
		// Without ammo the catapult takes no rider.
		Assert.False(Me.isRidingSiegeWeapon);
		// The ammo hint: the one picture off the top row (the hotbar).
		Assert.Contains(EngineHost.Controls, c => c.kind == "DrawTexture" && c.rect.y > 0);

		// The ammo pile; holding Action 2.5 s digs one Ammo block.
		Play.Stand(41.5f, 31.5f, 90f);
		Phone.Do("hold Action 2.5");
		Assert.Equal(1, InventoryManager.me.GetAmount("Ammo"));
		Play.Stand(at.x, at.z + 3f, 180f);
		Phone.Do("drag 0 -10", "tap Action");
		Assert.True(Me.isRidingSiegeWeapon);
		// Mounting moves that one Ammo from the inventory into the catapult.
		Assert.Equal(1, catapult.loadedAmmo);
		Assert.Equal(0, InventoryManager.me.GetAmount("Ammo"));

		// It turns as a whole, within its own limit.
		float heading = catapult.transform.eulerAngles.y;
		Phone.Do("hold Left 2");
		Assert.Equal(-Constants.CatapultXLimit, Yaw(catapult.transform, heading), 1);

		PhotonHost.Sent.Clear();
		Phone.Do("hold Action 1");
		Assert.NotNull(GameObject.Find("CatapultAmmo(Clone)"));
		// The shot uses the loaded ammo.
		Assert.Equal(0, catapult.loadedAmmo);
		Phone.Do("wait 3");
		var damage = Play.Sent("ApplyDamageRPC");
		Assert.Single(damage);
		Vector3i hit = new Vector3i((int)damage[0].args[0], (int)damage[0].args[1], (int)damage[0].args[2]);
		int r = Constants.CatapultDamageRadius;
		// Checks every cell strictly inside the radius; with r = 3 the offset (2,2,0) gives 8 < 9
		// and must be empty, while (2,2,1) gives 9 and is not checked.
		for (int x = 1 - r; x < r; x++)
			for (int y = 1 - r; y < r; y++)
				for (int z = 1 - r; z < r; z++)
					if (x * x + y * y + z * z < r * r)
						Assert.Null(Play.BlockAt(hit.x + x, hit.y + y, hit.z + z));
		// The cell r straight below the hit is outside the ball and keeps full energy.
		Assert.Equal(Constants.BlockFullEnergy, Map.instance.GetBlock(new Vector3i(hit.x, hit.y - r, hit.z)).energy);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Another player's ballista as this phone sees it: held by him, turned and fired from his phone, freed when he gets off.
	[Fact]
	public void AnotherPlayersSiegeWeaponIsSeenThroughTheNetwork()
	{
		Play.Online();
		SiegeWeaponManager ballista = GameObject.Find("SiegeWeapon-1").GetComponent<SiegeWeaponManager>();
		PhotonView view = ballista.GetComponent<PhotonView>();
		GameObject enemy = Play.Remote("Enemy", Team.Blue, new Vector3(40.5f, 9f, 36.5f));
		PhotonPlayer him = Play.Owner(enemy);
		// The enemy's owner mounts the ballista with his own ID.
		PhotonHost.DeliverRPC(him, view, "MountSiegeWeaponRPC", him.ID);
		EngineHost.Run(0.1f);
		Assert.Equal(him.ID, ballista.controllingPlayer);

		Play.Stand(ballista.transform.position.x - 2f, ballista.transform.position.z, 90f);
		// Held by him, it takes no rider from this phone.
		Phone.Do("drag 0 -10", "tap Action");
		Assert.False(Me.isRidingSiegeWeapon);

		Quaternion turned = Quaternion.Euler(0f, 120f, 0f);
		// The rotation arrives in the stream twice, both turned 120 degrees.
		PhotonHost.DeliverStream(view, turned, turned);
		Phone.Do("wait 1");
		// After a second the model faces within one degree of the streamed heading.
		Assert.True(Vector3.Angle(turned * Vector3.forward, ballista.model.transform.forward) < 1f);

		// A fire message from him brings a bolt to this phone; his dismount then frees the
		// ballista.
		PhotonHost.DeliverRPC(him, view, "FireSiegeWeaponRPC", 20f, 10.5f, 24.5f, 1f, 0f, 0f, 20f);
		Assert.NotNull(GameObject.Find("BallistaAmmo(Clone)"));
		PhotonHost.DeliverRPC(him, view, "DismountSiegeWeaponRPC");
		Assert.False(ballista.IsMounted());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TheHorseIsGrumpyAloneRunsForwardWhenRiddenAndIsLeft()
	{
		Play.Online();
		GameObject horse = GameObject.Find("Horse");
		EngineHost.TakeLog();
		bool grumpy = false;
		// Steps one frame at a time, up to 300, until the grumpy sound is logged; each TakeLog
		// empties the log.
		for (int i = 0; i < 300 && !grumpy; i++)
		{
			EngineHost.Step();
			grumpy = EngineHost.TakeLog().Contains("sound: horse_grumpy");
		}
		Assert.True(grumpy);
		Assert.True(horse.GetComponent<Animation>().IsPlaying("Grumpy"));

		// Two units in front of the horse.
		Play.Before(horse, 2f);
		PhotonHost.Sent.Clear();
		Phone.Do("tap Action");
		Assert.True(Me.isRidingHorse);
		Assert.Single(Play.Sent("MountRPC"));
		Assert.True(On("Dismount"));

		// The stick pushed right only: the horse runs on ahead and turns right.
		Vector3 start = Me.transform.position;
		float heading = horse.transform.eulerAngles.y;
		EngineHost.TakeLog();
		// Pushed right for half a second: the horse covers over 2 units, turns 20 to 90 degrees
		// right and keeps the rider within 2 units.
		Phone.Do("stick 1 0 0.5");
		Assert.True(Vector3.Distance(start, Me.transform.position) > 2f);
		Assert.InRange(Mathf.DeltaAngle(heading, horse.transform.eulerAngles.y), 20f, 90f);
		Assert.True(Vector3.Distance(horse.transform.position, Me.transform.position) < 2f);
		Assert.Contains("sound: horse_run", EngineHost.Log);

		Phone.Do("tap Dismount");
		Assert.False(Me.isRidingHorse);
		Assert.False(horse.GetComponent<HorseManager>().IsMounted);
		Assert.Single(Play.Sent("DismountRPC"));
		// The Dismount button goes off again after getting off.
		Assert.False(On("Dismount"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TheDragonFliesBreathesFireOnEnemiesAndFliesHomeWhenLeft()
	{
		Play.Online();
		DragonManager dragon = GameObject.Find("Dragon").GetComponent<DragonManager>();
		Play.Before(dragon.gameObject, 2.5f);
		PhotonHost.Sent.Clear();
		Phone.Do("tap Action");
		Assert.True(Me.isRidingDragon);
		Assert.True(dragon.dragonCam.activeSelf);
		Assert.Single(Play.Sent("MountRPC"));

		// Stick up: it climbs as it flies on.
		Vector3 start = Me.transform.position;
		// Stick up for a second: a climb of over 1 unit within a flight of over 5.
		Phone.Do("stick 0 1 1");
		Assert.True(Me.transform.position.y > start.y + 1f);
		Assert.True(Vector3.Distance(start, Me.transform.position) > 5f);

		Vector3 level = new Vector3(dragon.transform.forward.x, 0f, dragon.transform.forward.z).normalized;
		// Twelve units ahead of the fire spawn along the dragon's level heading, one unit lower.
		Vector3 ahead = dragon.fireSpawn.position + level * 12f + Vector3.down;
		GameObject enemy = Play.Remote("Enemy", Team.Blue, ahead);
		PhotonHost.Sent.Clear();
		Phone.Do("tap Action", "wait 1.5");
		var burns = Play.Sent("ReceiveDamageRPC");
		Assert.NotEmpty(burns);
		Assert.Same(Play.Owner(enemy), burns[0].target);
		// Expected arguments: this player, the dragon's fire damage and true, where melee hits
		// send false.
		Assert.Equal(new object[] { PhotonNetwork.player, Constants.DragonFireDamage, true }, burns[0].args);
		Assert.Single(Play.Sent("FireRPC"));

		Phone.Do("tap Dismount");
		Assert.False(Me.isRidingDragon);
		Assert.Single(Play.Sent("DismountRPC"));

		// Still landing, it takes no rider and stays the server's.
		while (!System.Array.Exists(GameObject.FindGameObjectsWithTag("DragonSpawnPosition"), s => Vector3.Distance(s.transform.position, dragon.transform.position) < 2f))
			EngineHost.Step();
		Play.Before(dragon.gameObject, 2.5f);
		Phone.Do("tap Action");
		Assert.False(Me.isRidingDragon);
		// Owner 0: the dragon stays the server's.
		Assert.Equal(0, dragon.ownerId);
		Phone.Do("wait 30");
		// After 30 s it rests on a spawn point in x and z.
		Assert.Contains(GameObject.FindGameObjectsWithTag("DragonSpawnPosition"), s => Mathf.Abs(s.transform.position.x - dragon.transform.position.x) < 0.1f && Mathf.Abs(s.transform.position.z - dragon.transform.position.z) < 0.1f);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TheGiantWalksAttacksBlocksAndEnemiesAndIsLeft()
	{
		Play.Online();
		GiantManager giant = GameObject.Find("Giant").GetComponent<GiantManager>();
		Play.Before(giant.gameObject, 2f);
		PhotonHost.Sent.Clear();
		Phone.Do("tap Action");
		Assert.True(Me.isRidingGiant);
		Assert.Single(Play.Sent("MountRPC"));

		// He has stood still (Idle); walking starts the Walk clip and its steps.
		Vector3 start = Me.transform.position;
		Phone.Do("stick 0 1 1");
		Assert.True(Vector3.Distance(start, Me.transform.position) > 1f);
		// The rider keeps within half a unit of the giant.
		Assert.True(Vector3.Distance(giant.transform.position, Me.transform.position) < 0.5f);
		Assert.True(Phone.Logged("sound: giant_step"));

		// A block and an enemy where the axe falls.
		Vector3 axe = giant.damagePoint.position;
		// The cell holding the axe's damage point, its coordinates rounded down.
		Vector3i cell = new Vector3i(Mathf.FloorToInt(axe.x), Mathf.FloorToInt(axe.y), Mathf.FloorToInt(axe.z));
		Map.instance.PlaceBlock(cell, new DataBlock(BlockSet.instance.FindBlock("Rock"), BlockDirection.Y_PLUS), false, false);
		// The enemy stands one unit under that cell's floor.
		GameObject enemy = Play.Remote("Enemy", Team.Blue, new Vector3(axe.x, Mathf.Floor(axe.y) - 1f, axe.z));
		PhotonHost.Sent.Clear();
		Phone.Do("tap Action", "wait 2");
		Assert.True(Map.instance.GetBlock(cell).energy < Constants.BlockFullEnergy);
		// At least one map damage message carries the giant axe's type.
		Assert.Contains(Play.Sent("ApplyDamageRPC"), m => (byte)m.args[3] == (byte)ProjectileAmmoType.GiantAxe);
		var hits = Play.Sent("ReceiveDamageRPC");
		Assert.NotEmpty(hits);
		Assert.Same(Play.Owner(enemy), hits[0].target);
		// The giant's hit sends the giant fire damage as its amount.
		Assert.Equal(Constants.GiantFireDamage, hits[0].args[1]);

		Phone.Do("tap Dismount");
		Assert.False(Me.isRidingGiant);
		Assert.False(giant.IsMounted);
		Assert.Single(Play.Sent("DismountRPC"));
		Assert.Empty(EngineHost.Exceptions);
	}
}
