// Host calls of the networking stand-in (not library API): the test or example plays the server and the other players through these.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonHost
{
	// One message that left this client: an RPC (method, target = PhotonTargets or PhotonPlayer, args) or a serialized stream (method "OnPhotonSerializeView", args = the values written).
	public class Message
	{
		public readonly int viewID;
		public readonly string method;
		public readonly object target;
		public readonly object[] args;

		public Message(int viewID, string method, object target, object[] args)
		{
			this.viewID = viewID;
			this.method = method;
			this.target = target;
			this.args = args;
		}

		public override string ToString()
		{
			return "view " + viewID + " " + method + " -> " + target + " (" + string.Join(", ", args) + ")";
		}
	}

	public static readonly List<Message> Sent = new List<Message>();

	// When true, ConnectUsingSettings fails with OnFailedToConnectToPhoton.
	public static bool ConnectionFails;

	static readonly Dictionary<PhotonPlayer, List<GameObject>> avatars = new Dictionary<PhotonPlayer, List<GameObject>>();

	public static void Reset()
	{
		PhotonNetwork.Reset();
		Sent.Clear();
		ConnectionFails = false;
		avatars.Clear();
	}

	// A room made elsewhere, in the lobby named lobbyName, holding playerCount players ("Player1".., the first is master); all props are listed in the lobby.
	public static Room AddRoom(string name, Hashtable props, string lobbyName, int playerCount, int maxPlayers, bool open = true)
	{
		Room room = new Room(name, new RoomOptions { CustomRoomProperties = props, MaxPlayers = (byte)maxPlayers, IsOpen = open }, lobbyName);
		room.lobbyProperties = null;
		for (int i = 0; i < playerCount; i++)
		{
			PhotonPlayer p = new PhotonPlayer(false, 0, string.Empty);
			room.Join(p);
			p.name = "Player" + p.ID;
		}
		PhotonNetwork.rooms.Add(room);
		if (PhotonNetwork.insideLobby && PhotonNetwork.lobby.Name == lobbyName)
			PhotonNetwork.SendMonoMessage("OnReceivedRoomListUpdate", null);
		return room;
	}

	// A player joins the current room: raises OnPhotonPlayerConnected.
	public static PhotonPlayer AddRemotePlayer(string name, Hashtable props = null)
	{
		PhotonPlayer p = new PhotonPlayer(false, 0, name);
		if (props != null)
			foreach (KeyValuePair<object, object> entry in props)
				p.customProperties[entry.Key] = entry.Value;
		PhotonNetwork.room.Join(p);
		PhotonNetwork.SendMonoMessage("OnPhotonPlayerConnected", p);
		return p;
	}

	// The player's PhotonNetwork.Instantiate as this client sees it: owned by him, not mine.
	public static GameObject AddRemoteAvatar(PhotonPlayer player, string prefabName, Vector3 position, Quaternion rotation)
	{
		GameObject go = PhotonNetwork.InstantiateFor(player, prefabName, position, rotation);
		if (!avatars.ContainsKey(player))
			avatars[player] = new List<GameObject>();
		avatars[player].Add(go);
		return go;
	}

	// The player leaves: his avatars go, the master passes on if he was master (OnMasterClientSwitched), then OnPhotonPlayerDisconnected.
	public static void RemoveRemotePlayer(PhotonPlayer player)
	{
		List<GameObject> list;
		if (avatars.TryGetValue(player, out list))
		{
			foreach (GameObject go in list)
				if (go != null)
					Object.Destroy(go);
			avatars.Remove(player);
		}
		Room room = PhotonNetwork.room;
		if (room.Leave(player))
			PhotonNetwork.SendMonoMessage("OnMasterClientSwitched", room.master);
		PhotonNetwork.SendMonoMessage("OnPhotonPlayerDisconnected", player);
	}

	// An RPC from a remote player arrives: runs the [PunRPC] method on the view's object (PhotonMessageInfo.sender = from).
	public static void DeliverRPC(PhotonPlayer from, PhotonView view, string method, params object[] args)
	{
		PhotonNetwork.ExecuteRpc(view, method, args, from);
	}

	// A serialized stream from the view's owner arrives: OnPhotonSerializeView with a reading stream over the values.
	public static void DeliverStream(PhotonView view, params object[] values)
	{
		PhotonNetwork.SerializeView(view, new PhotonStream(false, values));
	}
}
