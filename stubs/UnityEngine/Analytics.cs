// Stand-in for Unity Analytics (UnityEngine.Analytics): each event is written to the host log as "analytics: <event> ...".
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Analytics
{
	/// <summary>
	/// Unity's AnalyticsResult also has values such as TooManyItems, SizeLimitReached,
	/// TooManyRequests and UnsupportedPlatform, which this stub lacks.
	/// </summary>
	public enum AnalyticsResult
	{
		Ok,
		NotInitialized,
		AnalyticsDisabled,
		InvalidData
	}

	public enum ScreenName
	{
		None,
		MainMenu,
		Settings,
		Map,
		Lose,
		Win,
		Pause
	}

	public enum AdvertisingNetwork
	{
		None,
		AdMob,
		AppLovin,
		UnityAds,
		Vungle
	}

	public static class AnalyticsEvent
	{
		/// <summary>
		/// Every event in this stub returns Ok, whatever its data; Unity's events can fail, for
		/// example with NotInitialized or AnalyticsDisabled.
		/// </summary>
		static AnalyticsResult Log(string text)
		{
			EngineHost.AddLog("analytics: " + text);
			return AnalyticsResult.Ok;
		}

		static string Data(IDictionary<string, object> eventData)
		{
			if (eventData == null || eventData.Count == 0)
				return "";
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in eventData)
				sb.Append(' ').Append(kv.Key).Append('=').Append(System.Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture));
			return sb.ToString();
		}

		public static AnalyticsResult GameStart(IDictionary<string, object> eventData = null)
		{
			return Log("game_start" + Data(eventData));
		}

		public static AnalyticsResult GameOver(string name = null, IDictionary<string, object> eventData = null)
		{
			return Log("game_over" + (name != null ? " " + name : "") + Data(eventData));
		}

		public static AnalyticsResult Custom(string eventName, IDictionary<string, object> eventData = null)
		{
			return Log(eventName + Data(eventData));
		}

		public static AnalyticsResult ScreenVisit(ScreenName screenName, IDictionary<string, object> eventData = null)
		{
			return Log("screen_visit " + screenName + Data(eventData));
		}

		public static AnalyticsResult AdStart(bool rewarded, AdvertisingNetwork network = AdvertisingNetwork.None, string placementId = null, IDictionary<string, object> eventData = null)
		{
			return Log("ad_start rewarded=" + rewarded + " network=" + network + (placementId != null ? " placement=" + placementId : "") + Data(eventData));
		}

		public static AnalyticsResult AdComplete(bool rewarded, AdvertisingNetwork network = AdvertisingNetwork.None, string placementId = null, IDictionary<string, object> eventData = null)
		{
			return Log("ad_complete rewarded=" + rewarded + " network=" + network + (placementId != null ? " placement=" + placementId : "") + Data(eventData));
		}
	}
}
