/*
 * Drives a rideable networked dragon: while landed it rests on the ground or carries a rider, and
 * once freed it flies a high arc to a chosen spawn point and lands there. Mount, Dismount and Fire
 * act locally and mirror themselves to other clients through the matching RPCs, which share the
 * rider, riderView and ownerId state. Update steps landState through Landed, OnTheWayOfFlyPoint,
 * OnTheWayOfLandPoint, Landing and back to Landed, a flight that Land starts.
 * OnPhotonSerializeView streams position, rotation and animation state from the owning client to
 * the rest.
 */
using System.Collections;
using UnityEngine;

public class DragonManager : Photon.MonoBehaviour
{
	public Transform saddle;
	public Transform fireSpawn;
	public ParticleSystem mouthFire;
	public GameObject firePrefab;
	public GameObject dragonCam;
	public AudioSource screamSound;
	public AudioSource fireSound;

	/// <summary>
	/// Index into the network manager's dragonSpawnPositions, already reduced by Land's modulo.
	/// </summary>
	[HideInInspector] public int landingTarget;
	[HideInInspector] public Vector3 landPosition;
	/// <summary>
	/// Zero means no rider; Update copies it into photonView.ownerId every frame, so changing it
	/// moves network ownership.
	/// </summary>
	[HideInInspector] public int ownerId = 0;
	/// <summary>
	/// Target that Update lerps toward while landed: the streamed position on other clients, the
	/// ground-snapped position on the owner.
	/// </summary>
	[HideInInspector] public Vector3 correctPos;

	/// <summary>
	/// Seconds the damage loop runs after the 0.75 s wind-up, which is about 18 ticks at 0.05 s
	/// each.
	/// </summary>
	private float fireDuration = 0.9f;
	private float fireStarted = 0;
	private float lerpSpeed = 5;
	private float lastFire = 0;
	private float slerpSpeed = 5;
	private Quaternion correctRot;
	private Vector3 saddleOffset = new Vector3(0, 0, 0);
	private PhotonPlayer rider;
	private PhotonView riderView;
	private Animation animator;
	private GameObject burningFire;
	private RaycastHit[] playerHits;



	#region Properties

	public bool IsMounted
	{
		get
		{
			return (rider != null);
		}
	}

	public bool IsLanded
	{
		get
		{
			return (landState == ReadyState.Landed);
		}
	}

	public DragonState DragonState
	{
		get
		{
			return dragonState;
		}
	}

	#endregion

	private void Awake()
	{
		animator = transform.GetComponent<Animation>();
		animator["Fire"].speed = 1f;
		animator["Fly"].speed = 1f;
		animator["Idle"].speed = 0.75f;
		burningFire = Resources.Load<GameObject>("FireBurning");
	}

	/// <summary>
	/// Rebuilds rider state from an owner id, finding the rider's view by scanning every PhotonView
	/// for one owned by that id and tagged Player or Enemy. If no such view exists, the rider is
	/// dropped and the dragon flies off to landingTarget; otherwise it remounts through MountRPC.
	/// </summary>
	public void RePosition(int actualOwnerId, Vector3 actualPos, int actualLandingTarget)
	{
		this.ownerId = actualOwnerId;
		this.landPosition = actualPos;
		this.correctPos = actualPos;
		this.landingTarget = actualLandingTarget;
		this.rider = null;
		this.riderView = null;
		if (actualOwnerId != 0)
		{
			this.rider = PhotonPlayer.Find(actualOwnerId);
			var photonViews = FindObjectsOfType<PhotonView>();
			for (int i = 0; i < photonViews.Length; ++i)
			{
				if (photonViews[i].ownerId == actualOwnerId)
				{
					if (photonViews[i].gameObject.CompareTag("Player") || photonViews[i].gameObject.CompareTag("Enemy"))
					{
						this.riderView = photonViews[i];
						break;
					}
				}
			}

			if (this.riderView == null)
			{
				this.rider = null;
			}
		}

		if (this.rider == null)
		{
			Land(this.landingTarget);
		}
		else
		{
			this.MountRPC(this.rider.ID, this.riderView.viewID);
		}
	}

    /// <summary>
    /// The owner writes position, rotation and state as an int; receivers read them back in that
    /// order and replay Idle and Fly with repeat, so those restart their crossfade on each message.
    /// </summary>
    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
			stream.SendNext((int)dragonState);
		}
		else
		{
			correctPos = (Vector3)stream.ReceiveNext();
			correctRot = (Quaternion)stream.ReceiveNext();
			DragonState state = (DragonState)stream.ReceiveNext();
			Animate(state, state.ToString(), state == DragonState.Idle || state == DragonState.Fly);
		}
    }

    /// <summary>
    /// Runs after Update so that, on non-owner clients, the rider is pinned to the saddle after the
    /// dragon's own interpolation for the frame.
    /// </summary>
    void LateUpdate()
    {
        if (this.rider != null && this.riderView != null && this.landState == ReadyState.Landed && !this.photonView.isMine)
        {
            this.riderView.transform.position = this.saddle.position;
            this.riderView.transform.rotation = transform.rotation;
        }
    }

	private void Update()
	{
        this.photonView.ownerId = this.ownerId;
		switch (this.landState)
		{
		case ReadyState.Landed:
                if (!this.photonView.isMine)
                {
                    // Exponential smoothing: with lerpSpeed 5 at 60 fps, each frame closes about
                    // 8% of the gap to the streamed position.
                    transform.position = Vector3.Lerp(transform.position, correctPos, Time.deltaTime * lerpSpeed);
                    transform.rotation = Quaternion.Slerp(transform.rotation, correctRot, Time.deltaTime * slerpSpeed);
                }
                else
                {
                    // Once a second an unridden owned dragon casts down from 2 units above itself,
                    // up to 80. Example: dragon at y 10 and ground at y 3 gives origin 12, hit
                    // distance 9, and correctPos y 3.75.
                    if (this.rider == null && Time.time > this.nextGroundCheck)
                    {
                        this.nextGroundCheck = Time.time + 1;
                        float rayDist = 80;
                        Vector3 originOfRay = transform.position + Vector3.up * 2;
                        Ray downCheckRay = new Ray(originOfRay, Vector3.down);
                        if (MapRayIntersection.Raycast(Map.instance, downCheckRay, ref rayDist))
                        {
                            this.correctPos = (originOfRay + (rayDist * Vector3.down) + Vector3.up * 0.75f);
                        }
                    }

                    transform.position = Vector3.Lerp(transform.position, correctPos, Time.deltaTime * 10f);

                    // When the local player is the rider, the dragon is placed one unit behind
                    // that player each frame, so the player leads and the dragon follows.
                    bool isNeededPosCorrection = PhotonNetwork.player == this.rider;

                    if (isNeededPosCorrection)
                        transform.position = PlayerManager.me.transform.position - transform.forward * 1f;
                }
                break;
			case ReadyState.OnTheWayOfFlyPoint:
				{
					Vector3 diff = this.flyPosition - transform.position;
					float distance = diff.magnitude;
					// Speed falls with distance, so the climb slows as it nears flyPosition.
					// Example: 120 units gives 20 units per second, and the leg ends once the
					// distance drops below 36.
					float speed = distance / 6f;
					transform.position += transform.forward * Time.deltaTime * speed;
					// The dragon always moves along its forward axis and only turns toward the
					// target over time, so the path curves rather than heading straight.
					transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(diff), Time.deltaTime);
					if (speed < 6)
					{
						this.landState = ReadyState.OnTheWayOfLandPoint;
					}
				}
				break;
			case ReadyState.OnTheWayOfLandPoint:
				{
					Vector3 diff = this.landPosition - transform.position;
					float distance = diff.magnitude;
					// The divisor of 2 makes this leg end once the dragon is within 4 units of
					// landPosition, then it goes to Idle and the final descent.
					float speed = distance / 2f;
					transform.position += transform.forward * Time.deltaTime * speed;
					transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(diff), Time.deltaTime);
					if (speed < 2)
					{
						Animate(DragonState.Idle, "Idle", true);
						landState = ReadyState.Landing;
					}
				}
				break;
			case ReadyState.Landing:
				{
					Vector3 diff = this.landPosition - transform.position;
					Vector3 groundDiff = diff;
					groundDiff.y = 0;
					// The final approach moves straight along diff rather than forward, at four
					// times the remaining distance capped at 8, so it eases in until it is within
					// 0.05.
					float distance = Mathf.Min(diff.magnitude, 8f);
					transform.position += diff.normalized * Time.deltaTime * distance * 4;
					// Turning uses the horizontal direction only, so the dragon levels out instead
					// of pitching toward the ground.
					transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(groundDiff), Time.deltaTime * 4);
					if (distance < 0.05f)
					{
						landState = ReadyState.Landed;
					}
				}
				break;
		}

		if (Time.time > this.nextScream)
		{
			// The int overload of Random.Range excludes 13, so screams are 8 to 12 whole seconds
			// apart.
			this.nextScream = Time.time + Random.Range(8, 13);
			this.screamSound.Play();
		}
	}

	/// <summary>
	/// Mounting only works while landed. The local rider takes ownership, other clients receive the
	/// rider's id and view id, and the rider's Rigidbody goes kinematic so physics does not fight
	/// the saddle placement.
	/// </summary>
	public void Mount(PlayerManager playerManager)
	{
		if (this.landState == ReadyState.Landed)
		{
			this.ownerId = PhotonNetwork.player.ID; // change the owner to the mounted player
			dragonCam.SetActive(true);
			this.rider = PhotonNetwork.player;
			this.riderView = playerManager.GetComponent<PhotonView>();
			photonView.RPC("MountRPC", PhotonTargets.Others, rider.ID, playerManager.networkManager.myPhotonView.viewID);
			transform.localPosition += saddleOffset;
			Animate(DragonState.Fly, "Fly", true);
			riderView.GetComponentInChildren<Rigidbody>().isKinematic = true;
		}
	}

	public void Dismount()
	{
		this.ownerId = 0; // back to the server owned
		this.dragonCam.SetActive(false);
		this.riderView.GetComponentInChildren<Rigidbody>().isKinematic = false;
		this.rider = null;
		this.riderView = null;
		// Sending the same random value to every client makes all of them pick the same spawn
		// point once Land reduces it modulo the spawn count.
		int landTo = Random.Range(0, 999);
		photonView.RPC("DismountRPC", PhotonTargets.Others, landTo);
		Animate(DragonState.Idle, "Idle", true);
		Land(landTo);
	}

	public void Fire()
	{
		// Three-second cooldown measured from the last accepted call; calls made earlier are
		// ignored.
		if (Time.time > lastFire + 3f) // Cooldown
		{
			lastFire = Time.time;
			StartCoroutine(FireCoroutine(true));
			photonView.RPC("FireRPC", PhotonTargets.Others);
		}
	}

	IEnumerator FireCoroutine(bool isFromOwner = false)
	{
		this.fireSound.Play();
		Animate(DragonState.Fire, "Fire");
		yield return new WaitForSeconds(0.75f);
		this.fireStarted = Time.time;
		this.mouthFire.Play();
		// The loop runs only while this client owns the view, so on other clients it ends at once
		// and they show just the wind-up and mouth fire before returning to Fly.
		while (Time.time < (this.fireStarted + this.fireDuration) && this.photonView.ownerId == PhotonNetwork.player.ID)
		{

			if (isFromOwner)
			{
				// Team.None, used when the rider has no PlayerManager, makes every hit target take
				// damage.
				Team team = Team.None;
				if (this.riderView != null && this.riderView.GetComponent<PlayerManager>() != null)
				{
					team = this.riderView.GetComponent<PlayerManager>().playerTeam;
				}
				// Runs for scale 0.5 and 1.0: two sphere casts of radius 1 and lengths 7.5 and 15
				// on layer mask 256, so a target near the mouth can be hit by both in one tick.
				for (float scale = 0.5f; scale <= 1; scale += 0.5f)
				{
					playerHits = Physics.SphereCastAll(fireSpawn.position, 1, fireSpawn.forward, 15f * scale, 256);
					if (playerHits.Length > 0)
					{
						for (int i = 0; i < playerHits.Length; i++)
						{
							var n = playerHits[i].collider.GetComponent<NetworkManager>();
							if (team == Team.None || n.networkTeam != team)
							{
								// Make sure not to give points to the dragon owner team.
								PlayerManager.me.GiveDamage(playerHits[i].collider.GetComponent<NetworkManager>().photonView.owner, Constants.DragonFireDamage, true);
							}
						}
					}
				}
			}
			yield return new WaitForSeconds(0.05f);
		}
		Animate(DragonState.Fly, "Fly", true);
	}

	[PunRPC]
	public void MountRPC(int riderID, int photonViewID)
	{
		this.ownerId = riderID;
		this.rider = PhotonPlayer.Find(riderID);
		this.riderView = PhotonView.Find(photonViewID);
		this.riderView.transform.position = saddle.position;
		transform.localRotation = Quaternion.identity;
		Animate(DragonState.Fly, "Fly", true);
		riderView.GetComponentInChildren<Rigidbody>().isKinematic = true;
	}

	[PunRPC]
	public void DismountRPC(int landTo)
	{
		this.ownerId = 0;
		this.riderView.GetComponentInChildren<Rigidbody>().isKinematic = false;
		this.rider = null;
		this.riderView = null;
		Animate(DragonState.Idle, "Idle", true);
		Land(landTo);
	}

	[PunRPC]
	public void FireRPC()
	{
		StartCoroutine(FireCoroutine(false));
	}

	/// <summary>
	/// Animates an animation state.
	/// </summary>
	public void Animate(DragonState state, string anim, bool repeat = false)
	{
		// The condition reduces to repeat or a change of state; only a non-repeating call with the
		// current state is skipped.
		if ((!repeat && this.dragonState != state) || repeat) // Only if it's different, unless repeating.
		{
			this.dragonState = state;
			animator.CrossFade(anim, 1f); // scene just loaded causes exception so crossfade is more safe.
		}
	}

	/// <summary>
	/// If the rider leaves, every client clears the rider locally and sends the dragon to spawn
	/// index 0.
	/// </summary>
	void OnPhotonPlayerDisconnected(PhotonPlayer oldPlayer)
	{
		if (this.rider != null && this.rider == oldPlayer) // Player which riding the dragon left.
		{
			this.ownerId = 0;
			this.rider = null;
			this.riderView = null;
			Animate(DragonState.Idle, "Idle", true);
			Land(0); // Go back to the original spawn point.
		}
	}

	/// <summary>
	/// Starts a flight only from Landed; otherwise the call does nothing. landTo is reduced modulo
	/// the spawn count, so 537 with 4 spawns gives index 1. The ground is found by casting down 100
	/// from 50 above the spawn, and landPosition sits 0.7 above the hit.
	/// </summary>
	void Land(int landTo)
	{
		if (this.landState == ReadyState.Landed)
		{
			this.landState = ReadyState.OnTheWayOfFlyPoint;
			Animate(DragonState.Fly, "Fly", true);
			int landToTarget = landTo % GameManager.me.networkManager.dragonSpawnPositions.Length;
			this.landingTarget = landToTarget;
			Vector3 pos = GameManager.me.networkManager.dragonSpawnPositions[landToTarget].position + (Vector3.up * 50f);
			Ray landRay = new Ray (pos, Vector3.down);
			float distance = 100;
			if (MapRayIntersection.FarRaycast(Map.instance, landRay, ref distance))
			{
				this.landPosition = (pos + (distance * Vector3.down) + Vector3.up * 0.7f);
				// The apex is the midpoint raised by the full distance. Example: from (0,0,0) to
				// (100,0,0) gives (50,100,0). If the ray misses, both positions keep their earlier
				// values while the flight still starts.
				this.flyPosition = ((transform.position + landPosition) / 2) + Vector3.up * ((landPosition - transform.position).magnitude);
			}
		}
	}

	private DragonState dragonState;
	private Vector3 flyPosition;
	private ReadyState landState;
	private float nextGroundCheck = 0;
	private float nextScream = 0;
}
