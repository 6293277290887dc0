/*
 * Registers the engine's prefabs by name: effect objects, the block particle, three projectiles
 * built by one helper, and last the networked player. Player runs after Arrow, Bubbles, Blood and
 * Cursor are registered, because it loads them by name with Resources.Load. The player prefab is a
 * root holding a camera rig and a character model with head, hand and flag nodes. NetworkManager,
 * InventoryManager and PlayerManager are then given references to the same materials, clips,
 * meshes and child objects, so all three act on one shared set of parts.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace Example
{
	public static partial class Scenes
	{
		static void RegisterPrefabs()
		{
			// Effects are only placed and removed by the scripts; a burning player is heard.
			EngineHost.NewPrefab("FireBurning").AddComponent<AudioSource>().clip = Clip("burning", 6f);
			// These effect prefabs have no components; they exist so the scripts can create and
			// remove them by name.
			EngineHost.NewPrefab("FireParticle");
			EngineHost.NewPrefab("Bubbles");
			EngineHost.NewPrefab("Blood");
			EngineHost.NewPrefab("Cursor");
			GameObject particle = EngineHost.NewPrefab("BlockParticle");
			particle.AddComponent<ParticleSystem>();
			particle.AddComponent<MeshRenderer>();
			// The block particle gets its particle system, renderer and manager in that order on
			// one object.
			particle.AddComponent<ParticleManager>();

			// An arrow sounds when the shooter turns its source on (one of a spread does).
			AudioSource whoosh = Projectile("Arrow", ProjectileAmmoType.Arrow, Clip("arrow", 0.5f), new Vector3(0.2f, 0.2f, 0.8f));
			whoosh.playOnAwake = true;
			// With the source disabled it stays silent when an arrow is created, and because
			// playOnAwake is set, turning it on later starts the clip.
			whoosh.enabled = false;
			Projectile("BallistaAmmo", ProjectileAmmoType.BallistaAmmo, Clip("ballista_shot", 1f), new Vector3(0.3f, 0.3f, 1.5f));
			Projectile("CatapultAmmo", ProjectileAmmoType.CatapultAmmo, Clip("catapult_shot", 1f), Vector3.one);

			Player();
		}

		/// <summary>
		/// Builds one projectile prefab with its ammo type and a trigger box of the given size, and
		/// returns its AudioSource so the caller can change it; only the arrow's is changed.
		/// </summary>
		static AudioSource Projectile(string name, ProjectileAmmoType type, AudioClip clip, Vector3 size)
		{
			GameObject go = EngineHost.NewPrefab(name);
			go.AddComponent<ProjectileAmmoManager>().ammoType = type;
			Box(go, Vector3.zero, size, true);
			return Sound(go, clip);
		}

		// The player that GameManager has the network instantiate, its position at the feet. NetworkManager wakes first
		// (a remote copy drops the local-only parts before they wake), then InventoryManager and PlayerManager.
		static void Player()
		{
			// The player root gets layer 8 and the Player tag.
			GameObject root = EngineHost.NewPrefab("CastleWarsPlayer");
			root.tag = "Player";
			root.layer = 8;

			// The camera on the player: look, the water swirl, and the weapon camera.
			GameObject mainCam = Make("Main Camera", root.transform, new Vector3(0f, 1.7f, 0f), "MainCamera");
			Camera cam = mainCam.AddComponent<Camera>();
			mainCam.AddComponent<MouseLook>();
			Vortex twirl = mainCam.AddComponent<Vortex>();
			// The swirl effect starts off, and PlayerManager gets it as twirl.
			twirl.enabled = false;
			GameObject fpsCam = Make("FPS Camera", mainCam.transform, Vector3.zero, "FPSCamera");
			// The FPS camera has no offset from the main camera and carries its own FPSCamera tag.
			fpsCam.AddComponent<Camera>();

			GameObject model = Make("Character", root.transform);
			// Idle, Run and Swim loop; every other state plays once.
			Anim(model, new[] { "Idle", "Run", "Swim" }, "Jump", "Die", "Reaction", "Scream", "Dig", "Sword", "Mace", "Crack", "BowDraw", "BowRelease", "BowCancel");
			SkinnedMeshRenderer warrior = Make("Warrior", model.transform).AddComponent<SkinnedMeshRenderer>();
			Mesh warriorMesh = new Mesh { name = "warrior" };
			// One empty mesh is both the renderer's shared mesh and NetworkManager's warriorMesh.
			warrior.sharedMesh = warriorMesh;
			Transform head = Make("Head", model.transform, new Vector3(0f, 1.7f, 0f)).transform;
			GameObject helmet = Make("Helmet", head);
			helmet.AddComponent<MeshRenderer>();
			Transform hand = Make("Hand", model.transform, new Vector3(0.4f, 1.1f, 0.3f)).transform;
			GameObject pickaxe = Make("Pickaxe", hand);
			GameObject sword = Make("Sword", hand);
			GameObject mace = Make("Mace", hand);
			GameObject bow = Make("Bow", hand);
			GameObject bowArrow = Make("BowArrow", bow.transform);
			Transform flagNode = Make("FlagNode", model.transform, new Vector3(0f, 1.2f, -0.3f)).transform;
			TextMesh nameTag = Make("NameTag", root.transform, new Vector3(0f, 2.3f, 0f)).AddComponent<TextMesh>();

			// These materials, clips and loaded prefabs are made once and given to both
			// NetworkManager and PlayerManager.
			Material warriorRed = Mat("warrior_red"), warriorBlue = Mat("warrior_blue");
			AudioClip swimClip = Clip("swim", 1f), swordClip = Clip("sword", 0.5f);
			GameObject arrow = (GameObject)Resources.Load("Arrow");
			GameObject bubbles = (GameObject)Resources.Load("Bubbles");

			NetworkManager net = root.AddComponent<NetworkManager>();
			// Only NetworkManager gets the helmet materials and the helmet object.
			net.helmetRed = Mat("helmet_red");
			net.warriorRed = warriorRed;
			net.helmetBlue = Mat("helmet_blue");
			net.warriorBlue = warriorBlue;
			net.warriorMesh = warriorMesh;
			net.warriorRenderer = warrior;
			net.helmet = helmet;
			net.mainCam = mainCam;
			net.fpsCam = fpsCam;
			net.arrow = arrow;
			net.model = model;
			net.sword = sword;
			net.mace = mace;
			net.bow = bow;
			net.bowArrow = bowArrow;
			net.pickaxe = pickaxe;
			net.bublePrefab = bubbles;
			net.flagCarriageNode = flagNode;
			net.headNode = head;
			net.bloodParticle = (GameObject)Resources.Load("Blood");
			net.swimClip = swimClip;
			net.pickaxeClip = Clip("pickaxe", 0.5f);
			net.swordClip = swordClip;
			net.playerName = nameTag;

			InventoryManager inventory = root.AddComponent<InventoryManager>();
			inventory.skin = skin;
			inventory.sword = sword;
			inventory.bow = bow;
			inventory.pickaxe = pickaxe;
			inventory.mace = mace;
			// The six item icons are listed in the order the inventory shows them.
			inventory.items = Texs("item_pickaxe", "item_block", "item_blocks", "item_sword", "item_bow", "item_mace");
			inventory.selectedItemBackground = Tex("item_selected");

			// PlayerManager is added before its helpers, but its fields are set further down, once
			// the motor, collider, input and step components exist.
			PlayerManager player = root.AddComponent<PlayerManager>();
			CharacterInputController input = root.AddComponent<CharacterInputController>();
			CharacterMotor motor = root.AddComponent<CharacterMotor>();
			CharacterMotorSwimming swimming = root.AddComponent<CharacterMotorSwimming>();
			CharacterCollider collider = root.AddComponent<CharacterCollider>();
			FootStepManager steps = root.AddComponent<FootStepManager>();
			steps.stepClips = Clips(0.3f, "step0", "step1", "step2", "step3");
			DigSoundManager dig = root.AddComponent<DigSoundManager>();
			dig.digClips = Clips(0.3f, "dig", "dig_leaf", "dig_rock", "dig_wall", "dig_wood");
			// There are six break clips, one more than the dig clips, because a catapult can also
			// be broken.
			dig.breakClips = Clips(0.5f, "break", "break_leaf", "break_rock", "break_wall", "break_wood", "break_catapult");
			root.AddComponent<PhotonView>();
			// The 0.8 x 2 x 0.8 box is centred 1 up, so it stands from the feet, which are at the
			// root's position, to 2 above them.
			Box(root, new Vector3(0f, 1f, 0f), new Vector3(0.8f, 2f, 0.8f));
			root.AddComponent<Rigidbody>();
			// This adds a clipless AudioSource to the root that does not play on awake.
			Sound(root, null);

			player.warriorRed = warriorRed;
			player.warriorBlue = warriorBlue;
			player.warriorRenderer = warrior;
			player.swordClip = swordClip;
			player.swimClip = swimClip;
			player.dieClips = Clips(1f, "die0", "die1");
			player.reactionClips = Clips(0.5f, "pain0", "pain1");
			player.model = model;
			player.arrow = arrow;
			player.bowArrow = bowArrow;
			player.bublePrefab = bubbles;
			player.headNode = head;
			player.characterCollider = collider;
			player.characterMotor = motor;
			player.characterMotorSwimming = swimming;
			player.characterInputController = input;
			player.footStepManager = steps;
			player.skin = skin;
			player.cursor = (GameObject)Resources.Load("Cursor");
			player.twirl = twirl;
			player.ammoNeeded = Tex("ammo_needed");
			player.cam = cam;
			player.painTexture = Tex("pain");
		}
	}
}
