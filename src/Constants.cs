using UnityEngine;

/// <summary>
/// Global constants go here. Package agnostic.
/// </summary>
public class Constants
{
	#region Player-Managed Settings

	/// <summary>
	/// Lowest ID a valid map can have. Usually 0
	/// </summary>
	public const int MinMapID = 0;

	/// <summary>
	/// Highest ID a valid map can have, inclusive. Usually same as "packageMapCount - 1"
	/// </summary>
	public const int MaxMapID = 9;

	/// <summary>
	/// Limit for one room, inclusive, must be equal or greater than 2.
	/// </summary>
	public const int MaxPlayersPerRoom = 16;

	/// <summary>
	/// Limit for one room with Heroes Mode, inclusive, must be equal or greater than 2.
	/// </summary>
	public const int MaxPlayersPerRoomHeroes = 10;

	/// <summary>
	/// Notification delay options in seconds
	/// </summary>
	public const int NotificationDelayOneDay = 86400;
	/// <summary>
	/// 3 × 86400 seconds.
	/// </summary>
	public const int NotificationDelayThreeDays = 259200;
	/// <summary>
	/// 7 × 86400 seconds.
	/// </summary>
	public const int NotificationDelayOneWeek = 604800;
	public const int NotificationDelayTwoWeeks = 1209600;
	/// <summary>
	/// 30 × 86400 seconds.
	/// </summary>
	public const int NotificationDelayOneMonth = 2592000;

	/// <summary>
	/// 0-inclusive minimum sensitivity options.
	/// </summary>
	public const float MinSensitivity = 0.5f;

	/// <summary>
	/// Default sensitivity.
	/// </summary>
	public const float DefaultSensitivity = 1.7f;

	/// <summary>
	/// 0-inclusive maximum sensitivity options.
	/// </summary>
	public const float MaxSensitivity = 5f;

	#endregion	


	#region Advertising

	/// <summary>
	/// How often a regular interstitial ad will appear in seconds.
	/// </summary>
	public const int RegularInterstitialAdInSecondsOnline = 300;
	/// <summary>
	/// 300 s is 5 minutes, the same online and offline.
	/// </summary>
	public const int RegularInterstitialAdInSecondsOffline = 300;

	#endregion

	#region Items

	/// <summary>
	/// What a block-breaking action give as bricks to player.
	/// </summary>
	public const int CollectBlock = 1;

	/// <summary>
	/// Developer God mode.
	/// </summary>
	public static bool InGodMode = false;

	/// <summary>
	/// Set booster effect for a player for X seconds
	/// </summary>
	public static float boostUntil = 0f;

	public static bool allTimeBoost = false;

	#endregion

	#region Performance Values

	/// <summary>
	/// Maximum block abilitiy to carry for a player
	/// </summary>
	public const byte MaxCarriableBlock = 20;

	/// <summary>
	/// Ammo refill per load.
	/// </summary>
	public const byte AmmoPerLoad = 2;

	#endregion

	#region Timeouts

	/// <summary>
	/// Bow drawing rate. (0.48f)
	/// </summary>
	public const float BowDrawTimeout = 0.48f;

	/// <summary>
	/// How long a team change ban will last after last team change.
	/// </summary>
	public const float TeamChangeTimeout = 20f;

	/// <summary>
	/// How long a player stays there until it respwans
	/// </summary>
	public const float StayDeadTime = 3f;

	/// <summary>
	/// How long a player of red team awaits to respawn
	/// </summary>
	public const float RedRespawnTime = 4f;

	/// <summary>
	/// How long a player of blue team awaits to respawn
	/// </summary>
	public const float BlueRespawnTime = 4f;

	/// <summary>
	/// How long a player of none team awaits to respawn
	/// </summary>
	public const float NoneRespawnTime = 4f;

	/// <summary>
	/// How long the "Starting Soon!" screen will appear.
	/// </summary>
	public const float StartWaitTime = 15f;

	/// <summary>
	/// How long the game will go on if no one on the server has a package
	/// </summary>
	public const float OnlinePlayTime = 600f;

	/// <summary>
	/// How long the game will go on if you are offline
	/// </summary>
	public const float OfflinePlayTime = 3600f;

	#endregion

	#region Health & Energy

	/// <summary>
	/// Fields declared static rather than const here can be changed at runtime, so other code may
	/// not see these starting values.
	/// </summary>
	public static float JumpHeight = 3f;

	/// <summary>
	/// Jump height for horses, much higher than player, ffs!
	/// </summary>
	public static float HorseJumpHeight = 4f;

	/// <summary>
	/// health for player
	/// </summary>
	public const byte PlayerFullHealth = 40;

	public static float MapMaxId = 10f;

	/// <summary>
	/// health points for player when using brick boosters
	/// </summary>
	public const byte PlayerBoosterHealth = 40 + 80;

	/// <summary>
	/// Energy for block
	/// </summary>
	public const byte BlockFullEnergy = 20;

	/// <summary>
	/// Energy for blocks just building
	/// </summary>
	public const byte BlockBuildStartEnergy = 1;

	/// <summary>
	/// Pickaxe deals bonus damage to materials.
	/// </summary>
	public static byte PickaxeDamagePerHit = 5;

	/// <summary>
	/// Damage values are bytes and must stay within 0–255.
	/// </summary>
	public static byte SwordDamagePerHit = 15;

	public static byte MaceDamagePerHit = 25;

	public static byte DragonFireDamage = 25;

	public static byte GiantFireDamage = 10;

	/// <summary>
	/// 200 is close to the byte ceiling of 255.
	/// </summary>
	public static byte DamageCatapultToMap = 200;

	public static byte DamageGiantToMap = 4;

	/// <summary>
	/// Equal to PlayerFullHealth (40), so one catapult hit removes an unboosted player's full
	/// health. A boosted player with 120 health takes three hits.
	/// </summary>
	public static byte DamageCatapultToPlayer = 40;

	public static byte DamageBallistaToMap = 10;

	public static byte DamageBallistaToPlayer = 40;

	public static byte DamageArrowToMap = 5;

	/// <summary>
	/// Two arrow hits remove 40 health, a full unboosted bar.
	/// </summary>
	public static byte DamageArrowToPlayer = 20;

	public static byte DamageFireToMap = 100;

	public static byte DamageFireToPlayer = 20;

	public static float SiegeWeaponRotateSpeed = 20f;

	public static float BaseMoveSpeed = 6f;

	public static float HorseMoveSpeed = 10f;
	public static float DragonFlySpeed = 10f;

	/// <summary>
	/// This percent of current energy of a brick decreases when it gets hit.
	/// </summary>
	public const byte RepairBlockEnergyPerHit = 5;

	public const float PickaxeHitTimeout = 0.5f;

	#endregion

	#region Weapon Ranges

	public const float CursorRayDistance = 3f;

	public const float SwordRayDistance = 3f;

	public const float MaceRayDistance = 4.5f;

	public const float BowRayDistance = 15f;

	public const float DragonFireRayDistance = 15f;

	public const float CatapultFireRayDistance = 1f;

	#endregion

	#region Weapon Damage Radiuses

	public const int CatapultDamageRadius = 3;

	public const int BallistaDamageRadius = 2;

	public const int ArrowDamageRadius = 1;

	public const int PickaxeDamageRadius = 1;

	#endregion

	#region Siege Weapons

	public const float AmmoBaseSpeedCatapult = 15f;

	public const float AmmoBaseSpeedBallista = 20f;

	public const float AmmoMaxSpeedCatapult = 25f;

	public const float AmmoMaxSpeedBallista = 20f;

	public const float AmmoDrawSpeedCatapult = 1f;

	public const float AmmoDrawSpeedBallista = 1f;

	public const float AmmoSpeedArrow = 25f;

	/// <summary>
	/// Negative means downward. It is added to vertical velocity once per second of flight, so
	/// after 1 s a shot has fallen roughly 2.5 units from its straight path.
	/// </summary>
	public const float ProjectileAmmoGravity = -5f;

	/// <summary>
	/// Draw levels run from SiegeWeaponDrawLevelMin (1) to this value, both inclusive.
	/// </summary>
	public const int SiegeWeaponDrawLevelMax = 10;

	public const int SiegeWeaponDrawLevelMin = 1;

	#endregion

	#region Animations

	public const float HorseHeight = 0.8f;

	public const float HorseRunAnimBaseSpeed = 1.5f;

	/// <summary>
	/// Dragon fire shots are removed after this many seconds instead of the 10 s used for other
	/// projectiles.
	/// </summary>
	public const float DragonFireDuration = 1.5f;

	#endregion

	#region Fire

	/// <summary>
	/// Dragon fire radius.
	/// </summary>
	public const float DragonFireRadius = 1f;

	/// <summary>
	/// Giant fire radius.
	/// </summary>
	public const float GiantFireRadius = 0.5f;

	#endregion

	#region Limitations

	/// <summary>
	/// A player may not join a team if the team already has 1 more player than the other team.
	/// </summary>
	public const int TeamBalanceDiff = 1;

	public const float CatapultYLimit = 45f;

	public const float CatapultXLimit = 15f;

	public const float BallistaYLimit = 45f;

	public const float BallistaXLimit = 30f;

	public const float GameLogDeleteLineFrequency = 2f;

	#endregion

	#region Misc

	/// <summary>
	/// How long a player may not interact with map.
	/// </summary>
	public const int WatchDogDisconnectionTimeout = 60;

	public const float SwimSoundFXTimeout = 3.5f;

	#endregion
}
