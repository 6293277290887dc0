/*
 * Runs a rideable giant shared over Photon. The owning client streams position, rotation, state
 * and clip speed, and other clients ease toward what they receive. Mounting stores the rider's
 * player ID in ownerId, and Update copies ownerId into the PhotonView every frame, so a mount or
 * dismount hands control to that player. Mount and Dismount act locally and send MountRPC or
 * DismountRPC to the others. While riderless, the owner settles the giant onto the map surface.
 * FireCoroutine plays the attack everywhere, but only the owning client applies damage, during the
 * middle part of the swing.
 */
using UnityEngine;
using ExitGames.Client.Photon;
using System.Collections;

public class GiantManager : Photon.MonoBehaviour {
	public Transform saddle;
	public Transform damagePoint;
	public AudioSource painSound;
	public AudioSource walkSound;
	public AudioSource attackSound;

	[HideInInspector]
	public Animation animator;
	[HideInInspector]
	public int ownerId;

	private float nextPain;
	private float lastPain;
	private float nextGroundCheck;
	private float nextGiantRunSound;
	private float painDuration = 5f;

	/// <summary>
	/// Set on non-owners whenever a packet arrives; a mounted giant falls back to Idle once more
	/// than 0.25 s pass without one.
	/// </summary>
	private float lastReceivedData;

	/// <summary>
	/// Target position: the received value on non-owners, the ground-snapped position on the owner,
	/// and the root position after Start or ResetPosition.
	/// </summary>
	private Vector3 correctPos;
	private Quaternion correctRot;
	private float lerpSpeed = 5f;
	private float slerpSpeed = 5f;

	private PhotonPlayer rider;
	private PhotonView riderView;
	private GiantState GiantState;
	private Vector3 saddleOffset = new Vector3(0f, 1.36f, 0f);
	private Vector3 rootPosition;
	private RaycastHit[] playerHits;
	/// <summary>
	/// Starts true on the owner and false elsewhere; any serialization sets it true, and the
	/// owner's ground snap waits for it.
	/// </summary>
	private bool posDone;

	public bool IsMounted {
		get { return rider != null; }
	}

	void Awake() {
		// Get animator component
		animator = GetComponent<Animation>();
		// Set animation speed
		animator["Idle"].speed = 1f;
		animator["Attack"].speed = 0.6f;
		// Layer 1 puts Attack above Idle and Walk on layer 0, so the swing plays over them instead
		// of replacing them.
		animator["Attack"].layer = 1;
		animator["Walk"].speed = 1f;
		// Set up next pain
		NextGrumpy();
		// Set default for posDone
		posDone = photonView.isMine;
	}

	public void SetAnimSpeed(string anim, float speed) {
		animator[anim].speed = speed;
	}

	void Start() {
		// Set and keep track of the root transform position
		// Used for possible respawning
		rootPosition = transform.position;
		correctPos = rootPosition;
	}

	public void ResetPosition() {
		correctPos = rootPosition;
		transform.position = rootPosition;
	}

	/// <summary>
	/// Rebuilds the rider from an owner ID. It scans every PhotonView for the first one owned by
	/// that player and tagged Player or Enemy. If none is found, the rider is dropped and the giant
	/// stays unmounted. A match is mounted by calling MountRPC directly on this client only.
	/// </summary>
	public void RePosition(int actualOwnerId, Vector3 actualPos) {
		ownerId = actualOwnerId;
		correctPos = actualPos;
		rider = null;
		riderView = null;

		if (actualOwnerId != 0) {
			rider = PhotonPlayer.Find(actualOwnerId);
			PhotonView[] views = FindObjectsOfType<PhotonView>();
			foreach (PhotonView view in views) {
				if (view.ownerId == actualOwnerId) {
					if (view.gameObject.CompareTag("Player") || view.gameObject.CompareTag("Enemy")) {
						riderView = view;
						break;
					}
				}
			}
			if (riderView == null) {
				rider = null;
			}
		}

		if (rider != null) {
			MountRPC(rider.ID, riderView.viewID);
		}
	}

	/// <summary>
	/// Writes and reads must keep the same order: position, rotation, state as int, then the
	/// current state's clip speed.
	/// </summary>
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		posDone = true;
		if (stream.isWriting) {
			// This is our player == isMine
			// We own this player: send the others our data
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
			stream.SendNext((int)GiantState);
			stream.SendNext(animator[GiantState.ToString()].speed);
		} else {
			// This is someone else's player
			// We don't own this player: update the networking gameobjects for this player
			correctPos = (Vector3)stream.ReceiveNext();
			correctRot = (Quaternion)stream.ReceiveNext();
			GiantState state = (GiantState)stream.ReceiveNext();
			// Idle and Walk pass repeat, so they crossfade again on every packet; other states
			// crossfade only when the state changes.
			Animate(state, state.ToString(), state == GiantState.Idle || state == GiantState.Walk);
			// After Animate, GiantState always equals the received state, so the speed lands on
			// the clip that was just chosen.
			animator[this.GiantState.ToString()].speed = (float)stream.ReceiveNext();
			lastReceivedData = Time.time;
		}
	}

	void LateUpdate() {
		// Runs after Update, so on remote clients the rider is pinned to the saddle after other
		// movement this frame.
		if (rider != null && riderView != null && !photonView.isMine) {
			riderView.transform.position = saddle.position;
		}
	}

	void Update () {
		// Make sure the owner is right
		photonView.ownerId = ownerId;

		// Run pain sound
		if (Time.time > (lastPain + nextPain)) {
			painSound.Play();
			lastPain = Time.time;
			// Setup next pain
			NextGrumpy();
		}

		if (rider == null) {
			if (!photonView.isMine) {
				transform.position = Vector3.Lerp(transform.position, correctPos, Time.deltaTime * lerpSpeed);
				transform.rotation = Quaternion.Slerp(transform.rotation, correctRot, Time.deltaTime * slerpSpeed);
			}
			else {
				// Apply position but not at start
				if (posDone) {
					// don't always check ground position
					if (Time.time > nextGroundCheck) {
						// Casts down from 2 units above the target, up to 80 units. dist goes in
						// as the limit and is read back as the hit distance. Example: a target at
						// y 10 casts from y 12; a hit 5 units down moves the target to y 7.
						nextGroundCheck = Time.time + 1f;
						float dist = 80f;
						Vector3 eyes = correctPos + Vector3.up * 2f;
						Ray ray = new Ray(eyes, Vector3.down);
						if (MapRayIntersection.Raycast(Map.instance, ray, ref dist)) {
							correctPos = eyes + dist * Vector3.down;
						}
					}
					// Moves a factor of 10·deltaTime toward the target each frame, so it closes in
					// at a steady rate.
					transform.position = Vector3.Lerp(transform.position, correctPos, Time.deltaTime * 10f);
				}
			}
		} else {
			if (!photonView.isMine) {
				transform.position = Vector3.Lerp(transform.position, correctPos, Time.deltaTime * lerpSpeed);
				transform.rotation = Quaternion.Slerp(transform.rotation, correctRot, Time.deltaTime * slerpSpeed);

				// Idle if data is not onbound
				if (Time.time > lastReceivedData + 0.25f) {
					Animate(GiantState.Idle, "Idle", true);
				}

			} else if (rider == PhotonNetwork.player) {
				// Follow me
				transform.position = PlayerManager.me.transform.position + saddleOffset + (Vector3.down * 1.35f);
				PlayerManager.me.transform.forward = transform.forward;
				PlayerManager.me.cam.transform.localRotation = Quaternion.Euler(30f, 0f, 0f);
			}

			// The Walk clip's normalizedTime keeps growing while it loops, so the step sound plays
			// each time the clip advances half a cycle past the last mark.
			if (Mathf.Abs(animator["Walk"].normalizedTime - nextGiantRunSound) >= 0.5f) {
				nextGiantRunSound = animator["Walk"].normalizedTime;
				walkSound.Play();
			}
		}
	}

	/* Mounting */

	public void Mount(PlayerManager playerManager) {
		// Ownership moves to the local player, and others learn the rider through the RPC. The
		// rider's body turns kinematic so physics does not pull it off while it is carried.
		ownerId = PhotonNetwork.player.ID;
		playerManager.GetComponentInChildren<MouseLook>().CorrectLook(transform);
		rider = PhotonNetwork.player;
		riderView = playerManager.GetComponent<PhotonView>();
		photonView.RPC("MountRPC", PhotonTargets.Others, rider.ID, playerManager.networkManager.myPhotonView.viewID);
		transform.localPosition += saddleOffset;
		riderView.GetComponentInChildren<Rigidbody>().isKinematic = true;
	}

	public void Dismount() {
		ownerId = 0;
		// The rider's Rigidbody is restored before riderView is cleared, because that reference is
		// needed to reach it.
		riderView.GetComponentInChildren<Rigidbody>().isKinematic = false;
		rider = null;
		riderView = null;
		photonView.RPC("DismountRPC", PhotonTargets.Others);
		Animate(GiantState.Idle, "Idle", true);
		// Setting the targets to the current pose stops the easing from pulling the giant back to
		// stale values.
		correctPos = transform.position;
		correctRot = transform.rotation;
	}

	[PunRPC]
	public void MountRPC(int riderID, int photonViewID) {
		ownerId = riderID;
		rider = PhotonPlayer.Find(riderID);
		riderView = PhotonView.Find(photonViewID);
		riderView.transform.position = saddle.position;
		transform.localRotation = Quaternion.identity;
		Animate(GiantState.Walk, "Walk", true);
		riderView.GetComponentInChildren<Rigidbody>().isKinematic = true;
	}

	[PunRPC]
	public void DismountRPC() {
		ownerId = 0;
		riderView.GetComponentInChildren<Rigidbody>().isKinematic = false;
		rider = null;
		riderView = null;
		Animate(GiantState.Idle, "Idle", true);
		correctPos = transform.position;
		correctRot = transform.rotation;
	}

	[PunRPC]
	public void FireRPC() {
		// Remote clients replay the attack for sight and sound. Damage inside the coroutine needs
		// this client to own the view.
		if (!attackSound.isPlaying) {
			StartCoroutine(FireCoroutine(true));
		}
	}
	
	/* Animation handling */

	public void Animate(GiantState state, string anim, bool repeat = false) {
		// repeat forces a 0.5 s crossfade even when the state is unchanged; otherwise the
		// crossfade happens only on a state change.
		if ((!repeat && this.GiantState != state) || repeat) {
			this.GiantState = state;
			animator.CrossFade(anim, 0.5f);
		}
	}
	
	/* Attack handling */

	public void Fire() {
		// The attack sound still playing blocks a new swing, both here and in FireRPC.
		if (!attackSound.isPlaying) {
			StartCoroutine(FireCoroutine(true));
			photonView.RPC("FireRPC", PhotonTargets.Others);
		}
	}
	
	IEnumerator FireCoroutine(bool isFromOwner = false) {
		
		// Stop followed by Play restarts the clip from the beginning.
		animator.Stop("Attack");
		animator.Play("Attack");
		attackSound.Play();

		if (isFromOwner) {
			if (photonView.ownerId == PhotonNetwork.player.ID) {
				while (animator.IsPlaying("Attack")) {
					// Damage is applied on every frame whose normalizedTime lies between 0.4 and
					// 0.65, so one swing can hit on several frames.
					if (animator["Attack"].normalizedTime > 0.4f && animator["Attack"].normalizedTime < 0.65f) {
						
						// With no rider PlayerManager the team stays None, and every player hit
						// takes damage.
						Team team = Team.None;
						if (riderView != null && riderView.GetComponent<PlayerManager>() != null)
							team = riderView.GetComponent<PlayerManager>().playerTeam;

						// Apply realtime damage to the map blocks
						for (int i = -1; i <= 1; i++) {
							// Samples three points one unit apart along damagePoint.forward. It
							// only breaks blocks more than 1 unit above the giant's pivot, with
							// coordinates truncated toward zero by the int casts.
							Vector3 pos = damagePoint.position + damagePoint.forward * i;
							if (pos.y > transform.position.y + 1f) {
								Vector3i p = new Vector3i(
									(int)pos.x,
									(int)pos.y,
									(int)pos.z
								);
								DataBlock block = Map.instance.GetBlock(p);
								if (!block.IsEmpty()) {
									if (block.IsBreakable()) {
										Map.instance.ApplyDamage(p, ProjectileAmmoType.GiantAxe, true);
									}
								}
							}
						}

						// Apply damage to the players
						playerHits = Physics.SphereCastAll(damagePoint.position, 0.5f, damagePoint.forward, 0.01f, 256);
						if (playerHits.Length > 0) {
							for (int i = 0; i < playerHits.Length; i++) {
								NetworkManager networkManager = playerHits[i].collider.GetComponent<NetworkManager>();
								
								// Teamcheck
								if (team == Team.None || networkManager.networkTeam != team) {
									// The local PlayerManager deals the damage to the owner of
									// each hit player who is not on the rider's team.
									PlayerManager.me.GiveDamage(playerHits[i].collider.GetComponent<NetworkManager>().photonView.owner, Constants.GiantFireDamage, false);
								}
							}
						}
					}
					yield return null;
				}
			}
		}
		
	}
	
	/* How to handle disconnects */
	
	void OnPhotonPlayerDisconnected(PhotonPlayer oldPlayer) {
		// Clears the rider when that player leaves and drops back to Idle.
		if (rider != null && rider == oldPlayer) {
			ownerId = 0;
			rider = null;
			riderView = null;
			Animate(GiantState.Idle, "Idle", true);
		}
	}

	/* Checks and triggers */
	
	void NextGrumpy() {
		if (rider == null) {
			nextPain = Random.Range(10f, 13f);
		} else {
			nextPain = Random.Range(15f, 20f);
		}
	}

}
