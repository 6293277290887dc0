using UnityEngine;

/// <summary>
/// A ballista or a catapult. A ballista turns its model and pitches its shaft; a catapult turns as a
/// whole and pitches its shaft. Shots leave the fire point along the shaft's forward. A catapult
/// fires only the ammo loaded into it; a ballista never runs out.
/// </summary>
public class SiegeWeaponManager : MonoBehaviour
{
	public SiegeWeaponType type;
	public GameObject model;
	public GameObject shaft;
	public Transform firePoint;
	public GameObject projectile;
	public GameObject siegeWeaponCamera;
	public SiegeWeaponNetworkManager networkManager;
	public int ID;

	[HideInInspector] public int controllingPlayer;
	[HideInInspector] public byte loadedAmmo;

	private Vector3 baseRootAngles;
	private Vector3 baseModelAngles;
	private Vector3 baseShaftAngles;
	private bool localRider;
	private bool drawReady;
	private float drawLevel;

	private void Awake()
	{
		if (networkManager == null)
			networkManager = GetComponent<SiegeWeaponNetworkManager>();

		// The scene names each weapon "SiegeWeapon-ID".
		if (ID == 0 && name.StartsWith("SiegeWeapon-"))
			int.TryParse(name.Substring("SiegeWeapon-".Length), out ID);

		baseRootAngles = transform.rotation.eulerAngles;
		if (type == SiegeWeaponType.Ballista)
			baseModelAngles = model.transform.localRotation.eulerAngles;
		baseShaftAngles = shaft.transform.localRotation.eulerAngles;
	}

	private void Update()
	{
		if (!localRider)
			return;

		// Holding the action button draws the shot, rising by the draw speed in levels per second. The
		// draw starts only once the button has been let go since mounting, so the press that mounted
		// does not fire when it is released.
		CharacterInputController input = CharacterInputController.me;
		if (input.actionDown || input.actionHold)
		{
			float drawSpeed = type == SiegeWeaponType.Ballista ? Constants.AmmoDrawSpeedBallista : Constants.AmmoDrawSpeedCatapult;
			if (drawReady)
				drawLevel = Mathf.Min(Mathf.Max(drawLevel, Constants.SiegeWeaponDrawLevelMin) + drawSpeed * Time.deltaTime, Constants.SiegeWeaponDrawLevelMax);
		}
		else if (!input.actionUp)
			drawReady = true;
	}

	public bool IsMounted()
	{
		return controllingPlayer != 0;
	}

	public bool IsLoaded()
	{
		return type == SiegeWeaponType.Ballista || loadedAmmo > 0;
	}

	/// <summary>
	/// Free, and for a catapult either loaded already or the player brings ammo.
	/// </summary>
	public bool IsRidable(bool playerHasAmmo)
	{
		return !IsMounted() && (IsLoaded() || playerHasAmmo);
	}

	/// <summary>
	/// An empty catapult is loaded on mounting: the local rider moves up to AmmoPerLoad "Ammo"
	/// blocks from the inventory into it. Other clients cannot see that inventory and count a full
	/// load.
	/// </summary>
	public void Mount(int playerID, bool isLocal)
	{
		controllingPlayer = playerID;
		localRider = isLocal;
		drawReady = false;
		drawLevel = 0f;

		if (type == SiegeWeaponType.Catapult && loadedAmmo == 0)
		{
			if (isLocal)
			{
				while (loadedAmmo < Constants.AmmoPerLoad && InventoryManager.me.GetAmount("Ammo") > 0)
				{
					InventoryManager.me.RemoveFromInventory("Ammo");
					loadedAmmo++;
				}
			}
			else
				loadedAmmo = Constants.AmmoPerLoad;
		}
	}

	public void Dismount()
	{
		controllingPlayer = 0;
		localRider = false;
		drawLevel = 0f;
	}

	public void RotateYaw(float dir)
	{
		if (type == SiegeWeaponType.Ballista)
			model.transform.localRotation = Turn(baseModelAngles, model.transform.localRotation, dir, Constants.BallistaXLimit);
		else
			transform.rotation = Turn(baseRootAngles, transform.rotation, dir, Constants.CatapultXLimit);
	}

	// Turns about y at the rotate speed, at most limit degrees either side of the starting angles.
	Quaternion Turn(Vector3 start, Quaternion current, float dir, float limit)
	{
		float yaw = Mathf.DeltaAngle(start.y, current.eulerAngles.y);
		yaw = Mathf.Clamp(yaw + dir * Constants.SiegeWeaponRotateSpeed * Time.deltaTime, -limit, limit);
		return Quaternion.Euler(start.x, start.y + yaw, start.z);
	}

	public void RotatePitch(float dir)
	{
		float limit = type == SiegeWeaponType.Ballista ? Constants.BallistaYLimit : Constants.CatapultYLimit;

		// Pitch is positive upward, which is a negative turn about the shaft's x axis.
		float pitch = -Mathf.DeltaAngle(baseShaftAngles.x, shaft.transform.localRotation.eulerAngles.x);
		pitch = Mathf.Clamp(pitch + dir * Constants.SiegeWeaponRotateSpeed * Time.deltaTime, -limit, limit);

		shaft.transform.localRotation = Quaternion.Euler(baseShaftAngles.x - pitch, baseShaftAngles.y, baseShaftAngles.z);
	}

	/// <summary>
	/// The local shot (ownedByMe) takes its position from the fire point, its direction from the shaft
	/// and its speed from the draw level, and is sent on to the others; a remote shot uses the values
	/// given. Both fire the projectile here and use up a catapult's loaded ammo.
	/// </summary>
	public void FireSiegeWeapon(bool ownedByMe, Vector3 pos, Vector3 angle, float speed, Team team)
	{
		if (ownedByMe)
		{
			// No shot without a draw.
			if (drawLevel < Constants.SiegeWeaponDrawLevelMin)
				return;

			// The draw level picks the speed between the base and the maximum, from level min to level max.
			float t = (Mathf.Floor(drawLevel) - Constants.SiegeWeaponDrawLevelMin) / (Constants.SiegeWeaponDrawLevelMax - Constants.SiegeWeaponDrawLevelMin);
			if (type == SiegeWeaponType.Ballista)
				speed = Mathf.Lerp(Constants.AmmoBaseSpeedBallista, Constants.AmmoMaxSpeedBallista, t);
			else
				speed = Mathf.Lerp(Constants.AmmoBaseSpeedCatapult, Constants.AmmoMaxSpeedCatapult, t);
			drawLevel = 0f;

			pos = firePoint.position;
			angle = shaft.transform.forward;
			networkManager.FireSiegeWeapon(pos, angle, speed);
		}

		GameObject shot = (GameObject)Instantiate(projectile, pos, Quaternion.LookRotation(angle));
		shot.GetComponent<ProjectileAmmoManager>().Instantiate(angle, speed, ownedByMe, team);

		if (type == SiegeWeaponType.Catapult && loadedAmmo > 0)
			loadedAmmo--;
	}

	public void EnableSiegeWeaponCamera()
	{
		siegeWeaponCamera.SetActive(true);
	}

	public void DisableSiegeWeaponCamera()
	{
		siegeWeaponCamera.SetActive(false);
	}

	/// <summary>
	/// The state the master sends a player who joins late. The rider is not known, so a mounted weapon
	/// is held by -1.
	/// </summary>
	public void SetSiegeWeaponState(bool mounted, bool loaded, byte loadedAmmo)
	{
		controllingPlayer = mounted ? -1 : 0;
		localRider = false;
		this.loadedAmmo = loaded ? loadedAmmo : (byte)0;
	}
}
