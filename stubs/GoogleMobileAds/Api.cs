// Stand-in for the mobile ads SDK (GoogleMobileAds.Api): ads load at once; Show raises opening at once, (reward,) closed on
// a later frame (or when AdsHost lets a held ad go) and logs a line. No real ads.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public static class MobileAds
	{
		/// <summary>
		/// Does nothing here, unlike the SDK, which starts its initialization.
		/// </summary>
		public static void Initialize(string appId)
		{
		}
	}

	public class AdRequest
	{
		public readonly Dictionary<string, string> Extras = new Dictionary<string, string>();

		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class Reward : EventArgs
	{
	}

	public class RewardBasedVideoAd
	{
		static readonly RewardBasedVideoAd instance = new RewardBasedVideoAd();
		bool loaded;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<EventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;
		public event EventHandler<Reward> OnAdRewarded;

		public static RewardBasedVideoAd Instance
		{
			get { return instance; }
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		/// <summary>
		/// The unit id and request are ignored and OnAdFailedToLoad is never raised, whereas a load
		/// through the SDK can fail.
		/// </summary>
		public void LoadAd(AdRequest request, string adUnitId)
		{
			loaded = true;
			if (OnAdLoaded != null)
				OnAdLoaded(this, EventArgs.Empty);
		}

		public void Show()
		{
			if (!loaded)
				return;
			loaded = false;
			EngineHost.AddLog("ad: rewarded shown");
			if (OnAdOpening != null)
				OnAdOpening(this, EventArgs.Empty);
			AdsHost.Shown(() =>
			{
				if (OnAdRewarded != null)
					OnAdRewarded(this, new Reward());
				if (OnAdClosed != null)
					OnAdClosed(this, EventArgs.Empty);
			});
		}

		public string MediationAdapterClassName()
		{
			// A fixed name, where the SDK reports the adapter of the network that served the ad.
			return "stand-in";
		}
	}

	public class InterstitialAd
	{
		bool loaded;

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<EventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public InterstitialAd(string adUnitId)
		{
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		public void LoadAd(AdRequest request)
		{
			loaded = true;
			if (OnAdLoaded != null)
				OnAdLoaded(this, EventArgs.Empty);
		}

		public void Show()
		{
			if (!loaded)
				return;
			loaded = false;
			EngineHost.AddLog("ad: interstitial shown");
			if (OnAdOpening != null)
				OnAdOpening(this, EventArgs.Empty);
			AdsHost.Shown(() =>
			{
				if (OnAdClosed != null)
					OnAdClosed(this, EventArgs.Empty);
			});
		}

		public void Destroy()
		{
			loaded = false;
		}
	}
}
