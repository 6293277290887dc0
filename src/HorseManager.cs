/*
 * Runs a rideable horse shared over Photon, using the same scheme as the giant. The owner streams
 * pose, state and clip speed, remote clients ease toward them, and Update copies ownerId into the
 * PhotonView every frame. When riderless, the horse plays Grumpy at random 5–8 s gaps and returns
 * to Idle 2.5 s after each one. The owner keeps it on the map surface. When mounted, it follows
 * the local rider, and a hoof sound repeats at a rate tied to the current clip's speed.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public class HorseManager : Photon.MonoBehaviour {
	public Transform saddle;
	public AudioSource grumpySouund;
	public AudioSource horserunSound;

	[HideInInspector]
	public Animation animator;
	[HideInInspector]
	public int ownerId;

	private float nextGrumpy;
	private float lastGrumpy;
	private float nextGroundCheck;
	private float nextHorseRunSound;
	/// <summary>
	/// Time after a Grumpy start before Update pushes the horse back to Idle.
	/// </summary>
	private float grumpyDuration = 2.5f;

	private Vector3 correctPos;
	private Quaternion correctRot;
	private float lerpSpeed = 5f;
	private float slerpSpeed = 5f;

	private PhotonPlayer rider;
	private PhotonView riderView;
	private HorseState horseState;
	/// <summary>
	/// Lifts the horse when mounting, and sets the horse's position above the rider each frame
	/// while the local player rides.
	/// </summary>
	private Vector3 saddleOffset = new Vector3(0f, 1.36f, 0f);
	private Vector3 rootPosition;
	private bool posDone;
	
	public bool IsMounted {
		get { return rider != null; }
	}

	void Awake() {
		// Get animator component
		animator = GetComponent<Animation>();
		// Set animation speed
		animator["Idle"].speed = 0.5f;
		animator["Grumpy"].speed = 1f;
		animator["Run"].speed = 1.5f;
		// Set up next grumpy
		NextGrumpy();
		// Set default for posDone
		posDone = photonView.isMine;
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
	/// Finds the first PhotonView owned by the given player and tagged Player or Enemy, then mounts
	/// it locally through MountRPC. Without a match, the horse is left riderless.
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
	/// The field order written here must match the order read below: position, rotation, state as
	/// int, clip speed.
	/// </summary>
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		posDone = true;
		if (stream.isWriting) {
			// This is our player == isMine
			// We own this player: send the others our data
			stream.SendNext(transform.position);
			stream.SendNext(transform.rotation);
			stream.SendNext((int)horseState);
			stream.SendNext(animator[horseState.ToString()].speed);
		} else {
			// This is someone else's player
			// We don't own this player: update the networking gameobjects for this player
			correctPos = (Vector3)stream.ReceiveNext();
			correctRot = (Quaternion)stream.ReceiveNext();
			// This local shadows the field; Animate then updates the field, which the speed line
			// below reads.
			HorseState horseState = (HorseState)stream.ReceiveNext();
			Animate(horseState, horseState.ToString(), horseState == HorseState.Idle || horseState == HorseState.Run);
			animator[this.horseState.ToString()].speed = (float)stream.ReceiveNext();
		}
	}

	void LateUpdate() {
		if (rider != null && riderView != null && !photonView.isMine) {
			riderView.transform.position = saddle.position;
		}
	}

	void Update () {
		// Make sure the owner is right
		photonView.ownerId = ownerId;

		if (rider == null) {
			// Run grumpy sound
			if (Time.time > (lastGrumpy + nextGrumpy)) {
				Animate(HorseState.Grumpy, "Grumpy", false);
				grumpySouund.Play();
				lastGrumpy = Time.time;
				// Setup next grumpy
				NextGrumpy();
			}
			// From 2.5 s after the last Grumpy onward, Idle is crossfaded again on every frame.
			if (Time.time > (lastGrumpy + grumpyDuration)) {
				Animate(HorseState.Idle, "Idle", true);
			}

			if (!photonView.isMine) {
				transform.position = Vector3.Lerp(transform.position, correctPos, Time.deltaTime * lerpSpeed);
				transform.rotation = Quaternion.Slerp(transform.rotation, correctRot, Time.deltaTime * slerpSpeed);
			}
			else {
				// Apply position but not at start
				if (posDone) {
					// don't always check ground position
					if (Time.time > nextGroundCheck) {
						nextGroundCheck = Time.time + 1f;
						float dist = 80f;
						Vector3 eyes = correctPos + Vector3.up * 2f;
						Ray ray = new Ray(eyes, Vector3.down);
						if (MapRayIntersection.Raycast(Map.instance, ray, ref dist)) {
							// Unlike the giant, the horse sits 1.4 above the hit point. Example: a
							// cast from y 12 hitting 5 down gives y 8.4.
							correctPos = eyes + dist * Vector3.down + Vector3.up * 1.4f;
						}
					}
					transform.position = Vector3.Lerp(transform.position, correctPos, Time.deltaTime * 10f);
				}
			}
		} else {
			if (!photonView.isMine) {
				transform.position = Vector3.Lerp(transform.position, correctPos, Time.deltaTime * lerpSpeed);
				transform.rotation = Quaternion.Slerp(transform.rotation, correctRot, Time.deltaTime * slerpSpeed);
			}
			else if (rider == PhotonNetwork.player) {
				// Follow me
				transform.position = PlayerManager.me.transform.position + saddleOffset;
			}

			if (Time.time > nextHorseRunSound) {
				// The gap shrinks as the clip speeds up. Run at speed 1.5 gives 0.7 / 1.5 ≈ 0.47 s
				// between sounds.
				nextHorseRunSound = Time.time + 0.7f / animator[horseState.ToString()].speed;
				horserunSound.Play();
			}
		}
	}

	/* Mounting */

	public void Mount(PlayerManager playerManager) {
		ownerId = PhotonNetwork.player.ID;
		playerManager.GetComponentInChildren<MouseLook>().CorrectHorseLook(transform);
		rider = PhotonNetwork.player;
		riderView = playerManager.GetComponent<PhotonView>();
		// Others get the rider's player ID and the network manager's view ID, and mount through
		// MountRPC.
		photonView.RPC("MountRPC", PhotonTargets.Others, rider.ID, playerManager.networkManager.myPhotonView.viewID);
		transform.localPosition += saddleOffset;
		riderView.GetComponentInChildren<Rigidbody>().isKinematic = true;
	}

	public void Dismount() {
		ownerId = 0;
		// The Rigidbody must be restored while riderView is still set.
		riderView.GetComponentInChildren<Rigidbody>().isKinematic = false;
		rider = null;
		riderView = null;
		photonView.RPC("DismountRPC", PhotonTargets.Others);
		Animate(HorseState.Idle, "Idle", true);
		// Resetting the targets to the current pose keeps the easing from snapping back.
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
		// A mounted horse runs, with repeat forcing the crossfade.
		Animate(HorseState.Run, "Run", true);
		riderView.GetComponentInChildren<Rigidbody>().isKinematic = true;
	}

	[PunRPC]
	public void DismountRPC() {
		ownerId = 0;
		riderView.GetComponentInChildren<Rigidbody>().isKinematic = false;
		rider = null;
		riderView = null;
		Animate(HorseState.Idle, "Idle", true);
		correctPos = transform.position;
		correctRot = transform.rotation;
	}
	
	/* Animation handling */

	public void Animate(HorseState state, string anim, bool repeat = false) {
		// repeat forces the crossfade; without it, nothing happens when the state is unchanged.
		if ((!repeat && horseState != state) || repeat) {
			horseState = state;
			animator.CrossFade(anim, 0.5f);
		}
	}
	
	/* How to handle disconnects */
	
	void OnPhotonPlayerDisconnected(PhotonPlayer oldPlayer) {
		// A departing rider frees the horse; ownerId 0 is copied into the view on the next Update.
		if (rider != null && rider == oldPlayer) {
			ownerId = 0;
			rider = null;
			riderView = null;
			Animate(HorseState.Idle, "Idle", true);
		}
	}

	/* Checks and triggers */
	
	void NextGrumpy() {
		// Unlike the giant, the gap is the same whether mounted or not.
		nextGrumpy = Random.Range(5f, 8f);
	}

}
