/*
 * Keeps a siege weapon's aim and rider in step across Photon clients. The owner streams rotations,
 * and other clients store them and ease toward them each frame. Fire, mount and dismount are
 * relayed by RPC to the other clients, which call the matching SiegeWeaponManager method. The
 * locally tracked ownerId is copied into the photonView every frame, so mount, dismount and a
 * rider's disconnect all change who owns the view.
 */
using UnityEngine;

public class SiegeWeaponNetworkManager : Photon.MonoBehaviour
{
	private SiegeWeaponManager swm;
	private PhotonView myPhotonView;
	private int ownerId;

	//for lerping
	private Quaternion correctShaftRot = Quaternion.identity;
	private Quaternion correctRootRot = Quaternion.identity;

	private void Awake()
	{
		this.myPhotonView = PhotonView.Get(this);
	}

	private void Start()
	{
		this.swm = GetComponent<SiegeWeaponManager>();
	}

	/// <summary>
	/// Write and read orders must match. A ballista sends its model rotation, then its shaft
	/// rotation. Other types send only the root rotation. The reader takes the first value as the
	/// root and a second only for a ballista.
	/// </summary>
	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if(stream.isWriting)
		{
			if(this.swm.type == SiegeWeaponType.Ballista)
			{
				stream.SendNext(this.swm.model.transform.rotation);
				stream.SendNext(this.swm.shaft.transform.rotation);
			}
			else
			{
				stream.SendNext(this.swm.transform.rotation);
			}
		}
		else
		{
			this.correctRootRot = (Quaternion)stream.ReceiveNext();

			if(this.swm.type == SiegeWeaponType.Ballista)
			{
				this.correctShaftRot = (Quaternion)stream.ReceiveNext();
			}
		}
	}

	private void Update()
	{
		//making it possible for master client (or owner) to change it later
		this.photonView.ownerId = this.ownerId;

		if(!this.photonView.isMine)
		{
			if(this.swm.type == SiegeWeaponType.Ballista)
			{
				// A factor of deltaTime times 5 closes about 8% of the remaining gap per frame at
				// 60 fps, smoothing the jumps between stream updates.
				this.swm.model.transform.rotation = Quaternion.Lerp(this.swm.model.transform.rotation, this.correctRootRot, Time.deltaTime * 5);
				this.swm.shaft.transform.rotation = Quaternion.Lerp(this.swm.shaft.transform.rotation, this.correctShaftRot, Time.deltaTime * 5);
			}
			else if(this.swm.type == SiegeWeaponType.Catapult)
			{
				this.swm.transform.rotation = Quaternion.Lerp(this.swm.transform.rotation, this.correctRootRot, Time.deltaTime * 5);
			}
		}
	}

	public void FireSiegeWeapon(Vector3 position, Vector3 angle, float speed)
	{
		// Vectors are split into floats for the RPC. Others excludes the sender, which fires its
		// own shot locally.
		this.RPCOthers("FireSiegeWeaponRPC", position.x, position.y, position.z, angle.x, angle.y, angle.z, speed);
	}

	[PunRPC]
	private void FireSiegeWeaponRPC(float positionX, float positionY, float positionZ, float angleX, float angleY, float angleZ, float speed)
	{
		// Receivers fire with false and Team.None rather than the shooter's values.
		this.swm.FireSiegeWeapon(false, new Vector3(positionX, positionY, positionZ), new Vector3(angleX, angleY, angleZ), speed, Team.None);
	}

	public void MountSiegeWeapon(int playerID)
	{
		this.ownerId = playerID;

		this.RPCOthers("MountSiegeWeaponRPC", playerID);
	}

	[PunRPC]
	private void MountSiegeWeaponRPC(int playerID)
	{
		this.ownerId = playerID;

		swm.Mount(playerID, false);
	}

	public void DismountSiegeWeapon()
	{
		this.ownerId = 0;
		this.RPCOthers("DismountSiegeWeaponRPC");
	}

	[PunRPC]
	private void DismountSiegeWeaponRPC()
	{
		this.ownerId = 0;

		this.swm.Dismount();
	}

	/// <summary>
	/// Clearing ownerId here returns the weapon to no owner when its rider leaves without
	/// dismounting.
	/// </summary>
	private void OnPhotonPlayerDisconnected(PhotonPlayer oldPlayer)
	{
		//if owner gets disconnected, set owner to 0

		if(this.ownerId == oldPlayer.ID)
		{
			this.ownerId = 0;
			this.swm.Dismount();
		}
	}

	//RPC wrappers

	private void RPCAll(string methodName, params object[] parameters)
	{
		this.myPhotonView.RPC(methodName, PhotonTargets.All, parameters);
	}

	private void RPCOthers(string methodName, params object[] parameters)
	{
		this.myPhotonView.RPC(methodName, PhotonTargets.Others, parameters);
	}
	
	private void RPCMaster(string methodName, params object[] parameters)
	{
		this.myPhotonView.RPC(methodName, PhotonTargets.MasterClient, parameters);
	}
	
	private void RPCPlayer(string methodName, PhotonPlayer player, params object[] parameters)
	{
		this.myPhotonView.RPC(methodName, player, parameters);
	}
}
