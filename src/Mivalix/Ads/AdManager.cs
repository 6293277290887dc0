/*
 * Wraps mobile interstitial and rewarded video ads behind static methods and events, throttling
 * requests and shows with timers and pausing the game while an ad is up. Init must run once to
 * create a persistent AdManager object, apply consent flags, initialize the ad SDK and attach
 * rewarded-ad handlers. The Load methods then request or reuse an ad, and the Show methods display
 * it when no ad is on screen and the cooldown has passed. Showing sets adState, which LateUpdate
 * consumes on the next frame to pause audio, start a background watchdog and mark the Photon
 * player inactive. Closing reverses this; if the watchdog runs out first, it disconnects and
 * LateUpdate loads the Menu scene.
 */
using UnityEngine;
using System.Collections;
using GoogleMobileAds.Api;
using GoogleMobileAds.Api.Mediation.UnityAds;
using GoogleMobileAds.Api.Mediation.AppLovin;
using GoogleMobileAds.Api.Mediation.Vungle;
using System;
using System.Threading;

namespace Mivalix.Ads
{

	public class AdManager : MonoBehaviour {

		public static bool noAds = false;
		
		/// <summary>
		/// Cooldowns are in seconds of Time.time. The next-show times start far in the past so the
		/// first show of each kind is allowed at once, and the last-request times start at -100 so
		/// the 15-second request throttle lets the first load through.
		/// </summary>
		public static float interstitialDelay = 120;
		public static float rewardDelay = 60;
		static float nextInterstitialTime = -1000;
		static float nextRewardAdTime = -1000;
		static float lastInterstitialRequest = -100;
		static float lastRewardRequest = -100;
		
		public static event Action<bool> OnInterstitialLoaded;
		public static event Action OnInterstitialOpening;
		public static event Action OnInterstitialFailedToLoad;
		public static event Action OnInterstitialClosed;

		public static event Action<bool> OnRewardAdLoaded;
		public static event Action OnRewardAdClosed;
		public static event Action OnRewardAdOpening;
		public static event Action OnRewardAdFailedToLoad;
		public static event Action<string> OnRewardComplete;

		public static event Action OnAppLeaving;

		static string appIdAndroid = "ANDROID_APP_ID_PLACEHOLDER";
		static string insterstitialIdAndroid = "ANDROID_INTERSTITIAL_UNIT_ID_PLACEHOLDER";
		static string rewardIdAndroid = "ANDROID_REWARD_UNIT_ID_PLACEHOLDER";


		static string appIdIOS = "IOS_APP_ID_PLACEHOLDER";
		static string insterstitialIdIOS = "IOS_INTERSTITIAL_UNIT_ID_PLACEHOLDER";
		static string rewardIdIOS = "IOS_REWARD_UNIT_ID_PLACEHOLDER";
		
		public enum AdState {None, Starting, Finished};
		/// <summary>
		/// Set by PauseGame and ResumeGame and consumed once by LateUpdate, which resets it to None
		/// every frame.
		/// </summary>
		private static AdState adState = AdState.None;

		public static bool isAdShown = false;
		static float timeScale;
		/// <summary>
		/// Pause flag of the audio listener saved when an ad starts and restored when it finishes.
		/// </summary>
		static bool audState;
		static Thread watchDogThread;
		/// <summary>
		/// Written by the watchdog thread and loaded, then cleared, in LateUpdate.
		/// </summary>
		static string sceneToLoad;
		
		/// <summary>
		/// Does nothing in the editor, so there isAdShown stays false and time never freezes. Saves
		/// the current time scale so ResumeGame can restore it.
		/// </summary>
		static void PauseGame(bool reward)
		{
			if(! Application.isEditor)
			{
				isAdShown = true;
				adState = AdState.Starting;
				timeScale = Time.timeScale;
				Time.timeScale = 0;
				UnityEngine.Analytics.AnalyticsEvent.AdStart(reward, UnityEngine.Analytics.AdvertisingNetwork.None);
				
				Debug.Log("Ad Shown Pause");
			}
		}

		static void ResumeGame(bool reward)
		{
			if(! Application.isEditor)
			{
				isAdShown = false;
				adState = AdState.Finished;
				Time.timeScale = timeScale;
				UnityEngine.Analytics.AnalyticsEvent.AdComplete(reward, UnityEngine.Analytics.AdvertisingNetwork.None);
				
				Debug.Log("Ad Shown Resume");
			}
		}

		/// <summary>
		/// On Starting, audio is paused, the watchdog started, and the player's state property set
		/// to false (only if it already exists) before the master role is handed to another active
		/// player. On Finished the watchdog is interrupted and audio and state are restored.
		/// </summary>
		void LateUpdate()
		{
			switch(adState)
			{
			case AdState.Starting:
				audState = AudioListener.pause;
				AudioListener.pause = true;
				StartWatchDogThread();
				if(PhotonNetwork.player.CustomProperties.ContainsKey("state"))
					PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() {{"state", false}});

				ChangeMasterClient();				
				break;
				
			case AdState.Finished:
				AbortWatchDogThread();
				AudioListener.pause = audState;
				if(PhotonNetwork.player.CustomProperties.ContainsKey("state"))
					PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() {{"state", true}});

				break;
			}
			adState = AdState.None;
			if (sceneToLoad != null)
			{
				Application.LoadLevel(sceneToLoad);
				sceneToLoad = null;
			}
		}
		/// <summary>
		/// Only the master client acts. It keeps the index of the last other player whose state is
		/// true; with players [self, A false, B true, C true] master goes to C. If none qualify the
		/// master stays, and SendOutgoingCommands pushes the change out at once.
		/// </summary>
		public static void ChangeMasterClient()
		{
			if(PhotonNetwork.isMasterClient)
			{
				int trueIndex = -1;
				for (int i = 0; i < PhotonNetwork.playerList.Length; i++) 
				{
					PhotonPlayer p = PhotonNetwork.playerList[i];
					if(p.CustomProperties.ContainsKey("state") && PhotonNetwork.player.ID != p.ID)
					{
						bool state = (bool)p.CustomProperties["state"];
						if(state)
						{
							trueIndex = i;
						}
						
					}
				}
				if(trueIndex >= 0)
				{
					Debug.Log("New Master Client Set Manually As: " + PhotonNetwork.playerList[trueIndex].NickName);
					PhotonNetwork.SetMasterClient(PhotonNetwork.playerList[trueIndex]);
					PhotonNetwork.SendOutgoingCommands();
				}
			}
		}

		/// <summary>
		/// The initialized flag makes repeat calls do nothing. Consent is applied before the SDK is
		/// initialized, and on platforms other than Android and iOS the app id is an empty string.
		/// </summary>
		public static void Init()
		{
			if(! initialized)
			{
				initialized = true;
				var go = new GameObject("AdManager");
				go.AddComponent<AdManager>();
				GameObject.DontDestroyOnLoad(go);
				
				initialized = true;

				SetGDPRStatus();
				GoogleMobileAds.Api.MobileAds.Initialize(Application.platform == RuntimePlatform.Android ? appIdAndroid :(Application.platform == RuntimePlatform.IPhonePlayer ? appIdIOS : string.Empty));
				
				AddListeners();
			}
		}
		/// <summary>
		/// Any running watchdog is interrupted first so only one timer is live; as a background
		/// thread it will not keep the process alive.
		/// </summary>
		static void StartWatchDogThread () {
			AbortWatchDogThread ();
			watchDogThread = new Thread (WatchDogLoop);
			watchDogThread.IsBackground = true;
			watchDogThread.Start ();
		}
		
		static void AbortWatchDogThread () {
			if (watchDogThread != null) {
				watchDogThread.Interrupt ();
				watchDogThread = null;
			}
		}
		/// <summary>
		/// Sleeps 62 seconds in total; an interrupt during a sleep throws
		/// ThreadInterruptedException, which the catch absorbs, so an ad that finishes in time
		/// cancels the disconnect.
		/// </summary>
		static void WatchDogLoop() {
			try {
				Thread.Sleep(60000);
				Thread.Sleep(2000);
				PhotonNetwork.Disconnect ();
				sceneToLoad = "Menu";
				Debug.Log("Photon Disconnected Due To Background Inactivity");
			} catch
			{
				Debug.Log("Background Thread Abort");
			}
		}

		/// <summary>
		/// A stored NoAds value of 1 blocks interstitials only; the rewarded path never checks
		/// noAds.
		/// </summary>
		void Start()
		{
			noAds = PlayerPrefs.GetInt ("NoAds", 0) == 1;
		}

		#region gdpr
		static bool gdprStatus;

		static void AddListeners()
		{
			RewardBasedVideoAd.Instance.OnAdClosed += Instance_OnRewardAdClosed;
			RewardBasedVideoAd.Instance.OnAdLoaded += Instance_OnRewardAdLoaded;
			RewardBasedVideoAd.Instance.OnAdOpening += Instance_OnRewardAdOpening;
			RewardBasedVideoAd.Instance.OnAdFailedToLoad += Instance_OnRewardAdFailedToLoad;
			RewardBasedVideoAd.Instance.OnAdLeavingApplication += Instance_OnRewardAdLeavingApplication;
			RewardBasedVideoAd.Instance.OnAdRewarded += Instance_OnRewardAdRewarded;
		}

		/// <summary>
		/// Consent comes from the GDPR PlayerPrefs key, defaulting to off, and is pushed to the
		/// three mediation adapters. The same flag decides whether requests carry the npa extra.
		/// </summary>
		public static void SetGDPRStatus()
		{
			gdprStatus = PlayerPrefs.GetInt("GDPR", 0) == 1;
			AppLovin.SetHasUserConsent(gdprStatus);
			UnityAds.SetGDPRConsentMetaData(gdprStatus);
			Vungle.UpdateConsentStatus(gdprStatus ? VungleConsent.ACCEPTED : VungleConsent.DENIED, "1.0.0");
		}

		#endregion

		public static void TestSuite()
		{
		}

		#region reward

		static bool showRewardOnLoad;
		static bool initialized;
		
		static void Instance_OnRewardAdClosed (object sender, EventArgs e)
		{
			if(OnRewardAdClosed != null)
				OnRewardAdClosed();
			
			ResumeGame(true);
			LoadRewardAd();
		}
		
		/// <summary>
		/// Reports whether an immediate show was asked, then shows the ad if so and nothing else is
		/// on screen.
		/// </summary>
		static void Instance_OnRewardAdLoaded (object sender, EventArgs e)
		{
			if(OnRewardAdLoaded != null)
				OnRewardAdLoaded(showRewardOnLoad);
			
			if(showRewardOnLoad && ! isAdShown)
				ShowRewarded();
		}
		
		static void Instance_OnRewardAdOpening (object sender, EventArgs e)
		{
			if(OnRewardAdOpening != null)
				OnRewardAdOpening();
		}
		
		/// <summary>
		/// Backdating the last request by 15 seconds lifts the request throttle: a failure at t=100
		/// sets it to 85, so any load after t=100 may request again.
		/// </summary>
		static void Instance_OnRewardAdFailedToLoad (object sender, EventArgs e)
		{
			showRewardOnLoad = false;
			lastRewardRequest = Time.time - 15;
			if(OnRewardAdFailedToLoad != null)
				OnRewardAdFailedToLoad();
		}
		
		static void Instance_OnRewardAdLeavingApplication (object sender, EventArgs e)
		{
			if(OnAppLeaving != null)
				OnAppLeaving();
			
			ResumeGame(true);
			LoadRewardAd();
		}
		
		static void Instance_OnRewardAdRewarded (object sender, Reward e)
		{
			if(OnRewardComplete != null)
				OnRewardComplete(((RewardBasedVideoAd)sender).MediationAdapterClassName());
		}
		
		/// <summary>
		/// Does nothing while an ad is up or during the reward cooldown. An already loaded ad goes
		/// straight to the loaded handler; otherwise a request is sent at most once per 15 seconds,
		/// marked non-personalized when consent is off.
		/// </summary>
		public static void LoadRewardAd(bool showOnLoad = false)
		{
			if(! isAdShown && Time.time > nextRewardAdTime)
			{
				showRewardOnLoad = showOnLoad;
				
				if(RewardBasedVideoAd.Instance.IsLoaded())
				{
					Instance_OnRewardAdLoaded(RewardBasedVideoAd.Instance, new EventArgs());
				}
				else if(Time.time > lastRewardRequest+15)
				{
					lastRewardRequest = Time.time;
					var req = new AdRequest.Builder().Build();
					if(! gdprStatus)
						req.Extras.Add("npa","1");
					RewardBasedVideoAd.Instance.LoadAd(req, Application.platform == RuntimePlatform.Android ? rewardIdAndroid :(Application.platform == RuntimePlatform.IPhonePlayer ? rewardIdIOS : string.Empty));
				}
			}
		}
		
		/// <summary>
		/// The cooldown starts at show time: shown at t=30 with rewardDelay 60, the next reward ad
		/// is allowed after t=90.
		/// </summary>
		public static void ShowRewarded()
		{
			if(! isAdShown && Time.time > nextRewardAdTime && RewardBasedVideoAd.Instance.IsLoaded())
			{
				PauseGame(true);
				showRewardOnLoad = false;
				
				RewardBasedVideoAd.Instance.Show();
				nextRewardAdTime = Time.time + rewardDelay;
			}
		}
		#endregion
		
		#region Interstitial
		static bool showInterstitialOnLoad;

		/// <summary>
		/// Same throttle as the reward path plus the noAds check. Each request builds a fresh
		/// InterstitialAd with its own handlers, since a shown interstitial is discarded.
		/// </summary>
		public static void LoadInterstitial(bool showOnLoad = false)
		{
			if(! noAds && ! isAdShown && Time.time > nextInterstitialTime)
			{
				showInterstitialOnLoad = showOnLoad;
				
				if(interstitial != null && interstitial.IsLoaded())
				{
					Interstitial_OnAdLoaded(interstitial, new EventArgs());
				}
				else if(Time.time > lastInterstitialRequest + 15)
				{
					lastInterstitialRequest = Time.time;
				
					interstitial = new InterstitialAd(Application.platform == RuntimePlatform.Android ? insterstitialIdAndroid : (Application.platform == RuntimePlatform.IPhonePlayer ? insterstitialIdIOS : string.Empty));
					interstitial.OnAdLoaded += Interstitial_OnAdLoaded;
					interstitial.OnAdClosed += Interstitial_OnAdClosed;
					interstitial.OnAdFailedToLoad += Interstitial_OnAdFailedToLoad;
					interstitial.OnAdOpening += Interstitial_OnAdOpening;
					interstitial.OnAdLeavingApplication += Interstitial_OnAdLeavingApplication;

					var req = new AdRequest.Builder().Build();
					if(! gdprStatus)
						req.Extras.Add("npa","1");
					interstitial.LoadAd(req);
				}
			}
		}

		static void UnRegiesterEvents(InterstitialAd inter)
		{
			inter.OnAdLoaded -= Interstitial_OnAdLoaded;
			inter.OnAdClosed -= Interstitial_OnAdClosed;
			inter.OnAdFailedToLoad -= Interstitial_OnAdFailedToLoad;
			inter.OnAdOpening -= Interstitial_OnAdOpening;
			inter.OnAdLeavingApplication -= Interstitial_OnAdLeavingApplication;
		}

		
		/// <summary>
		/// Handlers are detached and the field cleared before resuming, then a new interstitial is
		/// preloaded without auto-show.
		/// </summary>
		static void Interstitial_OnAdClosed (object sender, EventArgs e)
		{
			UnRegiesterEvents((InterstitialAd)sender);
			interstitial = null;
			
			if(OnInterstitialClosed != null)
				OnInterstitialClosed();
			
			ResumeGame(false);
			LoadInterstitial();
		}
		
		/// <summary>
		/// Storing the sender keeps the loaded instance for ShowInterstitial.
		/// </summary>
		static void Interstitial_OnAdLoaded (object sender, EventArgs e)
		{
			interstitial = (InterstitialAd)sender;
			
			if(OnInterstitialLoaded != null)
				OnInterstitialLoaded(showInterstitialOnLoad);
			
			if(showInterstitialOnLoad && ! isAdShown)
				ShowInterstitial();
		}
		
		static void Interstitial_OnAdOpening (object sender, EventArgs e)
		{
			if(OnInterstitialOpening != null)
				OnInterstitialOpening();
		}
		
		/// <summary>
		/// Backdates the request time as the reward failure handler does, so the next load can
		/// retry immediately.
		/// </summary>
		static void Interstitial_OnAdFailedToLoad (object sender, EventArgs e)
		{
			UnRegiesterEvents((InterstitialAd)sender);
			lastInterstitialRequest = Time.time - 15;
			showInterstitialOnLoad = false;
			if(OnInterstitialFailedToLoad != null)
				OnInterstitialFailedToLoad();
		}

		static void Interstitial_OnAdLeavingApplication (object sender, EventArgs e)
		{
			UnRegiesterEvents((InterstitialAd)sender);
			interstitial = null;
			showInterstitialOnLoad = false;
			
			if(OnAppLeaving != null)
				OnAppLeaving();
			
			ResumeGame(false);
			LoadInterstitial();
		}
		
		/// <summary>
		/// The field is cleared before Show so the same ad is never shown twice; the closed and
		/// leaving handlers reach it through sender.
		/// </summary>
		public static void ShowInterstitial()
		{
			if(! noAds && ! isAdShown && Time.time > nextInterstitialTime && interstitial != null && interstitial.IsLoaded())
			{
				PauseGame(false);
				showInterstitialOnLoad = false;
				var inter = interstitial;
				interstitial = null;
				inter.Show();
				nextInterstitialTime = Time.time + interstitialDelay;
			}
		}
		/// <summary>
		/// Latest requested or loaded interstitial; null after a show, close or leave.
		/// </summary>
		static InterstitialAd interstitial;
		#endregion
	}
}
