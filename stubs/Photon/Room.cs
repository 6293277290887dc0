// Stand-in for the networking library's rooms and lobbies (PUN 1.x RoomInfo, Room, RoomOptions, TypedLobby, LobbyType); a Room is also the server's record.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class RoomInfo
{
	protected readonly Hashtable properties = new Hashtable();
	int count;

	internal RoomInfo(string name, int maxPlayers, bool open, bool visible)
	{
		this.name = name;
		this.maxPlayers = maxPlayers;
		this.open = open;
		this.visible = visible;
	}

	public string name { get; private set; }

	public Hashtable customProperties
	{
		get { return properties; }
	}

	public virtual int playerCount
	{
		get { return count; }
	}

	public int maxPlayers { get; set; }

	public bool open { get; set; }

	public bool visible { get; set; }

	internal void SetCount(int playerCount)
	{
		count = playerCount;
	}
}

public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal PhotonPlayer master;
	internal readonly string lobbyName;
	internal string[] lobbyProperties;
	int lastActor;

	internal Room(string name, RoomOptions options, string lobbyName) : base(name, options.MaxPlayers, options.IsOpen, options.IsVisible)
	{
		this.lobbyName = lobbyName;
		lobbyProperties = options.CustomRoomPropertiesForLobby;
		if (options.CustomRoomProperties != null)
			Merge(options.CustomRoomProperties);
	}

	public override int playerCount
	{
		get { return players.Count; }
	}

	/// <summary>
	/// This applies the change at once and ignores expectedValues and webForward; in PUN,
	/// expectedValues makes the server apply the change only if the room's current values match
	/// them.
	/// </summary>
	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		Merge(propertiesToSet);
		PhotonNetwork.SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
	}

	void Merge(Hashtable propertiesToSet)
	{
		foreach (KeyValuePair<object, object> entry in new List<KeyValuePair<object, object>>(propertiesToSet))
			properties[entry.Key] = entry.Value;
	}

	internal void Join(PhotonPlayer player)
	{
		player.ID = ++lastActor;
		players.Add(player);
		if (master == null)
			master = player;
	}

	// Removes the player; the lowest remaining ID becomes master if he was. Returns whether the master changed.
	internal bool Leave(PhotonPlayer player)
	{
		players.Remove(player);
		if (master != player)
			return false;
		master = players.Count > 0 ? players[0] : null;
		return master != null;
	}

	// What the lobby shows: only the properties listed for the lobby (null = all).
	internal RoomInfo Listing()
	{
		RoomInfo info = new RoomInfo(name, maxPlayers, open, visible);
		info.SetCount(playerCount);
		foreach (KeyValuePair<object, object> entry in properties)
			if (lobbyProperties == null || System.Array.IndexOf(lobbyProperties, entry.Key) >= 0)
				info.customProperties[entry.Key] = entry.Value;
		return info;
	}
}

public class RoomOptions
{
	public bool IsVisible = true;
	public bool IsOpen = true;
	public byte MaxPlayers;
	public Hashtable CustomRoomProperties;
	public string[] CustomRoomPropertiesForLobby = new string[0];
}

/// <summary>
/// Only Default exists in this stub; PUN's LobbyType also has SqlLobby and AsyncRandomLobby.
/// </summary>
public enum LobbyType : byte
{
	Default = 0
}

public class TypedLobby
{
	public string Name;
	public LobbyType Type;
	public static readonly TypedLobby Default = new TypedLobby();

	public TypedLobby()
	{
		Name = string.Empty;
	}

	public TypedLobby(string name, LobbyType type)
	{
		Name = name;
		Type = type;
	}

	public bool IsDefault
	{
		get { return string.IsNullOrEmpty(Name) && Type == LobbyType.Default; }
	}
}
