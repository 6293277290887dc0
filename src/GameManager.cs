/*
 * Runs one match: Awake finds the on-screen touch controls, spawns the networked player and picks
 * the game mode. Offline the mode is always capture the flag; online it comes from the room's
 * "type" property, and the damage constants are then set for that mode. The master client moves
 * the map from Starting (15 seconds online) to Playing, stores each start time in room properties
 * and broadcasts the state through networkManager, while other clients sit in WaitingForState
 * until the master answers. When play time runs out, the master picks a winner from the property
 * lists passed to UpdatePlayerProperties and calls EndGame. OnDGUI, registered with GUIDrawer,
 * draws the timer, team picker, score table and dialogs according to mapState and gameState, and
 * ad callbacks link rewarded ads to a three-minute boost and a five-minute timer to a rest prompt.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using Mivalix.Ads;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Utility = Mivalix.HammerTeam.Utility;

public class GameManager : MonoBehaviour, IGUI
{
	/// <summary>
	/// Set in Awake to the newest instance; other code reaches the match manager through this
	/// static field.
	/// </summary>
	public static GameManager me;
	public NetworkManager networkManager;
	public GUISkin skin;
	public Texture redTeamTexture;
	public Texture blueTeamTexture;
	public AudioClip winClip;
	public AudioClip gameOverClip;
	/// <summary>
	/// Local player object created by PhotonNetwork.Instantiate in Awake.
	/// </summary>
	[HideInInspector]
	public GameObject player;
	[HideInInspector]
	public MapState mapState;
	[HideInInspector]
	public GameState gameState;
	[HideInInspector]
	public GameType gameType;
	[HideInInspector]
	public Team winner;
	[HideInInspector]
	public AudioSource ambient;

	/// <summary>
	/// Chooses which dialog DrawWarning draws while isWarningOn is set; ShowWarning sets it
	/// together with warningText.
	/// </summary>
	Warning warning;
	/// <summary>
	/// Map size from Utility.ComputeMapSize; Start keeps polling until its x is above 1.
	/// </summary>
	Vector3i mapSize;
	/// <summary>
	/// Starting and playing timestamps in PhotonNetwork.time seconds; the master writes them to
	/// room properties and other clients read them back in SetMapState, so every client measures
	/// its countdown from the same moment.
	/// </summary>
	float mapStartTime;
	float playStartTime;
	float passedTime;
	/// <summary>
	/// PhotonNetwork.time sampled each Update; the GUI countdowns subtract the start times above
	/// from it.
	/// </summary>
	float time;
	/// <summary>
	/// Match length in seconds: 3600 offline, 600 online.
	/// </summary>
	float playTime;
	/// <summary>
	/// Time.time of the last team pick; online, CHANGE TEAM is refused for 20 seconds after it.
	/// </summary>
	float lastTeamChange;
	int remainingTime;
	int minutes;
	int seconds;
	bool boostClicked;
	bool isWarningOn;
	/// <summary>
	/// True while the rest prompt is up; Update's rest timer is paused while it is set.
	/// </summary>
	bool needRest;
	/// <summary>
	/// Marks the interstitial now loading as one for the rest prompt; only then does the load
	/// callback raise needRest.
	/// </summary>
	bool restAdRequested;
	string warningText;
	/// <summary>
	/// Photon player ID of the deathmatch winner; 0 means a tie or no winner.
	/// </summary>
	int winningPlayer;
	float lastRestTime;

	EasyJoystick moveJoystick;
	EasyButton jumpButton;
	EasyButton actionButton;
	EasyButton alterActionButton;
	EasyButton upButton;
	EasyButton downButton;
	EasyButton leftButton;
	EasyButton rightButton;
	EasyButton background;
	EasyButton talkButton;
	EasyButton dismountButton;
	EasyButton boostButton;

	/// <summary>
	/// One Hashtable per player holding int "killCount" and "deathCount"; entry i belongs to the
	/// player at index i of PlayerManager's RedPlayers, BluePlayers or NonePlayers list.
	/// </summary>
	System.Collections.Generic.List<ExitGames.Client.Photon.Hashtable> bluePlayerProperties = new System.Collections.Generic.List<ExitGames.Client.Photon.Hashtable>();
	System.Collections.Generic.List<ExitGames.Client.Photon.Hashtable> redPlayerProperties = new System.Collections.Generic.List<ExitGames.Client.Photon.Hashtable>();
	System.Collections.Generic.List<ExitGames.Client.Photon.Hashtable> nonePlayerProperties = new System.Collections.Generic.List<ExitGames.Client.Photon.Hashtable>();

	/// <summary>
	/// Writes the global jump and damage constants. God mode always gets the high table; outside
	/// god mode the high table is used only offline with all-time boost, and everything else gets
	/// the normal table. OnGUIResuming calls this every frame once a boost has expired, which is
	/// how a rewarded boost is undone.
	/// </summary>
	void ResetDamageLevels()
	{
		if (!Constants.InGodMode)
		{
			if (Constants.allTimeBoost && PhotonNetwork.offlineMode)
			{
				Constants.JumpHeight = 20;
				Constants.PickaxeDamagePerHit = 255;
				Constants.DamageCatapultToMap = 255;
				Constants.DamageCatapultToPlayer = 40;
				Constants.DamageBallistaToMap = 125;
				Constants.DamageBallistaToPlayer = 40;
				Constants.DamageArrowToMap = 50;
				Constants.DamageArrowToPlayer = 20;
				Constants.DamageFireToMap = 125;
				Constants.DamageFireToPlayer = 40;
				Constants.SwordDamagePerHit = 40;
			}
			else
			{
				Constants.JumpHeight = 3;
				Constants.PickaxeDamagePerHit = 5;
				Constants.DamageCatapultToMap = 200;
				Constants.DamageCatapultToPlayer = 40;
				Constants.DamageBallistaToMap = 10;
				Constants.DamageBallistaToPlayer = 40;
				Constants.DamageArrowToMap = 5;
				Constants.DamageArrowToPlayer = 20;
				Constants.DamageFireToMap = 100;
				Constants.DamageFireToPlayer = 20;
				Constants.SwordDamagePerHit = 15;
			}
		}
		else
		{
			// Only the god-mode jump height depends on all-time boost: 20 with it, 10 without.
			Constants.JumpHeight = Constants.allTimeBoost ? 20 : 10;
			Constants.PickaxeDamagePerHit = 255;
			Constants.DamageCatapultToMap = 255;
			Constants.DamageCatapultToPlayer = 40;
			Constants.DamageBallistaToMap = 125;
			Constants.DamageBallistaToPlayer = 40;
			Constants.DamageArrowToMap = 50;
			Constants.DamageArrowToPlayer = 20;
			Constants.DamageFireToMap = 125;
			Constants.DamageFireToPlayer = 40;
			Constants.SwordDamagePerHit = 40;
		}
	}

	/// <summary>
	/// Order matters here: InGodMode is cleared before the mode switch so only HeroDeathmatch can
	/// turn it on, and ResetDamageLevels runs after the switch because it reads InGodMode.
	/// GameObject.Find returns null when a control is missing, so every named control must exist in
	/// the scene or GetComponent throws.
	/// </summary>
	void Awake()
	{
		// A zero boost time counts as expired, so a boost from an earlier match does not carry
		// over.
		Constants.boostUntil = 0;
		lastRestTime = Time.time;

		me = this;
		moveJoystick = GameObject.Find("Move").GetComponent<EasyJoystick>();
		jumpButton = GameObject.Find("Jump").GetComponent<EasyButton>();
		actionButton = GameObject.Find("Action").GetComponent<EasyButton>();
		alterActionButton = GameObject.Find("AlterAction").GetComponent<EasyButton>();
		upButton = GameObject.Find("Up").GetComponent<EasyButton>();
		downButton = GameObject.Find("Down").GetComponent<EasyButton>();
		leftButton = GameObject.Find("Left").GetComponent<EasyButton>();
		rightButton = GameObject.Find("Right").GetComponent<EasyButton>();
		background = GameObject.Find("Background").GetComponent<EasyButton>();
		talkButton = GameObject.Find("Talk").GetComponent<EasyButton>();
		dismountButton = GameObject.Find("Dismount").GetComponent<EasyButton>();
		boostButton = GameObject.Find("Boost").GetComponent<EasyButton>();
		ambient = GetComponent<AudioSource>();
		// Only a stored value of exactly 1 turns all-time boost on; a missing key reads as 0.
		Constants.allTimeBoost = PlayerPrefs.GetInt("AllTimeBoost", 0) == 1;

		// These are static events, so OnDestroy must remove each handler or the events keep
		// calling a destroyed manager.
		AdManager.OnInterstitialLoaded += AdManager_OnInterstitialLoaded;
		AdManager.OnRewardComplete += AdManager_OnRewardComplete;
		AdManager.OnRewardAdLoaded += AdManager_OnRewardAdLoaded;
		EasyButton.On_ButtonUp += this.BoostUp;

		Constants.InGodMode = false;
		// Resumes dispatch of incoming Photon messages, which the instantiation and the map state
		// exchange below rely on.
		PhotonNetwork.isMessageQueueRunning = true;
		// The player is created at the origin in group 0; its real position is set elsewhere.
		player = PhotonNetwork.Instantiate("CastleWarsPlayer", Vector3.zero, Quaternion.identity, 0);

		if (PhotonNetwork.offlineMode)
		{
			talkButton.enable = false;
			gameType = GameType.CaptureTheFlag;
			SetGameState(GameState.TeamSelection);
			ResetDamageLevels();
		}
		else
		{
			gameType = (GameType)PhotonNetwork.room.customProperties["type"];
			switch (gameType)
			{
				case GameType.CaptureTheFlag: break;
				// Modes without flags remove both flag objects from the scene.
				case GameType.Deathmatch: DestroyFlags(); break;
				case GameType.TeamDeathmatch: DestroyFlags(); break;
				case GameType.HeroDeathmatch:
					{
						// HeroDeathmatch is the only mode that sets god mode, which makes
						// ResetDamageLevels pick the high table.
						Constants.InGodMode = true;
						DestroyFlags();
						break;
					}
			}
			ResetDamageLevels();
			SetGameState(GameState.TeamSelection);
		}

		// The master starts the countdown and broadcasts it. Other clients wait in
		// WaitingForState, which shows the waiting screen and blocks PauseGame, until a later
		// SetMapState call moves them out of it.
		if (PhotonNetwork.isMasterClient)
		{
			SetMapStateOnAll(MapState.Starting);
		}
		else
		{
			SetMapState(MapState.WaitingForState);
			networkManager.GetMapStateFromMaster();
		}

		SunLightComputer.runThread = true;

		playTime = PhotonNetwork.offlineMode ? 3600 : 600;

		// Registration is what makes OnDGUI get called; OnDestroy unregisters.
		GUIDrawer.Register(this);
		// Both ad types are preloaded at match start.
		AdManager.LoadInterstitial();
		AdManager.LoadRewardAd();
		AnalyticsEvent.GameStart();
	}

	/// <summary>
	/// showOnLoad is ignored here. A loaded interstitial raises the rest prompt only when it was
	/// requested by the rest timer, and the controls are disabled so the player cannot act under
	/// the prompt.
	/// </summary>
	void AdManager_OnInterstitialLoaded(bool showOnLoad)
	{
		if (restAdRequested)
		{
			needRest = true;
			ToggleSiegeWeaponControls(false);
			ToggleTouchButtons(false);
		}
	}

	/// <summary>
	/// Boost lasts 180 seconds from completion. The health test runs in the same frame, where
	/// Time.time &lt; boostUntil - 5 compares now with now + 175, so health is set to 120 here.
	/// </summary>
	void AdManager_OnRewardComplete(string network)
	{
		Constants.boostUntil = Time.time + 180;
		PlayerManager.me.SetHealth(Constants.allTimeBoost || Time.time < (Constants.boostUntil - 5) ? (byte)120 : (byte)40);
		// Online outside god mode only health and the timer change; the jump and damage values
		// below apply offline only.
		if (Constants.InGodMode || PhotonNetwork.offlineMode)
		{
			Constants.JumpHeight = 20;
		}
		if (PhotonNetwork.offlineMode)
		{
			Constants.PickaxeDamagePerHit = 255;
			Constants.DamageCatapultToMap = 255;
			Constants.DamageCatapultToPlayer = 40;
			Constants.DamageBallistaToMap = 125;
			Constants.DamageBallistaToPlayer = 40;
			Constants.DamageArrowToMap = 50;
			Constants.DamageArrowToPlayer = 20;
			Constants.DamageFireToMap = 125;
			Constants.DamageFireToPlayer = 40;
			Constants.SwordDamagePerHit = 40;
		}
		Dictionary<string, object> eventData = new Dictionary<string, object>
		{
			{ "network", network }
		};

		AnalyticsEvent.Custom("booster_used", eventData);
	}

	/// <summary>
	/// Shows the rewarded ad at once only when the load asked for it; BoostUp requests with true.
	/// </summary>
	void AdManager_OnRewardAdLoaded(bool showOnLoad)
	{
		if (showOnLoad)
		{
			AdManager.ShowRewarded();
		}
	}

	/// <summary>
	/// Waits frame by frame until the map reports an x size above 1, then enables the
	/// RuntimeBuilder, but only if exactly one exists under the map (inactive ones included).
	/// </summary>
	System.Collections.IEnumerator Start()
	{
		mapSize = Utility.ComputeMapSize(Map.instance);
		while (mapSize.x <= 1)
		{
			yield return null;
			mapSize = Utility.ComputeMapSize(Map.instance);
		}
		RuntimeBuilder[] builder = Map.instance.GetComponentsInChildren<RuntimeBuilder>(true);
		if (builder.Length == 1)
		{
			builder[0].enabled = true;
		}
	}

	/// <summary>
	/// The game clock is sampled every frame on every client, but only the master advances the map
	/// state. Once EndGame sets MapState.End, the Playing branch stops firing, so the end is
	/// triggered once.
	/// </summary>
	void Update()
	{
		time = (float)PhotonNetwork.time;
		if (PhotonNetwork.isMasterClient)
		{
			switch (mapState)
			{
				case MapState.Starting:
					{
						// Online the countdown runs 15 seconds from mapStartTime; offline play
						// starts on the first frame.
						if (!PhotonNetwork.offlineMode)
						{
							if (time - mapStartTime > 15)
							{
								SetMapStateOnAll(MapState.Playing);
							}
						}
						else
						{
							SetMapStateOnAll(MapState.Playing);
						}
						break;
					}
				case MapState.Playing:
					{
						if (time - playStartTime > playTime)
						{
							switch (gameType)
							{
								case GameType.CaptureTheFlag:
									// Capture the flag on timeout: if the blue flag is carriable
									// Blue wins, otherwise Red.
									EndGame(FlagManager.BlueFlag.isCarriable ? Team.Blue : Team.Red, 0);
									break;
								case GameType.TeamDeathmatch:
									// Kill totals decide team deathmatch, e.g. red 3+2=5 against
									// blue 4 gives Red; equal totals end with Team.None.
									int redKillCount = 0;
									int blueKillCount = 0;
									for (int i = 0; i < redPlayerProperties.Count; i++)
									{
										redKillCount += (int)redPlayerProperties[i]["killCount"];
									}
									for (int i = 0; i < bluePlayerProperties.Count; i++)
									{
										blueKillCount += (int)bluePlayerProperties[i]["killCount"];
									}
									if (blueKillCount == redKillCount)
									{
										EndGame(Team.None, 0);
									}
									else
									{
										EndGame(blueKillCount > redKillCount ? Team.Blue : Team.Red, 0);
									}
									break;
								case GameType.Deathmatch:
								case GameType.HeroDeathmatch:
									// Sets winningPlayer from the teamless kill counts, or to 0 on
									// a tie.
									FindWinnerInDeathmatchGame();
									EndGame(Team.None, winningPlayer);
									break;
							}
						}
						break;
					}
			}
		}

		// Every 300 seconds of Time.time while no prompt is showing, an interstitial is loaded and
		// flagged for rest; the prompt appears when the load callback fires. lastRestTime resets
		// at the request, not when the prompt is dismissed.
		if (!needRest)
		{
			if (PhotonNetwork.offlineMode)
			{
				if (Time.time > (lastRestTime + 300))
				{
					restAdRequested = true;
					lastRestTime = Time.time;
					AdManager.LoadInterstitial();
				}
			}
			else
			{
				if (Time.time > (lastRestTime + 300))
				{
					restAdRequested = true;
					lastRestTime = Time.time;
					AdManager.LoadInterstitial();
				}
			}
		}
	}

	/// <summary>
	/// Master-side state change: it stores the relevant start time in room properties, where
	/// SetMapState on clients reads it, then sets mapState locally and broadcasts it.
	/// </summary>
	void SetMapStateOnAll(MapState state)
	{
		// Refreshed here because Awake calls this before the first Update has set time.
		time = (float)PhotonNetwork.time;
		Hashtable ht;

		if (state == MapState.Starting)
		{
			mapStartTime = time;
			ht = new Hashtable();
			ht.Add("mapStartTime", time);
			PhotonNetwork.room.SetCustomProperties(ht);

			// Deathmatch modes have no team choice, so the master resumes and spawns itself
			// teamless as soon as the map starts.
			if (gameType == GameType.Deathmatch || gameType == GameType.HeroDeathmatch)
			{
				SetGameState(GameState.Resuming);
				PlayerManager.me.Spawn(Team.None);
			}
		}

		if (state == MapState.Playing)
		{
			playStartTime = time;
			ht = new Hashtable();
			ht.Add("playStartTime", time);
			PhotonNetwork.room.SetCustomProperties(ht);
		}

		mapState = state;
		networkManager.SetMapStateOnClients(state);
	}

	/// <summary>
	/// Applies a state received from the master, and EndGame also uses it locally. The
	/// WaitingForState test runs before mapState is overwritten, so a late joiner in a deathmatch
	/// mode spawns teamless just like the master does.
	/// </summary>
	public void SetMapState(MapState state)
	{
		if (mapState == MapState.WaitingForState)
		{
			if (gameType == GameType.Deathmatch || gameType == GameType.HeroDeathmatch)
			{
				SetGameState(GameState.Resuming);
				PlayerManager.me.Spawn(Team.None);
			}
		}
		mapState = state;

		if (state == MapState.Starting)
		{
			// Cast straight to float, which matches the float that SetMapStateOnAll stores.
			mapStartTime = (float)PhotonNetwork.room.customProperties["mapStartTime"];
		}
		if (state == MapState.Playing)
		{
			playStartTime = (float)PhotonNetwork.room.customProperties["playStartTime"];
		}
		if (state == MapState.End)
		{
			ToggleSiegeWeaponControls(false);
			ToggleTouchButtons(false);
		}
	}

	/// <summary>
	/// Only Resuming, Paused and TeamSelection have handlers; any other value does nothing.
	/// </summary>
	public void SetGameState(GameState state)
	{
		switch (state)
		{
			case GameState.Resuming:
				ResumeGame();
				break;
			case GameState.Paused:
				PauseGame();
				break;
			case GameState.TeamSelection:
				TurnOnTeamSelection();
				break;
		}
	}

	/// <summary>
	/// Places the player two blocks above the highest block at the map's centre column, taken as
	/// half of mapSize scaled through Mul by Chunk.SIZE. The player is switched off during the move
	/// and back on after.
	/// </summary>
	void MovePlayerToSpawnPosition()
	{
		player.SetActive(false);
		Vector3i playerPos = (mapSize / 2).Mul(Chunk.SIZE);
		playerPos.y = Map.instance.GetMaxY(playerPos.x, playerPos.z) + 2;
		player.transform.position = playerPos;
		player.SetActive(true);
	}

	/// <summary>
	/// Ignored while waiting for the master, so the waiting screen cannot be swapped for the pause
	/// table.
	/// </summary>
	void PauseGame()
	{
		if (mapState != MapState.WaitingForState)
		{
			gameState = GameState.Paused;
			ToggleSiegeWeaponControls(false);
			ToggleTouchButtons(false);
		}
	}

	/// <summary>
	/// Controls come back only for a living player; while riding a siege weapon the normal buttons
	/// are switched off again and the siege set is shown instead.
	/// </summary>
	void ResumeGame()
	{
		gameState = GameState.Resuming;
		if (PlayerManager.me.IsAlive())
		{
			ToggleTouchButtons(true);
			if (PlayerManager.me.isRidingSiegeWeapon)
			{
				ToggleTouchButtons(false);
				ToggleSiegeWeaponControls(true);
			}
		}
	}

	/// <summary>
	/// Scans teamless players in order; a strictly higher count takes the lead and an equal count
	/// sets winningPlayer to 0. Kills [5,5,7]: player 0 leads, player 1 ties (0), player 2 wins
	/// with 7. Kills [3,5,5] ends in a tie at 0. The -1 start makes the first player lead, and an
	/// empty list leaves winningPlayer unchanged.
	/// </summary>
	void FindWinnerInDeathmatchGame()
	{
		int winnerKillCount = -1;
		for (int i = 0; i < nonePlayerProperties.Count; i++)
		{
			if ((int)nonePlayerProperties[i]["killCount"] > winnerKillCount)
			{
				winnerKillCount = (int)nonePlayerProperties[i]["killCount"];
				winningPlayer = PlayerManager.me.NonePlayers[i].ID;
			}
			else if ((int)nonePlayerProperties[i]["killCount"] == winnerKillCount)
			{
				winningPlayer = 0;
			}
		}
	}

	/// <summary>
	/// spatialBlend 0 makes the sound fully 2D, so its position does not matter; the temporary
	/// object is destroyed after the clip length, and a null clip does nothing.
	/// </summary>
	void Play2DSound(AudioClip clip, float volume = 1)
	{
		if (clip != null)
		{
			GameObject soundObject = new GameObject("2DSound");
			AudioSource aSource = soundObject.AddComponent<AudioSource>() as AudioSource;
			aSource.clip = clip;
			aSource.spatialBlend = 0;
			aSource.volume = volume;
			Destroy(soundObject, clip.length);
			aSource.Play();
		}
	}

	/// <summary>
	/// Clears the rest prompt, moves to MapState.End (which disables the controls) and plays the
	/// end sound. The local player celebrates when their team won a team mode, or when their ID
	/// matches winningPlayer.
	/// </summary>
	public void EndGame(Team winningTeam, int winnerPlayer)
	{
		needRest = false;
		winningPlayer = winnerPlayer;
		SetMapState(MapState.End);
		winner = winningTeam;
		Play2DSound(gameOverClip);

		if ((PlayerManager.me.playerTeam == winner && gameType != GameType.Deathmatch && gameType != GameType.HeroDeathmatch) ||
			PhotonNetwork.player.ID == winningPlayer)
		{
			StartCoroutine(PlayClipDelayed(winClip, 1));
			StartCoroutine(PlayClipDelayed(winClip, 2));
			PlayerManager.me.Animate(PlayerState.Scream, "Idle");
		}
		else
		{
			PlayerManager.me.Animate(PlayerState.Idle, "Idle");
		}

		// In deathmatch modes the master works out the winner again before broadcasting,
		// replacing the value it was passed.
		if (PhotonNetwork.isMasterClient)
		{
			if (gameType == GameType.Deathmatch || gameType == GameType.HeroDeathmatch)
				FindWinnerInDeathmatchGame();
			// The master passes the result on through networkManager.
			networkManager.EndGame(winner, winningPlayer);
		}
        // Queues the post-match interstitial three seconds after the end.
        StartCoroutine(RequestDelayedInterstitial(3));
    }

    /// <summary>
    /// Clears the rest flag so this load does not raise the rest prompt, then loads with the flag
    /// set to true.
    /// </summary>
    System.Collections.IEnumerator RequestDelayedInterstitial(float delay)
    {
        yield return new WaitForSeconds(delay);
        restAdRequested = false;
		AdManager.LoadInterstitial(true);
    }

    System.Collections.IEnumerator PlayClipDelayed(AudioClip clip, float delay)
	{
		yield return new WaitForSeconds(delay);
		Play2DSound(clip);
	}

	void TurnOnTeamSelection()
	{
		gameState = GameState.TeamSelection;
		ToggleSiegeWeaponControls(false);
		ToggleTouchButtons(false);
	}

	/// <summary>
	/// Talk stays off offline, and dismount is offered only while riding a horse, dragon or giant.
	/// The inventory GUI is toggled only when such a manager exists and the player is not riding
	/// one of those three.
	/// </summary>
	public void ToggleTouchButtons(bool isOn)
	{
		moveJoystick.enable = isOn;
		jumpButton.enable = isOn;
		actionButton.enable = isOn;
		boostButton.enable = isOn;
		alterActionButton.enable = isOn;
		talkButton.enable = PhotonNetwork.offlineMode ? false : isOn;
		dismountButton.enable = (PlayerManager.me.isRidingHorse || PlayerManager.me.isRidingDragon || PlayerManager.me.isRidingGiant) ? isOn : false;
		if (InventoryManager.me != null && !PlayerManager.me.isRidingDragon && !PlayerManager.me.isRidingHorse && !PlayerManager.me.isRidingGiant)
		{
			InventoryManager.me.ToggleInventoryGUI(isOn);
		}
	}

	/// <summary>
	/// Loads an interstitial without the rest flag, so this load never raises the prompt.
	/// </summary>
	public void PlayerDied()
	{
		restAdRequested = false;
		AdManager.LoadInterstitial();
	}

	/// <summary>
	/// Jump takes the opposite of isOn. Passing false also turns off action, boost and dismount, so
	/// callers that want the normal controls back call ToggleTouchButtons(true) afterwards.
	/// </summary>
	public void ToggleSiegeWeaponControls(bool isOn)
	{
		upButton.enable = isOn;
		downButton.enable = isOn;
		leftButton.enable = isOn;
		rightButton.enable = isOn;
		jumpButton.enable = !isOn;
		boostButton.enable = isOn;
		actionButton.enable = isOn;
		alterActionButton.enable = isOn;
		background.enable = isOn;
		dismountButton.enable = isOn;
	}

	public void ToggleHorseControls(bool isOn)
	{
		dismountButton.enable = isOn;
	}

	public void ToggleDragonControls(bool isOn)
	{
		dismountButton.enable = isOn;
		jumpButton.enable = !isOn;
	}

    public void ToggleGiantControls(bool isOn)
    {
        dismountButton.enable = isOn;
    }

    /// <summary>
    /// Any exception from Disconnect is swallowed, so the menu scene always loads.
    /// </summary>
    public void ExitToMainMenu()
	{
		try
		{
			PhotonNetwork.Disconnect();
		}
		catch { }
		Application.LoadLevel("Menu");
	}

	/// <summary>
	/// No effect after the match has ended. Escape toggles pause, and from team selection it
	/// resumes without a team being picked.
	/// </summary>
	public void DoEscapeActions()
	{
		if (mapState != MapState.End)
		{
			switch (gameState)
			{
				case GameState.Resuming:
					SetGameState(GameState.Paused);
					break;
				case GameState.Paused:
					SetGameState(GameState.Resuming);
					break;
				case GameState.TeamSelection:
					SetGameState(GameState.Resuming);
					break;
			}
		}
	}

	/// <summary>
	/// The lists are stored by reference. DrawScoreTable indexes them with the same index as
	/// PlayerManager's player lists, so each must have at least as many entries as the matching
	/// player list.
	/// </summary>
	public void UpdatePlayerProperties(System.Collections.Generic.List<Hashtable> red, System.Collections.Generic.List<Hashtable> blue, System.Collections.Generic.List<Hashtable> none)
	{
		redPlayerProperties = red;
		bluePlayerProperties = blue;
		nonePlayerProperties = none;
	}

	/// <summary>
	/// False while paused, during team selection and after the match has ended.
	/// </summary>
	public bool IsControllable()
	{
		return gameState != GameState.Paused && gameState != GameState.TeamSelection && mapState != MapState.End;
	}

	/// <summary>
	/// DestroyImmediate removes the flags in the same frame rather than at the end of it.
	/// </summary>
	public void DestroyFlags()
	{
		Object.DestroyImmediate(GameObject.Find("FlagRed"));
		Object.DestroyImmediate(GameObject.Find("FlagBlue"));
	}

	/// <summary>
	/// Reopens and relists the room only while a match is playing and a slot is free.
	/// </summary>
	public void OpenRoom()
	{
		if (PhotonNetwork.room != null && PhotonNetwork.room.playerCount < PhotonNetwork.room.maxPlayers && mapState == MapState.Playing)
		{
			Debug.Log("Room is now available to connect again!");
			PhotonNetwork.room.open = true;
			PhotonNetwork.room.visible = true;
		}
	}

	/// <summary>
	/// The waiting screen returns early so no game-state overlay is drawn over it. The rest prompt
	/// is drawn after the timer so it appears on top, and the team picker is skipped in deathmatch
	/// modes.
	/// </summary>
	public void OnDGUI(bool sizeChanged)
	{
		GUI.skin = skin;
		switch (mapState)
		{
			case MapState.WaitingForState:
				OnGUIWaitingForState();
				return;
			case MapState.Starting:
				OnGUIStarting();
				break;
			case MapState.Playing:
				OnGUIPlaying();
				if (needRest)
				{
					OnPlayerTiredGUI();
				}
				break;
			case MapState.End:
				OnGUIEnd();
				break;
		}

		switch (gameState)
		{
			case GameState.Paused:
				OnGUIPaused();
				break;
			case GameState.Resuming:
				OnGUIResuming();
				break;
			case GameState.TeamSelection:
				if (gameType != GameType.Deathmatch && gameType != GameType.HeroDeathmatch)
				{
					OnGUITeamSelection();
				}
				break;
		}
	}

	/// <summary>
	/// CONTINUE clears both rest flags, shows the loaded interstitial and restores the same
	/// controls ResumeGame would.
	/// </summary>
	void OnPlayerTiredGUI()
	{
		GUI.skin.label.fontSize = DGUI.FontSizeXXLarge;
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		GUI.Box(new Rect(DGUI.GridWidth * 6f, DGUI.GridHeight * 4f, DGUI.GridWidth * 28f, DGUI.GridHeight * 12f), string.Empty);
        GUI.Label(new Rect(DGUI.GridWidth * 6f, DGUI.GridHeight * 5f, DGUI.GridWidth * 28f, DGUI.GridHeight * 2f), "YOU ARE TIRED!");
        GUI.skin.label.fontSize = DGUI.FontSizeLarge;
		GUI.color = new Color(0.8f, 0.8f, 0.8f, 1);
		GUI.Label(new Rect(DGUI.GridWidth * 6f, DGUI.GridHeight * 7f, DGUI.GridWidth * 28f, DGUI.GridHeight * 4f), "Giving a short break will be\ngood for you and your player.");
		GUI.color = Color.white;
		GUI.skin.button.fontSize = DGUI.FontSizeLarge;
		if (GUI.Button(new Rect(DGUI.GridWidth * 15, DGUI.GridHeight * 11.5f, DGUI.GridWidth * 10, DGUI.GridHeight * 3f), "CONTINUE"))
		{
			Utility.PlayClickSFX();
			restAdRequested = false;
			needRest = false;
            AdManager.ShowInterstitial();
            if (PlayerManager.me.IsAlive())
			{
				if (PlayerManager.me.isRidingSiegeWeapon)
				{
					ToggleTouchButtons(false);
					ToggleSiegeWeaponControls(true);
				}
				else
				{
					ToggleTouchButtons(true);
				}
			}
		}
	}

	void OnGUIWaitingForState()
	{
		GUI.Box(DGUI.CenteredRect(26, 16), string.Empty);
		GUI.skin.label.fontSize = DGUI.FontSizeXLarge;
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		DGUI.Label(8, 6, 24, 4, "GETTING ROOM INFO.\nPLEASE WAIT.");
		if (DGUI.Button(12, 14, 16, 2, "CANCEL TO MENU"))
		{
			Utility.PlayClickSFX();
			ExitToMainMenu();
		}
	}

	/// <summary>
	/// Online, a team's button is greyed out when that team is full or more than one player ahead.
	/// With maxPlayers 10 the cap is 5, and red 3 against blue 1 disables red because 3 - 1 = 2.
	/// GUI.enabled is reset after each button so the other one is unaffected.
	/// </summary>
	void OnGUITeamSelection()
	{
		if (mapState == MapState.End) return;
		GUI.Box(DGUI.CenteredRect(26, 16), string.Empty);

		if (!PhotonNetwork.offlineMode)
		{
			if (PlayerManager.me.RedPlayerCount == PhotonNetwork.room.maxPlayers / 2 ||
				PlayerManager.me.RedPlayerCount - PlayerManager.me.BluePlayerCount > 1)
			{
				GUI.enabled = false;
			}
		}
		// Inset for the team picture inside its button frame, e.g. 1920 / 80 = 24 pixels on each
		// side.
		int borderSize = Screen.width / 80;
		Rect redBorderRect = DGUI.AspectByHeight(19f, 3, 13, 0.5f, DGUI.HAlign.RIGHT);
		bool clicked = GUI.Button(redBorderRect, string.Empty, skin.customStyles[7]);
		GUI.DrawTexture(new Rect(redBorderRect.x + borderSize, redBorderRect.y + borderSize, redBorderRect.width - borderSize * 2, redBorderRect.height - borderSize * 2), redTeamTexture);
		if (clicked)
		{
			Utility.PlayClickSFX();
			lastTeamChange = Time.time;
			// A first pick spawns the player; a switch kills the player and then moves them to the
			// new team.
			if (PlayerManager.me.playerTeam == Team.None)
			{
				PlayerManager.me.Spawn(Team.Red);
			}
			else
			{
				PlayerManager.me.Die();
				PlayerManager.me.SetTeam(Team.Red);
			}
			SetGameState(GameState.Resuming);
		}
		GUI.enabled = true;

		if (!PhotonNetwork.offlineMode)
		{
			if (PlayerManager.me.BluePlayerCount == PhotonNetwork.room.maxPlayers / 2 ||
				PlayerManager.me.BluePlayerCount - PlayerManager.me.RedPlayerCount > 1)
			{
				GUI.enabled = false;
			}
		}
		Rect blueBorderRect = DGUI.AspectByHeight(21f, 3, 13, 0.5f, DGUI.HAlign.LEFT);
		clicked = GUI.Button(blueBorderRect, string.Empty, skin.customStyles[7]);
		GUI.DrawTexture(new Rect(blueBorderRect.x + borderSize, blueBorderRect.y + borderSize, blueBorderRect.width - borderSize * 2, blueBorderRect.height - borderSize * 2), blueTeamTexture);
		if (clicked)
		{
			Utility.PlayClickSFX();
			lastTeamChange = Time.time;
			if (PlayerManager.me.playerTeam == Team.None)
			{
				PlayerManager.me.Spawn(Team.Blue);
			}
			else
			{
				PlayerManager.me.Die();
				PlayerManager.me.SetTeam(Team.Blue);
			}
			SetGameState(GameState.Resuming);
		}
		GUI.enabled = true;

		if (!PhotonNetwork.offlineMode)
		{
			GUI.skin.label.fontSize = DGUI.FontSizeLarge;
			GUI.Label(DGUI.AspectByHeight(19f, 16, 12, 0.5f, DGUI.HAlign.RIGHT), PlayerManager.me.RedPlayerCount + "/" + (PhotonNetwork.room.maxPlayers / 2).ToString());
			GUI.Label(DGUI.AspectByHeight(21f, 16, 12, 0.5f, DGUI.HAlign.LEFT), PlayerManager.me.BluePlayerCount + "/" + (PhotonNetwork.room.maxPlayers / 2).ToString());
		}
	}

	/// <summary>
	/// Ceiling of the seconds left in the 15-second countdown: 3.2 s elapsed gives ceil(11.8) = 12,
	/// shown as 00:12. Both parts are clamped to 0 because a negative remainder stays negative in
	/// C#.
	/// </summary>
	void OnGUIStarting()
	{
		remainingTime = Mathf.CeilToInt(15 - (time - mapStartTime));
		minutes = Mathf.Max((int)(remainingTime / 60), 0);
		seconds = Mathf.Max(remainingTime % 60, 0);

		GUI.skin.label.fontSize = DGUI.FontSizeXLarge;
		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		DGUI.Label(0, 0, 40, 2, minutes.ToString("00") + ":" + seconds.ToString("00"));
	}

	void OnGUIPlaying()
	{
		// Same countdown over playTime, e.g. 600 - 65.5 = 534.5, which rounds up to 535 and shows
		// as 08:55.
		remainingTime = Mathf.CeilToInt(playTime - (time - playStartTime));
		minutes = Mathf.Max((int)(remainingTime / 60), 0);
		seconds = Mathf.Max(remainingTime % 60, 0);

		GUI.skin.label.fontSize = DGUI.FontSizeXLarge;
		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		DGUI.Label(0, 0, 40, 2, minutes.ToString("00") + ":" + seconds.ToString("00"));
	}

	void OnGUIPaused()
	{
		DrawScoreTable();
	}

	/// <summary>
	/// Draws a square pause button sized from the inventory's itemBlocks, then the boost state.
	/// After boostUntil the damage constants are reset every frame and the boost button is enabled;
	/// in the last 5 seconds (the window BoostUp sets) it shows WAIT; otherwise it shows BOOSTED.
	/// This overrides the boost button state set by ToggleTouchButtons every frame.
	/// </summary>
	void OnGUIResuming()
	{
		if (GUI.Button(new Rect(0, 0, Screen.width / InventoryManager.me.itemBlocks, Screen.width / InventoryManager.me.itemBlocks), string.Empty, skin.customStyles[8]))
		{
			Utility.PlayClickSFX();
			DoEscapeActions();
		}

		bool boostButtonEnable = false;
		if (Constants.allTimeBoost)
		{
			GUI.color = new Color(1, 1, 1, 0.5f);
			GUI.skin.label.fontSize = DGUI.FontSizeLarge;
			GUI.skin.label.alignment = TextAnchor.MiddleLeft;
			DGUI.Label(1, 17.5f, 16, 2, "ALL TIME BOOST!");
			GUI.color = Color.white;
		}
		else if (Time.time > Constants.boostUntil)
		{
			ResetDamageLevels();
			boostButtonEnable = true;
		}
		else if (Time.time > (Constants.boostUntil - 5))
		{
			GUI.skin.label.fontSize = DGUI.FontSizeLarge;
			GUI.skin.label.alignment = TextAnchor.MiddleLeft;
			DGUI.Label(1, 17.5f, 16, 2, "WAIT...");
		}
		else
		{
			GUI.skin.label.fontSize = DGUI.FontSizeLarge;
			GUI.skin.label.alignment = TextAnchor.MiddleLeft;
			DGUI.Label(1, 17.5f, 16, 2, "BOOSTED");
		}
		boostButton.enable = boostButtonEnable;
	}

	void OnGUIEnd()
	{
		DrawScoreTable();
	}

	/// <summary>
	/// Shared by the pause and end screens. Team modes list up to 8 players per side, 0.85 grid
	/// rows apart, and sum each side's kills; offline only the local name is shown with 0/0, so
	/// both totals stay 0.
	/// </summary>
	void DrawScoreTable()
	{
		int redKillCount = 0;
		int blueKillCount = 0;

		GUI.skin.customStyles[0].fontSize = DGUI.FontSizeLarge;
		GUI.skin.customStyles[1].fontSize = DGUI.FontSizeLarge;
		GUI.skin.customStyles[2].fontSize = DGUI.FontSizeLarge;
		GUI.skin.customStyles[3].fontSize = DGUI.FontSizeLarge;

		if (gameType == GameType.TeamDeathmatch || gameType == GameType.CaptureTheFlag)
		{
			if (mapState == MapState.End && winner == Team.Red)
			{
				DGUI.Box(3.5f, 2, 16.25f, 3f, "RED WINS!", skin.customStyles[0]);
			}
			else
			{
				DGUI.Box(3.5f, 2, 16.25f, 3f, "RED", skin.customStyles[0]);
			}

			if (mapState == MapState.End && winner == Team.Blue)
			{
				DGUI.Box(20.25f, 2, 16.25f, 3f, "BLUE WINS!", skin.customStyles[1]);
			}
			else
			{
				DGUI.Box(20.25f, 2, 16.25f, 3f, "BLUE", skin.customStyles[1]);
			}
		}

		if (gameType == GameType.TeamDeathmatch || gameType == GameType.CaptureTheFlag)
		{
			DGUI.Box(3.5f, 5.5f, 16.25f, 9f, string.Empty);
			DGUI.Box(20.25f, 5.5f, 16.25f, 9f, string.Empty);

			GUI.skin.label.fontSize = DGUI.FontSizeMedium;
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
			DGUI.Label(4f, 5.5f, 15.75f, 1.5f, "Player");
			GUI.skin.label.alignment = TextAnchor.UpperCenter;
			DGUI.Label(14f, 5.5f, 2, 1.5f, "K");
			DGUI.Label(16.75f, 5.5f, 2, 1.5f, "D");

			GUI.skin.label.fontSize = DGUI.FontSizeSmall;
			if (!PhotonNetwork.offlineMode)
			{
				for (int i = 0; i < Mathf.Min(8, PlayerManager.me.RedPlayers.Count); i++)
				{
					if (PhotonNetwork.player.ID == PlayerManager.me.RedPlayers[i].ID)
					{
						GUI.color = new Color(0.91f, 0.56f, 0);
					}

					GUI.skin.label.alignment = TextAnchor.UpperLeft;
					DGUI.Label(4f, 7 + (i * 0.85f), 13f, 1, PlayerManager.me.RedPlayers[i].name);
					GUI.skin.label.alignment = TextAnchor.UpperCenter;
					DGUI.Label(14f, 7 + (i * 0.85f), 2, 1, ((int)redPlayerProperties[i]["killCount"]).ToString());
					DGUI.Label(16.75f, 7 + (i * 0.85f), 2, 1, ((int)redPlayerProperties[i]["deathCount"]).ToString());
					GUI.color = Color.white;
					redKillCount += (int)redPlayerProperties[i]["killCount"];
				}
			}
			else
			{
				if (PlayerManager.me.playerTeam == Team.Red)
				{
					GUI.skin.label.alignment = TextAnchor.UpperLeft;
					DGUI.Label(4f, 7, 13f, 1, PlayerPrefs.GetString("PlayerName"));
					GUI.skin.label.alignment = TextAnchor.UpperCenter;
					DGUI.Label(14f, 7, 2, 1, "0");
					DGUI.Label(16.75f, 7, 2, 1, "0");
				}
			}

			GUI.skin.label.fontSize = DGUI.FontSizeMedium;
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
			DGUI.Label(20.75f, 5.5f, 15.75f, 1.5f, "Player");
			GUI.skin.label.alignment = TextAnchor.UpperCenter;
			DGUI.Label(30.75f, 5.5f, 2, 1.5f, "K");
			DGUI.Label(33.5f, 5.5f, 2, 1.5f, "D");

			GUI.skin.label.fontSize = DGUI.FontSizeSmall;
			if (!PhotonNetwork.offlineMode)
			{
				for (int i = 0; i < Mathf.Min(8, PlayerManager.me.BluePlayers.Count); i++)
				{
					if (PhotonNetwork.player.ID == PlayerManager.me.BluePlayers[i].ID)
					{
						GUI.color = new Color(0.91f, 0.56f, 0);
					}

					GUI.skin.label.alignment = TextAnchor.UpperLeft;
					DGUI.Label(20.75f, 7 + (i * 0.85f), 13f, 1, PlayerManager.me.BluePlayers[i].name);
					GUI.skin.label.alignment = TextAnchor.UpperCenter;
					DGUI.Label(30.75f, 7 + (i * 0.85f), 2, 1, ((int)bluePlayerProperties[i]["killCount"]).ToString());
					DGUI.Label(33.5f, 7 + (i * 0.85f), 2, 1, ((int)bluePlayerProperties[i]["deathCount"]).ToString());
					GUI.color = Color.white;
					blueKillCount += (int)bluePlayerProperties[i]["killCount"];
				}
			}
			else
			{
				if (PlayerManager.me.playerTeam == Team.Blue)
				{
					GUI.skin.label.alignment = TextAnchor.UpperLeft;
					DGUI.Label(20.75f, 7, 13f, 1, PlayerPrefs.GetString("PlayerName"));
					GUI.skin.label.alignment = TextAnchor.UpperCenter;
					DGUI.Label(30.75f, 7, 2, 1, "0");
					DGUI.Label(33.5f, 7, 2, 1, "0");
				}
			}

			GUI.skin.label.fontSize = DGUI.FontSizeMedium;
		}
		else if (gameType == GameType.Deathmatch || gameType == GameType.HeroDeathmatch)
		{
			DGUI.Box(3.5f, 2, 16.25f, 12, string.Empty);
			DGUI.Box(20.25f, 2, 16.25f, 12, string.Empty);

			GUI.skin.label.fontSize = DGUI.FontSizeMedium;
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
			DGUI.Label(4f, 2.5f, 15.75f, 1.5f, "Player");
			GUI.skin.label.alignment = TextAnchor.UpperCenter;
			DGUI.Label(14f, 2.5f, 2, 1.5f, "K");
			DGUI.Label(16.75f, 2.5f, 2, 1.5f, "D");
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
			DGUI.Label(20.75f, 2.5f, 15.75f, 1.5f, "Player");
			GUI.skin.label.alignment = TextAnchor.UpperCenter;
			DGUI.Label(30.75f, 2.5f, 2, 1.5f, "K");
			DGUI.Label(33.5f, 2.5f, 2, 1.5f, "D");

			GUI.skin.label.fontSize = DGUI.FontSizeSmall;
			// Teamless players fill two columns: i % 2 picks the column (offset 16.75) and i / 2
			// the row, so i = 5 lands in the right column at y 4 + 2 * 0.85 = 5.7.
			for (int i = 0; i < PlayerManager.me.NonePlayers.Count; i++)
			{
				if (PhotonNetwork.player.ID == PlayerManager.me.NonePlayers[i].ID)
				{
					GUI.color = new Color(0.91f, 0.56f, 0);
				}

				GUI.skin.label.alignment = TextAnchor.UpperLeft;
				if (mapState == MapState.End && PlayerManager.me.NonePlayers[i].ID == winningPlayer)
				{
					GUI.color = Color.green;
					DGUI.Label(4f + (16.75f * (i % 2)), 4f + (i / 2 * 0.85f), 13f, 1, "WINS: " + PlayerManager.me.NonePlayers[i].name);
				}
				else
				{
					DGUI.Label(4f + (16.75f * (i % 2)), 4f + (i / 2 * 0.85f), 13f, 1, PlayerManager.me.NonePlayers[i].name);
				}
				GUI.skin.label.alignment = TextAnchor.UpperCenter;
				DGUI.Label(14f + (16.75f * (i % 2)), 4f + (i / 2 * 0.85f), 2, 1, ((int)nonePlayerProperties[i]["killCount"]).ToString());
				DGUI.Label(16.75f + (16.75f * (i % 2)), 4f + (i / 2 * 0.85f), 2, 1, ((int)nonePlayerProperties[i]["deathCount"]).ToString());
				GUI.color = Color.white;
			}
		}

		// After the match only MAIN MENU is offered. Team modes also get CHANGE TEAM and RESUME,
		// and MAIN MENU asks for confirmation first.
		DGUI.Box(3.5f, 15, 33, 3, string.Empty);
		GUI.skin.button.fontSize = DGUI.FontSizeSmall;
		if (mapState == MapState.End)
		{
			if (DGUI.Button(16.5f, 15.5f, 7, 2, "MAIN MENU"))
			{
				Utility.PlayClickSFX();
				ExitToMainMenu();
			}
		}
		else if (gameType == GameType.TeamDeathmatch || gameType == GameType.CaptureTheFlag)
		{
			if (DGUI.Button(8.5f, 15.5f, 7, 2, "CHANGE TEAM"))
			{
				Utility.PlayClickSFX();
				// Team changes are limited to one per 20 seconds online; offline there is no
				// limit.
				if (PhotonNetwork.offlineMode || Time.time - lastTeamChange > 20)
				{
					SetGameState(GameState.TeamSelection);
				}
				else
				{
					ShowWarning(Warning.TeamChange);
				}
			}

			if (DGUI.Button(16.5f, 15.5f, 7, 2, "RESUME"))
			{
				Utility.PlayClickSFX();
				isWarningOn = false;
				SetGameState(GameState.Resuming);
			}

			if (DGUI.Button(24.5f, 15.5f, 7, 2, "MAIN MENU"))
			{
				Utility.PlayClickSFX();
				ShowWarning(Warning.ConfirmExit);
			}
		}
		else
		{
			if (DGUI.Button(12.5f, 15.5f, 7, 2, "RESUME"))
			{
				Utility.PlayClickSFX();
				isWarningOn = false;
				SetGameState(GameState.Resuming);
			}

			if (DGUI.Button(20.5f, 15.5f, 7, 2, "MAIN MENU"))
			{
				Utility.PlayClickSFX();
				ShowWarning(Warning.ConfirmExit);
			}
		}

		// Drawn after the buttons so the dialog appears on top of them.
		if (isWarningOn)
		{
			DrawWarning();
		}

		// The kill totals are drawn last, over the RED and BLUE header boxes.
		if (gameType == GameType.CaptureTheFlag || gameType == GameType.TeamDeathmatch)
		{
			DGUI.Label(3.5f, 2, 16.25f, 3f, redKillCount.ToString(), skin.customStyles[2]);
			DGUI.Label(20.25f, 2, 16.25f, 3f, blueKillCount.ToString(), skin.customStyles[3]);
		}
	}

	void ShowWarning(Warning w)
	{
		isWarningOn = true;
		warning = w;
		switch (warning)
		{
			case Warning.TeamChange:
				warningText = "You can't switch teams this quickly";
				break;
			case Warning.ConfirmExit:
				warningText = "Are you sure you want to exit?";
				break;
		}
	}

	/// <summary>
	/// NO and OK only close the dialog; YES leaves for the menu.
	/// </summary>
	void DrawWarning()
	{
		DGUI.Box(8, 7, 24, 6, string.Empty);
		DGUI.Label(8, 8, 24, 6, warningText);

		switch (warning)
		{
			case Warning.ConfirmExit:
				if (DGUI.Button(20.25f, 10f, 4f, 2, "NO"))
				{
					Utility.PlayClickSFX();
					isWarningOn = false;
				}

				if (DGUI.Button(15.75f, 10f, 4f, 2, "YES"))
				{
					Utility.PlayClickSFX();
					ExitToMainMenu();
				}
				break;
			case Warning.TeamChange:
				if (DGUI.Button(18f, 10, 4, 2, "OK"))
				{
					Utility.PlayClickSFX();
					isWarningOn = false;
				}
				break;
		}
	}

	/// <summary>
	/// The event fires for every EasyButton, so the name filter is needed. Setting boostUntil 5
	/// seconds ahead puts OnGUIResuming in its WAIT state and disables the button while the
	/// rewarded ad loads and shows. If the reward completes, OnRewardComplete extends the boost to
	/// 180 seconds; otherwise it simply lapses.
	/// </summary>
	void BoostUp(string button, int fingerIndex)
	{
		if (button == "Boost")
		{
			Constants.boostUntil = Time.time + 5;
			Utility.PlayClickSFX();
			AdManager.LoadRewardAd(true);
		}
	}

	/// <summary>
	/// Stops the sunlight thread, destroys the map and block set objects, removes every handler
	/// added in Awake, reports the match length from Time.timeSinceLevelLoad and queues an
	/// interstitial for the menu.
	/// </summary>
	void OnDestroy()
	{
        SunLightComputer.runThread = false;
        if (BlockSet.instance)
        {
            Destroy(BlockSet.instance.gameObject);
        }
        if (Map.instance)
        {
            Destroy(Map.instance.gameObject);
        }
		restAdRequested = false;
		AdManager.OnInterstitialLoaded -= AdManager_OnInterstitialLoaded;
		AdManager.OnRewardComplete -= AdManager_OnRewardComplete;
		AdManager.OnRewardAdLoaded -= AdManager_OnRewardAdLoaded;
		EasyButton.On_ButtonUp -= this.BoostUp;
		GUIDrawer.Unregister(this);
		AnalyticsEvent.GameOver();
		AnalyticsEvent.Custom("GameTime", new Dictionary<string, object>()
		{
			{ "mode", gameType.ToString() },
			{ "online", !PhotonNetwork.offlineMode },
			{ "duration", Time.timeSinceLevelLoad },
			{ "alltimeboost", Constants.allTimeBoost }
		});
		AdManager.LoadInterstitial(true);
	}
}
