// Stand-in for the networking library's player (PUN 1.x PhotonPlayer): ID, name, live custom properties.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class PhotonPlayer
{
	readonly Hashtable properties = new Hashtable();
	public readonly bool isLocal;

	internal PhotonPlayer(bool isLocal, int actorID, string name)
	{
		this.isLocal = isLocal;
		ID = actorID;
		this.name = name;
	}

	public int ID { get; internal set; }

	public string name { get; set; }

	public string NickName
	{
		get { return name; }
		set { name = value; }
	}

	public Hashtable customProperties
	{
		get { return properties; }
	}

	public Hashtable CustomProperties
	{
		get { return properties; }
	}

	// Merges at once and raises OnPhotonPlayerPropertiesChanged(new object[] { player, props }).
	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		// expectedValues and webForward are ignored here; in PUN, expectedValues makes the server
		// apply the change only while the current values still match them.
		foreach (KeyValuePair<object, object> entry in new List<KeyValuePair<object, object>>(propertiesToSet))
			properties[entry.Key] = entry.Value;
		PhotonNetwork.SendMonoMessage("OnPhotonPlayerPropertiesChanged", new object[] { this, propertiesToSet });
	}

	public static PhotonPlayer Find(int ID)
	{
		if (PhotonNetwork.room != null)
		{
			foreach (PhotonPlayer p in PhotonNetwork.room.players)
				if (p.ID == ID)
					return p;
			return null;
		}
		return PhotonNetwork.player.ID == ID ? PhotonNetwork.player : null;
	}

	public override string ToString()
	{
		return "#" + ID + " '" + name + "'";
	}
}
