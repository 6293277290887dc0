// Stand-in for the ads SDK's mediation consent calls (GoogleMobileAds.Api.Mediation.*): each keeps what it was given for a reader.
namespace GoogleMobileAds.Api.Mediation.AppLovin
{
	public static class AppLovin
	{
		public static bool? consent;

		public static void SetHasUserConsent(bool hasUserConsent)
		{
			consent = hasUserConsent;
		}
	}
}

namespace GoogleMobileAds.Api.Mediation.UnityAds
{
	public static class UnityAds
	{
		public static bool? consent;

		public static void SetGDPRConsentMetaData(bool consentMetaData)
		{
			consent = consentMetaData;
		}
	}
}

namespace GoogleMobileAds.Api.Mediation.Vungle
{
	public enum VungleConsent
	{
		ACCEPTED,
		DENIED
	}

	public static class Vungle
	{
		public static VungleConsent? consent;

		public static void UpdateConsentStatus(VungleConsent consentStatus, string consentMessageVersion)
		{
			consent = consentStatus;
		}
	}
}
