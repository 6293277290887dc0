// Stand-in for the networking library (PUN 1.x PhotonNetwork) and its server, in process; PhotonHandler is its hidden per-frame object.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine;

public static class PhotonNetwork
{
	public static ServerSettings PhotonServerSettings = new ServerSettings();
	public static TypedLobby lobby = TypedLobby.Default;
	public static int sendRate = 20;
	public static int sendRateOnSerialize = 10;
	/// <summary>
	/// Not read by this class, so setting it false holds nothing back; in PUN, false pauses the
	/// dispatch of incoming RPCs and updates.
	/// </summary>
	public static bool isMessageQueueRunning = true;

	internal static PhotonPlayer localPlayer = new PhotonPlayer(true, -1, string.Empty);
	internal static Room currentRoom;
	internal static readonly List<Room> rooms = new List<Room>();
	static bool isOffline, isConnected, inLobby;
	static volatile bool disconnectQueued;
	static float connectTime, nextSerializeTime;
	static PhotonHandler handler;
	static Thread mainThread;

	const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	public static PhotonPlayer player
	{
		get { return localPlayer; }
	}

	public static Room room
	{
		get { return currentRoom; }
	}

	public static PhotonPlayer[] playerList
	{
		get { return currentRoom != null ? currentRoom.players.ToArray() : new PhotonPlayer[] { localPlayer }; }
	}

	public static bool offlineMode
	{
		get { return isOffline; }
		// Switching offline mode on raises no callback here; PUN calls OnConnectedToMaster when it
		// is turned on.
		set
		{
			if (value == isOffline)
				return;
			if (value && isConnected)
			{
				Debug.LogError("Can't start OFFLINE mode while connected!");
				return;
			}
			isOffline = value;
			currentRoom = null;
			localPlayer.ID = value ? 1 : -1;
			if (value)
				StartHandler();
		}
	}

	public static bool connected
	{
		get { return isOffline || isConnected; }
	}

	public static bool connectedAndReady
	{
		get { return connected; }
	}

	public static ClientState connectionStateDetailed
	{
		get
		{
			if (!connected)
				return ClientState.Disconnected;
			if (currentRoom != null)
				return ClientState.Joined;
			return inLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
		}
	}

	public static bool insideLobby
	{
		get { return inLobby; }
	}

	public static bool isMasterClient
	{
		get { return isOffline || (currentRoom != null && currentRoom.master == localPlayer); }
	}

	// Offline: the engine's Time.time; online: seconds since the connection was made.
	public static double time
	{
		get
		{
			if (isOffline)
				return Time.time;
			// PUN gives the server's clock here instead, shared by every client in the room.
			return isConnected ? Time.realtimeSinceStartup - connectTime : 0.0;
		}
	}

	public static int countOfPlayersOnMaster
	{
		// Counts only this client, where PUN reports the server-wide number of players outside
		// rooms.
		get { return isConnected && currentRoom == null ? 1 : 0; }
	}

	public static int countOfRooms
	{
		get { return rooms.Count; }
	}

	public static int countOfPlayersInRooms
	{
		get
		{
			int count = 0;
			foreach (Room r in rooms)
				count += r.playerCount;
			return count;
		}
	}

	// Connects at once (or fails when PhotonHost.ConnectionFails) and joins PhotonNetwork.lobby, as autoJoinLobby does.
	public static bool ConnectUsingSettings(string gameVersion)
	{
		// gameVersion is ignored, so clients are not kept apart by version as PUN keeps them.
		if (connected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'.");
			return false;
		}
		StartHandler();
		if (PhotonHost.ConnectionFails)
		{
			// The cause is passed as a string here; PUN passes a DisconnectCause value.
			SendMonoMessage("OnFailedToConnectToPhoton", "ExceptionOnConnect");
			return true;
		}
		isConnected = true;
		connectTime = Time.realtimeSinceStartup;
		SendMonoMessage("OnConnectedToPhoton", null);
		JoinLobby(lobby);
		return true;
	}

	public static bool JoinLobby(TypedLobby typedLobby)
	{
		if (!isConnected || currentRoom != null)
			return false;
		lobby = typedLobby ?? TypedLobby.Default;
		inLobby = true;
		SendMonoMessage("OnJoinedLobby", null);
		SendMonoMessage("OnReceivedRoomListUpdate", null);
		return true;
	}

	// The visible rooms of the lobby joined, as the lobby lists them.
	public static RoomInfo[] GetRoomList()
	{
		List<RoomInfo> list = new List<RoomInfo>();
		if (inLobby)
			foreach (Room r in rooms)
				if (r.visible && r.lobbyName == lobby.Name)
					list.Add(r.Listing());
		return list.ToArray();
	}

	public static bool CreateRoom(string roomName)
	{
		return CreateRoom(roomName, new RoomOptions(), null);
	}

	// A room created without a named lobby goes to the lobby the client is in.
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!connected || currentRoom != null)
		{
			Debug.LogError("CreateRoom failed. Client is not on Master Server or not yet ready to call operations.");
			return false;
		}
		if (!isOffline)
		{
			if (string.IsNullOrEmpty(roomName))
				roomName = Guid.NewGuid().ToString();
			if (FindRoom(roomName) != null)
			{
				SendMonoMessage("OnPhotonCreateRoomFailed", new object[] { (short)32766, "A game with the specified id already exist." });
				return true;
			}
		}
		string lobbyName = typedLobby != null && !typedLobby.IsDefault ? typedLobby.Name : (inLobby ? lobby.Name : string.Empty);
		Room r = new Room(roomName, roomOptions ?? new RoomOptions(), lobbyName);
		r.Join(localPlayer);
		if (!isOffline)
			rooms.Add(r);
		currentRoom = r;
		inLobby = false;
		SendMonoMessage("OnCreatedRoom", null);
		SendMonoMessage("OnJoinedRoom", null);
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		if (!isConnected || currentRoom != null)
		{
			Debug.LogError("JoinRoom failed. Client is not on Master Server or not yet ready to call operations.");
			return false;
		}
		Room r = FindRoom(roomName);
		if (r == null || !r.open || (r.maxPlayers > 0 && r.playerCount >= r.maxPlayers))
		{
			object[] codeAndMessage = r == null ? new object[] { (short)32758, "Game does not exist" }
				: !r.open ? new object[] { (short)32764, "Game closed" } : new object[] { (short)32765, "Game full" };
			SendMonoMessage("OnPhotonJoinRoomFailed", codeAndMessage);
			return true;
		}
		r.Join(localPlayer);
		currentRoom = r;
		inLobby = false;
		SendMonoMessage("OnJoinedRoom", null);
		return true;
	}

	internal static Room FindRoom(string roomName)
	{
		foreach (Room r in rooms)
			if (r.name == roomName)
				return r;
		return null;
	}

	// From another thread the disconnect is only queued; the handler object carries it out on the next frame.
	public static void Disconnect()
	{
		if (mainThread != null && Thread.CurrentThread != mainThread)
		{
			disconnectQueued = true;
			return;
		}
		if (isOffline)
		{
			isOffline = false;
			currentRoom = null;
			localPlayer.ID = -1;
			SendMonoMessage("OnDisconnectedFromPhoton", null);
			return;
		}
		if (!isConnected)
			return;
		Room left = currentRoom;
		if (left != null)
		{
			left.Leave(localPlayer);
			if (left.playerCount == 0)
				rooms.Remove(left);
			currentRoom = null;
			localPlayer.ID = -1;
		}
		isConnected = false;
		inLobby = false;
		if (left != null)
			SendMonoMessage("OnLeftRoom", null);
		SendMonoMessage("OnDisconnectedFromPhoton", null);
	}

	public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
	{
		if (isOffline || currentRoom == null || !isMasterClient)
			return false;
		// Takes effect at once on this client; PUN asks the server, and OnMasterClientSwitched
		// arrives later.
		currentRoom.master = masterClientPlayer;
		SendMonoMessage("OnMasterClientSwitched", masterClientPlayer);
		return true;
	}

	/// <summary>
	/// Empty: RPCs are added to PhotonHost.Sent when called, so there is nothing to flush; PUN
	/// sends its queued commands here.
	/// </summary>
	public static void SendOutgoingCommands()
	{
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
	{
		// group is ignored, no room is required and nothing is added to PhotonHost.Sent; PUN needs
		// a room and sends the instantiation to the other clients.
		return InstantiateFor(localPlayer, prefabName, position, rotation);
	}

	internal static GameObject InstantiateFor(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
	{
		GameObject prefab = Resources.Load<GameObject>(prefabName);
		if (prefab == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ".");
			return null;
		}
		PhotonView.instantiatingOwner = owner;
		try
		{
			return (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
		}
		finally
		{
			PhotonView.instantiatingOwner = null;
		}
	}

	// Online, every RPC that leaves this client is recorded in PhotonHost.Sent; those meant for this client run at once.
	internal static void RPC(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
	{
		bool toSelf = target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered && (target != PhotonTargets.MasterClient || isMasterClient);
		if (!isOffline)
		{
			if (currentRoom == null)
			{
				Debug.LogError("RPC " + methodName + " failed: not in a room.");
				return;
			}
			// Buffered targets are only recorded; nothing replays them to players added later, as
			// PUN's server does.
			if (target != PhotonTargets.MasterClient || !toSelf)
				PhotonHost.Sent.Add(new PhotonHost.Message(view.viewID, methodName, target, parameters));
		}
		if (toSelf)
			ExecuteRpc(view, methodName, parameters, localPlayer);
	}

	internal static void RPC(PhotonView view, string methodName, PhotonPlayer targetPlayer, object[] parameters)
	{
		if (targetPlayer == localPlayer)
			ExecuteRpc(view, methodName, parameters, localPlayer);
		else if (!isOffline)
			PhotonHost.Sent.Add(new PhotonHost.Message(view.viewID, methodName, targetPlayer, parameters));
	}

	// Runs every [PunRPC] method of that name whose parameters fit the arguments (a trailing PhotonMessageInfo is supplied).
	internal static void ExecuteRpc(PhotonView view, string methodName, object[] parameters, PhotonPlayer sender)
	{
		bool found = false;
		foreach (MonoBehaviour behaviour in Behaviours(view))
		{
			for (Type type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			{
				foreach (MethodInfo method in type.GetMethods(Methods))
				{
					if (method.Name != methodName || !method.IsDefined(typeof(PunRPC), true))
						continue;
					object[] args = FitArguments(method.GetParameters(), parameters, new PhotonMessageInfo(sender, view));
					if (args == null)
						continue;
					found = true;
					Invoke(method, behaviour, args);
				}
			}
		}
		if (!found)
			Debug.LogError("PhotonView with ID " + view.viewID + " has no [PunRPC] method \"" + methodName + "\" that takes " + parameters.Length + " argument(s) of the types sent.");
	}

	static List<MonoBehaviour> Behaviours(PhotonView view)
	{
		List<MonoBehaviour> list = new List<MonoBehaviour>();
		foreach (MonoBehaviour behaviour in view.GetComponentsInChildren<MonoBehaviour>(true))
			if (behaviour.gameObject == view.gameObject)
				list.Add(behaviour);
		return list;
	}

	static object[] FitArguments(ParameterInfo[] ps, object[] parameters, PhotonMessageInfo info)
	{
		int n = ps.Length;
		if (n == parameters.Length + 1 && ps[n - 1].ParameterType == typeof(PhotonMessageInfo))
			n--;
		if (n != parameters.Length)
			return null;
		for (int i = 0; i < n; i++)
		{
			Type t = ps[i].ParameterType;
			if (parameters[i] == null ? t.IsValueType : !t.IsInstanceOfType(parameters[i]))
				return null;
		}
		if (n == ps.Length)
			return parameters;
		object[] args = new object[ps.Length];
		parameters.CopyTo(args, 0);
		args[n] = info;
		return args;
	}

	static void Invoke(MethodInfo method, object target, object[] args)
	{
		try
		{
			method.Invoke(target, args);
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
	}

	// Calls OnPhotonSerializeView(stream, info) on every behaviour of the view that has it.
	internal static void SerializeView(PhotonView view, PhotonStream stream)
	{
		PhotonMessageInfo info = new PhotonMessageInfo(view.owner, view);
		foreach (MonoBehaviour behaviour in Behaviours(view))
			for (Type type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
				foreach (MethodInfo method in type.GetMethods(Methods))
					if (method.Name == "OnPhotonSerializeView" && method.GetParameters().Length == 2)
						Invoke(method, behaviour, new object[] { stream, info });
	}

	// A callback goes by SendMessage to every active GameObject holding a MonoBehaviour (the argument is passed only to a method that takes one).
	internal static void SendMonoMessage(string methodName, object argument)
	{
		HashSet<GameObject> sent = new HashSet<GameObject>();
		foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
			if (sent.Add(behaviour.gameObject))
				behaviour.gameObject.SendMessage(methodName, argument, SendMessageOptions.DontRequireReceiver);
	}

	static void StartHandler()
	{
		mainThread = Thread.CurrentThread;
		if (handler == null)
		{
			GameObject go = new GameObject("PhotonMono");
			UnityEngine.Object.DontDestroyOnLoad(go);
			handler = go.AddComponent<PhotonHandler>();
		}
	}

	// Per frame: a queued disconnect, then the views that are mine write their streams (online, with others in the room).
	internal static void Service()
	{
		mainThread = Thread.CurrentThread;
		if (disconnectQueued)
		{
			disconnectQueued = false;
			Disconnect();
		}
		if (isOffline || currentRoom == null || currentRoom.playerCount < 2 || Time.realtimeSinceStartup < nextSerializeTime)
			return;
		nextSerializeTime = Time.realtimeSinceStartup + 1f / sendRateOnSerialize;
		foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
		{
			if (!view.isMine)
				continue;
			PhotonStream stream = new PhotonStream(true, null);
			SerializeView(view, stream);
			if (stream.Count > 0)
				PhotonHost.Sent.Add(new PhotonHost.Message(view.viewID, "OnPhotonSerializeView", PhotonTargets.Others, stream.ToArray()));
		}
	}

	internal static void Reset()
	{
		PhotonServerSettings = new ServerSettings();
		lobby = TypedLobby.Default;
		sendRate = 20;
		sendRateOnSerialize = 10;
		isMessageQueueRunning = true;
		localPlayer = new PhotonPlayer(true, -1, string.Empty);
		currentRoom = null;
		rooms.Clear();
		isOffline = isConnected = inLobby = disconnectQueued = false;
		nextSerializeTime = 0f;
		mainThread = Thread.CurrentThread;
		PhotonView.lastViewID = 0;
	}
}

public class PhotonHandler : MonoBehaviour
{
	void Update()
	{
		PhotonNetwork.Service();
	}
}
