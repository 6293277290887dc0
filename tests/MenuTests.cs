/*
 * Boots the phone into the menu and drives its screens through simulated clicks, checking what
 * each choice saves and starts: consent passed to the ad networks, the remote config file, sound
 * and look speed options, store purchases, the offline map strip and load, and the rate prompt.
 * The last test calls AudioManager directly. Results are read from PlayerPrefs, logged URLs and
 * permissions, shown text and static flags of the ad and purchase classes.
 */
using System.IO;
using System.Linq;
using GoogleMobileAds.Api.Mediation.AppLovin;
using GoogleMobileAds.Api.Mediation.UnityAds;
using GoogleMobileAds.Api.Mediation.Vungle;
using Mivalix.Ads;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The menu's jobs from the first launch: consent, remote config, options, purchases, offline start, rate prompt,
// and the AudioManager's public calls.
public class MenuTests
{
	[Theory]
	[InlineData("Allow", 1, true)]
	[InlineData("Don't Allow", -1, false)]
	public void ConsentIsStoredPassedToTheAdNetworksAndCanBeAskedAgain(string answer, int gdpr, bool consent)
	{
		Phone.Boot();
		// Nothing but the consent question shows until it is answered.
		Assert.False(Phone.Shows("START GAME"));
		Phone.Do("click More");
		Assert.True(Phone.Logged("url: http://policy.example/cookiepolicy_hammer.html"));
		Phone.Do("click " + answer);
		// The saved answer is 1 for Allow and -1 for Don't Allow.
		Assert.Equal(gdpr, PlayerPrefs.GetInt("GDPR"));
		Assert.Equal(consent, AppLovin.consent);
		Assert.Equal(consent, UnityAds.consent);
		Assert.Equal(consent ? VungleConsent.ACCEPTED : VungleConsent.DENIED, Vungle.consent);
		// The microphone permission is logged as granted after either answer.
		Assert.True(Phone.Logged("permission: android.permission.RECORD_AUDIO granted"));
		Assert.True(Phone.Shows("START GAME"));
		// The GDPR button asks again and hides the menu.
		Phone.Do("click GDPR");
		Assert.True(Phone.Shows("Don't Allow"));
		Assert.False(Phone.Shows("START GAME"));
		Assert.Empty(EngineHost.Exceptions);
	}

	// The config server's file as the menu reads it at start; null: the server answers nothing.
	[Theory]
	[InlineData("<config><cc><photonregion>asia</photonregion><online>1</online><adperiodsec>90</adperiodsec></cc></config>", "asia", 1, 90f)]
	[InlineData("<config><cc><photonregion>jp</photonregion><online>0</online><adperiodsec>soon</adperiodsec></cc></config>", "jp", 0, 120f)]
	[InlineData(null, null, 0, 120f)]
	public void RemoteConfigSetsRegionOnlineModeAndAdPeriod(string xml, string region, int online, float period)
	{
		string file = Path.Combine(System.AppContext.BaseDirectory, "www", "config.example", "Config.xml");
		string shipped = File.ReadAllText(file);
		// The finally block puts the shipped file back even if booting throws, so later tests read
		// it unchanged.
		try
		{
			if (xml == null)
				File.Delete(file);
			else
				File.WriteAllText(file, xml);
			Phone.Boot();
		}
		finally
		{
			File.WriteAllText(file, shipped);
		}
		// A period that is no number, as "soon", and a missing file both leave the default 120 s;
		// without a file no region is saved and online stays 0.
		Assert.Equal(region, PlayerPrefs.GetString("NetworkRegion", null));
		Assert.Equal(online, PlayerPrefs.GetInt("OnlineMode"));
		Assert.Equal(period, AdManager.interstitialDelay);
		Phone.Do("click Allow", "wait 2", "click START GAME");
		if (online == 1)
		{
			Phone.Do("click ONLINE BATTLES");
			// Only the asia row is online, so this region check runs for it alone.
			Assert.Equal(CloudRegionCode.asia, PhotonNetwork.PhotonServerSettings.PreferredRegion);
			Assert.True(PhotonNetwork.connected);
		}
		else
			Assert.True(Phone.Shows("Old Ruins"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void OptionsSoundToggleAndLookSpeedAreSaved()
	{
		Phone.Boot();
		// The click at 1216,54 opens the options.
		Phone.Do("click Allow", "click 1216 54");
		Assert.True(Phone.Shows("LOOK SPEED"));
		// The first toggle is sound: turning it off pauses the audio listener and saves 0.
		Phone.Click(EngineHost.Controls.First(c => c.kind == "Toggle"));
		Assert.True(AudioListener.pause);
		Assert.Equal(0, PlayerPrefs.GetInt("IsSoundOn"));
		// The slider at its right end saves about 5 and at its left end about 0.5, its range.
		Phone.Click(EngineHost.Controls.First(c => c.kind == "HorizontalSlider"), 0.999f);
		Assert.Equal(5f, PlayerPrefs.GetFloat("Sensitivity"), 1);
		Phone.Click(EngineHost.Controls.First(c => c.kind == "HorizontalSlider"), 0f);
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("Sensitivity"), 1);
		Phone.Click(EngineHost.Controls.First(c => c.kind == "Toggle"));
		Assert.False(AudioListener.pause);
		Phone.Do("click BACK");
		Assert.True(Phone.Shows("START GAME"));
		Assert.Equal(1, PlayerPrefs.GetInt("IsSoundOn"));
		Assert.Equal(1, PlayerPrefs.GetInt("IsMusicOn"));
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("Sensitivity"), 1);
		// Escape also leaves the options.
		Phone.Do("click 1216 54", "key Escape");
		Assert.True(Phone.Shows("START GAME"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Theory]
	[InlineData("REMOVE ADS", "NoAds", false)]
	[InlineData("FULL BOOST", "AllTimeBoost", true)]
	public void APurchaseGrantsItsProductOnlyWhenTheStorePays(string button, string pref, bool paid)
	{
		Phone.Boot();
		Phone.Do("click Allow", "click " + button);
		Assert.True(Phone.Shows("BUY"));
		Phone.Do("click CANCEL");
		Assert.False(Phone.Shows("BUY"));
		Phone.Do("click " + button);
		// Set just before BUY, since it is named for the next purchase; the CANCEL above sent
		// none.
		StandardPurchasingModule.TestPaysNextPurchase = paid;
		Phone.Do("click BUY");
		Assert.Equal(paid ? 1 : 0, PlayerPrefs.GetInt(pref));
		// REMOVE ADS is the unpaid row and FULL BOOST the paid one, so whichever flag the product
		// sets is true only when paid.
		Assert.Equal(paid, AdManager.noAds || Constants.allTimeBoost);
		if (!paid)
		{
			Assert.Contains(EngineHost.Controls, c => c.text.StartsWith("PURCHASE FAILED!"));
			Phone.Do("click OK");
		}
		// A bought product's button no longer shows.
		Assert.Equal(!paid, Phone.Shows(button));
		Assert.True(Phone.Shows("START GAME"));
		Assert.Empty(EngineHost.Exceptions);
	}

	// The strip shows maps 9 to 6; a drag brings the others in, map 0 at the far end.
	[Fact]
	public void OfflineExplorerLoadsTheMapPickedOnTheStrip()
	{
		Phone.Boot();
		Phone.Do("click Allow", "click START GAME", "click OFFLINE EXPLORER");
		// The strip opens without Green Valley, and the ad shows only while the strip does.
		Assert.False(Phone.Shows("Green Valley"));
		Assert.True(Object.FindObjectOfType<AdNetAds>().visible);
		Phone.Do("click BACK");
		Assert.True(Phone.Shows("START GAME"));
		Assert.False(Object.FindObjectOfType<AdNetAds>().visible);
		// A long drag left brings map 0 into view.
		Phone.Do("click START GAME", "click OFFLINE EXPLORER", "drag -2000 0", "wait 2");
		Phone.Do("click Green Valley");
		Assert.True(PhotonNetwork.offlineMode);
		Assert.Equal("offline room", PhotonNetwork.room.name);
		// The picked map's number is saved and loaded through the Loading scene, giving Level0 and
		// a GameManager.
		Assert.Equal(0, PlayerPrefs.GetInt("LevelToBeLoaded"));
		Assert.True(Phone.Logged("scene: Loading"));
		Assert.Equal("Level0", Application.loadedLevelName);
		Assert.NotNull(GameManager.me);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Theory]
	[InlineData(0, false)]
	[InlineData(2, true)]
	public void RatePromptOpensTheStoreTwoSecondsIntoTheThirdMenuOpening(int openedBefore, bool prompt)
	{
		Phone.Boot();
		PlayerPrefs.SetInt("RateAppCount", openedBefore);
		// At 1.5 s the opening is not yet counted; by 2 s it is, and the store link opens only
		// when the count was 2 before, the third opening.
		EngineHost.Run(1.5f);
		Assert.Equal(openedBefore, PlayerPrefs.GetInt("RateAppCount"));
		EngineHost.Run(0.5f);
		Assert.Equal(openedBefore + 1, PlayerPrefs.GetInt("RateAppCount"));
		Assert.Equal(prompt, EngineHost.Log.Any(l => l.StartsWith("url: market://details?id=")));
		Assert.Empty(EngineHost.Exceptions);
	}

	// A public call nothing in the program makes.
	[Fact]
	public void AudioManagerPlaysPausesPitchesAndStopsByItsSavedSwitches()
	{
		Phone.Boot();
		AudioManager a = Object.FindObjectOfType<AudioManager>();
		AudioSource music = a.GetComponent<AudioSource>();
		AudioSource engine = a.transform.Find("engine").GetComponent<AudioSource>();
		AudioSource click = a.transform.Find("click").GetComponent<AudioSource>();
		// Both switches on first, since later calls show a switched-off manager playing nothing.
		AudioManager.ToggleSound(true);
		AudioManager.ToggleMusic(true);
		// The engine sound plays looped at the given pitch 1.5.
		a.PlaySFX(SoundFX.Engine, 1.5f);
		Assert.True(engine.isPlaying && engine.loop);
		Assert.Equal(1.5f, engine.pitch);
		a.PauseSFX(SoundFX.Engine);
		Assert.False(engine.isPlaying);
		// The pitch set here is overridden by the 2 passed to PlaySFX next.
		a.SetPitch(SoundFX.Click, 0.5f);
		a.PlaySFX(SoundFX.Click, 2f, true);
		Assert.True(click.isPlaying && click.loop);
		Assert.Equal(2f, click.pitch);
		a.StopAllSFX();
		Assert.False(click.isPlaying);
		a.PlayMusic(Music.GameMusic);
		Assert.True(music.isPlaying);
		a.PauseMusic(Music.GameMusic);
		Assert.False(music.isPlaying);
		a.PlayMusic(Music.GameMusic);
		a.StopMusic();
		Assert.False(music.isPlaying);
		a.PauseAll();
		Assert.True(AudioListener.pause);
		a.ContinueAll();
		// Both switches off are saved as 0; Click and GameMusic then do not play.
		AudioManager.ToggleSound(false);
		AudioManager.ToggleMusic(false);
		Assert.Equal(0, PlayerPrefs.GetInt("IsSoundOn") + PlayerPrefs.GetInt("IsMusicOn"));
		a.PlaySFX(SoundFX.Click);
		a.PlayMusic(Music.GameMusic);
		Assert.False(click.isPlaying || music.isPlaying);
		PlayerPrefs.SetInt("IsMusicOn", 1);
		// Rereads the switches, so the music set back to 1 plays again.
		a.CheckSoundAndMusic();
		a.PlayMusic(Music.GameMusic);
		Assert.True(music.isPlaying);
		Assert.Empty(EngineHost.Exceptions);
	}
}
