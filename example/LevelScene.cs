/*
 * Builds each level scene's objects on the already loaded map: spawn, spectate and mount markers,
 * one horse, dragon and giant, two siege weapons, two flags and a fire. Every position comes from
 * Ground, which scales a point on a 64 x 64 plan to the map's size and then looks outward for the
 * nearest column whose top block is not fluid. The mount and weapon helpers each build a root with
 * a collider, a PhotonView and a manager component, then hand it the child transforms, camera and
 * sounds it uses. Map.instance must be set before Level runs, or Ground cannot read the map.
 */
using UnityEngine;

namespace Example
{
	public static partial class Scenes
	{
		// Every level scene: the map is already loaded (Map.instance), so everything stands on its ground. Places are
		// given on a 64 x 64 plan and scaled to the map: red base west, blue base east, each spawn facing the enemy.
		static void Level()
		{
			for (int i = 0; i < 3; i++)
			{
				// The red and blue spawns mirror each other across the plan's middle; for example,
				// i = 2 gives RedSpawn2 at plan (11, 36) and BlueSpawn2 at (52, 36).
				Make("RedSpawn" + i, null, Ground(9 + i, 30 + 3 * i, 0f), "RedSpawnPosition").transform.rotation = Quaternion.Euler(0f, 90f, 0f);
				Make("BlueSpawn" + i, null, Ground(54 - i, 30 + 3 * i, 0f), "BlueSpawnPosition").transform.rotation = Quaternion.Euler(0f, -90f, 0f);
			}
			// Both spectate points are raised 12 above the ground, over the middle of the map.
			Make("Spectate0", null, Ground(32, 32, 12f), "SpectatePosition");
			Make("Spectate1", null, Ground(32, 20, 12f), "SpectatePosition");
			Make("HorseSpawn0", null, Ground(24, 44, 1.4f), "HorseSpawnPosition");
			Make("HorseSpawn1", null, Ground(40, 20, 1.4f), "HorseSpawnPosition");
			// The dragons stand near the north edge, so they face south over the map.
			Make("DragonSpawn0", null, Ground(28, 50, 0.75f), "DragonSpawnPosition").transform.rotation = Quaternion.Euler(0f, 180f, 0f);
			Make("DragonSpawn1", null, Ground(36, 56, 0.75f), "DragonSpawnPosition").transform.rotation = Quaternion.Euler(0f, 180f, 0f);
			Make("GiantSpawn0", null, Ground(20, 54, 0f), "GiantSpawnPosition");
			Make("GiantSpawn1", null, Ground(44, 10, 0f), "GiantSpawnPosition");

			// Ground gives the same point for the same arguments, so each mount starts exactly on
			// its kind's first spawn marker.
			Horse(Ground(24, 44, 1.4f));
			Dragon(Ground(28, 50, 0.75f));
			Giant(Ground(20, 54, 0f));

			// The ballista stands in the red (west) half facing east (90), and the catapult in the
			// blue half facing west (-90); their ids also name them SiegeWeapon-1 and
			// SiegeWeapon-2.
			SiegeWeapon(1, SiegeWeaponType.Ballista, Ground(18, 24, 0f), 90f);
			SiegeWeapon(2, SiegeWeaponType.Catapult, Ground(45, 40, 0f), -90f);

			// Each flag sits on the plan's middle row behind its own team's spawns, at x 6 and 57.
			Flag("FlagRed", Team.Red, Ground(6, 32, 0f));
			Flag("FlagBlue", Team.Blue, Ground(57, 32, 0f));

			GameObject fire = Make("Fire", null, Ground(32, 26, 0f));
			// The trigger box is centred 0.75 up and is 1.5 tall, so it reaches from the fire's
			// ground point to 1.5 above it.
			Box(fire, new Vector3(0f, 0.75f, 0f), new Vector3(1f, 1.5f, 1f), true);
			fire.AddComponent<FireManager>();
		}

		// The top of the nearest column (within 8 blocks) that is not water, plus up.
		static Vector3 Ground(int planX, int planZ, float up)
		{
			Map map = Map.instance;
			// The multiply comes before the integer divide; for example, planX 9 on a map 100 wide
			// gives 900 / 64 = 14.
			int x = planX * map.SizeX / 64;
			int z = planZ * map.SizeZ / 64;
			// Ring r is the set of cells whose larger offset is exactly r: r = 0 checks only the
			// centre, r = 1 the 8 cells around it, and so on out to r = 8.
			for (int r = 0; r <= 8; r++)
			{
				for (int dx = -r; dx <= r; dx++)
				{
					for (int dz = -r; dz <= r; dz++)
					{
						if (Mathf.Max(Mathf.Abs(dx), Mathf.Abs(dz)) != r)
							continue;
						int y = map.GetMaxY(x + dx, z + dz);
						// A negative height is treated as a column with no block; the first dry
						// column found wins, and the +0.5 puts the point in the middle of that
						// block.
						if (y >= 0 && !map.IsFluid(new Vector3i(x + dx, y, z + dz)))
							return new Vector3(x + dx + 0.5f, y + 1 + up, z + dz + 0.5f);
					}
				}
			}
			// When no dry column lies within 8 rings, the centre column's top is used whatever it
			// holds.
			return new Vector3(x + 0.5f, map.GetMaxY(x, z) + 1 + up, z + 0.5f);
		}

		// A mount's saddle is where its rider's feet go: the rider walks on the ground and the mount keeps to him.
		static void Horse(Vector3 position)
		{
			// The horse is created 1.4 above the ground, on layer 13.
			GameObject go = Make("Horse", null, position, "Horse", 13);
			Anim(go, new[] { "Idle", "Run" }, "Grumpy", "Jump");
			go.AddComponent<PhotonView>();
			Box(go, Vector3.zero, new Vector3(1f, 1.6f, 2.2f));
			HorseManager h = go.AddComponent<HorseManager>();
			// With the horse 1.4 above the ground, a saddle 1.36 below its origin sits 0.04 above
			// the ground, at the rider's feet.
			h.saddle = Make("Saddle", go.transform, new Vector3(0f, -1.36f, 0f)).transform;
			h.grumpySouund = Sound(Make("GrumpySound", go.transform), Clip("horse_grumpy", 1.5f));
			h.horserunSound = Sound(Make("RunSound", go.transform), Clip("horse_run", 0.4f));
		}

		static void Dragon(Vector3 position)
		{
			GameObject go = Make("Dragon", null, position, "Dragon", 14);
			Anim(go, new[] { "Idle", "Fly" }, "Fire");
			go.AddComponent<PhotonView>();
			// The box runs from 0.5 below to 1.5 above the origin and from 2.5 behind to 2.5 ahead
			// of it.
			Box(go, new Vector3(0f, 0.5f, 0f), new Vector3(3f, 2f, 5f));
			DragonManager d = go.AddComponent<DragonManager>();
			d.saddle = Make("Saddle", go.transform, new Vector3(0f, 0f, 1f)).transform;
			// The fire spawn is at the front face of the 5-long box and 1 up; the mouth particle
			// system lives on that same object.
			d.fireSpawn = Make("FireSpawn", go.transform, new Vector3(0f, 1f, 2.5f)).transform;
			d.mouthFire = d.fireSpawn.gameObject.AddComponent<ParticleSystem>();
			d.firePrefab = (GameObject)Resources.Load("FireParticle");
			GameObject cam = Make("DragonCamera", go.transform, new Vector3(0f, 4f, -7f), "MainCamera");
			cam.AddComponent<Camera>();
			// The camera is built inactive, 4 up and 7 behind, and only the manager holds it.
			cam.SetActive(false);
			d.dragonCam = cam;
			d.screamSound = Sound(Make("ScreamSound", go.transform), Clip("dragon_scream", 2f));
			d.fireSound = Sound(Make("FireSound", go.transform), Clip("dragon_fire", 1f));
		}

		static void Giant(Vector3 position)
		{
			GameObject go = Make("Giant", null, position, "Giant", 15);
			Anim(go, new[] { "Idle", "Walk" }, "Attack");
			go.AddComponent<PhotonView>();
			// Centred 2.5 up and 5 tall, the box stands from the giant's feet to 5 above them.
			Box(go, new Vector3(0f, 2.5f, 0f), new Vector3(2f, 5f, 2f));
			GiantManager g = go.AddComponent<GiantManager>();
			// The giant's saddle sits at its own origin.
			g.saddle = Make("Saddle", go.transform).transform;
			// The axe strikes at a warrior's head height: blocks more than one above the feet and players in reach.
			g.damagePoint = Make("DamagePoint", go.transform, new Vector3(0f, 2f, 2f)).transform;
			g.painSound = Sound(Make("PainSound", go.transform), Clip("giant_pain", 1.5f));
			g.walkSound = Sound(Make("WalkSound", go.transform), Clip("giant_step", 0.5f));
			g.attackSound = Sound(Make("AttackSound", go.transform), Clip("giant_attack", 1f));
		}

		// A ballista turns its model and pitches the shaft on it; a catapult turns whole and pitches its arm.
		static void SiegeWeapon(int id, SiegeWeaponType type, Vector3 position, float heading)
		{
			bool ballista = type == SiegeWeaponType.Ballista;
			GameObject go = Make("SiegeWeapon-" + id, null, position, "SiegeWeapon", 9);
			go.transform.rotation = Quaternion.Euler(0f, heading, 0f);
			Box(go, new Vector3(0f, 0.75f, 0f), ballista ? new Vector3(1.5f, 1.5f, 2.5f) : new Vector3(2.5f, 1.5f, 3f));
			go.AddComponent<PhotonView>();
			SiegeWeaponNetworkManager net = go.AddComponent<SiegeWeaponNetworkManager>();
			GameObject model = Make("Model", go.transform);
			GameObject shaft = Make(ballista ? "Shaft" : "Arm", model.transform, new Vector3(0f, 1.2f, 0f));
			// The ballista's camera is a child of the shaft, so it follows both the turn and the
			// pitch; the catapult's camera hangs on the root, so it turns with the weapon but not
			// with the arm.
			GameObject cam = ballista ? Make("Camera", shaft.transform, new Vector3(0f, 0.8f, -2.5f), "MainCamera") : Make("Camera", go.transform, new Vector3(0f, 2.5f, -4f), "MainCamera");
			cam.AddComponent<Camera>();
			cam.SetActive(false);
			SiegeWeaponManager s = go.AddComponent<SiegeWeaponManager>();
			s.type = type;
			s.ID = id;
			s.model = model;
			s.shaft = shaft;
			// The fire point is a child of the shaft or arm, so shots leave from wherever the
			// pitch has put it.
			s.firePoint = Make("FirePoint", shaft.transform, new Vector3(0f, 0.3f, 1.5f)).transform;
			s.projectile = (GameObject)Resources.Load(ballista ? "BallistaAmmo" : "CatapultAmmo");
			s.siegeWeaponCamera = cam;
			s.networkManager = net;
		}

		static void Flag(string name, Team team, Vector3 position)
		{
			GameObject go = Make(name, null, position);
			go.AddComponent<PhotonView>();
			// The trigger box reaches from the flag's base to 3 above it.
			Box(go, new Vector3(0f, 1.5f, 0f), new Vector3(1.5f, 3f, 1.5f), true);
			FlagManager f = go.AddComponent<FlagManager>();
			f.flagTeam = team;
			f.isCarriable = true;
			f.returnTime = 30f;
			f.skin = skin;
			f.BigFlag = Make("BigFlag", go.transform);
			f.SmallFlag = Make("SmallFlag", go.transform);
			// The big flag is shown at the start and the small one is hidden.
			f.SmallFlag.SetActive(false);
		}
	}
}
