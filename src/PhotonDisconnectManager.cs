/*
 * Keeps one persistent object that stops or resumes the sun light thread on app pause and quit,
 * and when online disconnects and returns to the Menu scene.
 */
using UnityEngine;
using Mivalix.Ads;

public class PhotonDisconnectManager : MonoBehaviour
{
	static bool instantiated = false;
	
	private void Awake()
	{
		if (!instantiated)
		{
			instantiated = true;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(gameObject);	
		}
	}
	
	void OnApplicationPause(bool pause)
	{
		Debug.Log("APP PAUSE: " + pause);
		SunLightComputer.runThread = !pause;
		
		if(!PhotonNetwork.offlineMode)
		{
			if(PhotonNetwork.connected == true)
			{
				// A pause while an ad is shown keeps the connection.
				if (pause == true && !AdManager.isAdShown)
				{
					PhotonNetwork.Disconnect();
					Application.LoadLevel("Menu");
				}
			}
			else
			{
				Application.LoadLevel("Menu");
			}
		}
	}
	
	void OnApplicationQuit()
	{
		if(PhotonNetwork.connected == true)
		{
			SunLightComputer.runThread = false;
			PhotonNetwork.Disconnect();
			Application.LoadLevel("Menu");
		}
	}
}
