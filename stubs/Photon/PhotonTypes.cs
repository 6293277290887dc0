// Stand-in for the networking library's small types (PUN 1.x API): Photon.MonoBehaviour, PunRPC, PhotonTargets, PhotonMessageInfo, PhotonStream, settings, regions, states, AlmostEquals.
using System;
using System.Collections.Generic;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView
		{
			get { return PhotonView.Get(this); }
		}
	}
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets
{
	All,
	Others,
	MasterClient,
	AllBuffered,
	OthersBuffered,
	AllViaServer,
	AllBufferedViaServer
}

/// <summary>
/// Only the sender and view are carried; PUN's version also gives a timestamp of when the message
/// was sent.
/// </summary>
public struct PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	public readonly PhotonView photonView;

	public PhotonMessageInfo(PhotonPlayer player, PhotonView view)
	{
		sender = player;
		photonView = view;
	}
}

public class PhotonStream
{
	readonly bool write;
	readonly List<object> data = new List<object>();
	int readIndex;

	public PhotonStream(bool write, object[] incomingData)
	{
		this.write = write;
		if (incomingData != null)
			data.AddRange(incomingData);
	}

	public bool isWriting
	{
		get { return write; }
	}

	public int Count
	{
		get { return data.Count; }
	}

	public void SendNext(object obj)
	{
		data.Add(obj);
	}

	public object ReceiveNext()
	{
		return data[readIndex++];
	}

	public object[] ToArray()
	{
		return data.ToArray();
	}
}

public enum CloudRegionCode
{
	eu = 0,
	us = 1,
	asia = 2,
	jp = 3,
	none = 4,
	au = 5,
	usw = 6,
	sa = 7,
	cae = 8,
	kr = 9,
	@in = 10,
	ru = 11,
	rue = 12
}

public class ServerSettings
{
	public string AppID = string.Empty;
	public CloudRegionCode PreferredRegion = CloudRegionCode.none;

	public void UseCloud(string cloudAppid, CloudRegionCode code)
	{
		AppID = cloudAppid;
		PreferredRegion = code;
	}
}

public enum ClientState
{
	Disconnected,
	ConnectedToMaster,
	JoinedLobby,
	Joined
}

public static class Extensions
{
	public static bool AlmostEquals(this float target, float second, float floatDiff)
	{
		return Math.Abs(target - second) < floatDiff;
	}
}
