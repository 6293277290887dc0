// Stand-in for the networking library's view component (PUN 1.x PhotonView): view ID, owner, RPCs, ownership.
using UnityEngine;

public class PhotonView : MonoBehaviour
{
	internal static PhotonPlayer instantiatingOwner;
	internal static int lastViewID;
	int viewIdValue, ownerIdValue;
	bool ready;

	// Views of an object made by PhotonNetwork.Instantiate belong to its owner; scene views to nobody (0).
	void Init()
	{
		if (ready)
			return;
		ready = true;
		if (instantiatingOwner != null)
			ownerIdValue = instantiatingOwner.ID;
		if (viewIdValue == 0)
			viewIdValue = ++lastViewID;
	}

	void Awake()
	{
		Init();
	}

	public int viewID
	{
		get
		{
			Init();
			return viewIdValue;
		}
	}

	public int ownerId
	{
		get
		{
			Init();
			return ownerIdValue;
		}
		set
		{
			Init();
			ownerIdValue = value;
		}
	}

	public PhotonPlayer owner
	{
		get { return PhotonPlayer.Find(ownerId); }
	}

	// An unowned view (or one whose owner left) belongs to the master client.
	public bool isMine
	{
		get { return ownerId == PhotonNetwork.player.ID || (owner == null && PhotonNetwork.isMasterClient); }
	}

	public static PhotonView Get(Component component)
	{
		return component.GetComponent<PhotonView>();
	}

	public static PhotonView Find(int viewID)
	{
		foreach (PhotonView view in FindObjectsOfType<PhotonView>())
			if (view.viewID == viewID)
				return view;
		return null;
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.RPC(this, methodName, target, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		PhotonNetwork.RPC(this, methodName, targetPlayer, parameters);
	}

	public void TransferOwnership(int newOwnerId)
	{
		ownerId = newOwnerId;
	}
}
