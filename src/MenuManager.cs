/*
 * Runs the main menu as a state machine: menuState picks which screen OnDGUI draws each GUI pass,
 * and buttons, the Escape key and Photon callbacks move it between screens. Awake loads saved
 * settings from PlayerPrefs, computes layout rectangles and registers with GUIDrawer, which calls
 * OnDGUI. The online path goes Menu, Mode, ConnectingToLobby (Photon connect, then a lobby per
 * game type), RoomSelection, and DrawRoom's Join or Create; OnJoinedRoom then loads the "Loading"
 * scene. The offline path goes Menu, OfflineMapSelection, then an offline room. Update turns drags
 * into inertial scrolling of the room and map lists, and a pending message or purchase hides every
 * screen behind a modal dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Mivalix.Ads;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.Analytics;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using String = System.String;
using Random = UnityEngine.Random;
using Utility = Mivalix.HammerTeam.Utility;

public class MenuManager : MonoBehaviour, IGUI {

    /// <summary>
    /// Static handle to the instance set in Awake, so other code can reach the menu, for example to
    /// set message.
    /// </summary>
    public static MenuManager me;

    public PurchaseManager purchaseManager;

    public GUISkin skin;
    public Texture2D optionsIcon;
    public Texture2D infoIcon;
    public Texture2D leftIcon;
    public Texture2D rightIcon;
    public Texture2D[] levelTextures;

    public AdNetAds adnetAds;

    /// <summary>
    /// Screen selector read by OnDGUI, Update and OnTouchDown; written by buttons, the Escape key
    /// and the Photon callbacks.
    /// </summary>
    [HideInInspector]
    public MenuState menuState;

    /// <summary>
    /// Set when the player backs out of a connection on purpose, so OnDisconnectedFromPhoton does
    /// not show the ConnectionFail screen for that disconnect.
    /// </summary>
    private bool
        isDisconnecting;

    /// <summary>
    /// One generated name per map, indexed by level, used for the "Create" rows. Its length is
    /// levelTextures.Length - 1 because levelTextures[0] is not a map: map textures are read at
    /// level + 1.
    /// </summary>
    private string[]
        randomRoomNames;

    /// <summary>
    /// Seconds since the finger left the room or map list; divided by 2 it drives the ease-out of
    /// roomScrollSpeed, so the list coasts to a stop in 2 seconds.
    /// </summary>
    private float
        roomLerpTimer = 0;

    private float
        filterLerpTimer = 0;

    /// <summary>
    /// Height in pixels of the room list's scroll content, recomputed each pass in
    /// OnGUIRoomSelection.
    /// </summary>
    private float
        roomScrollHeight = 0;

    /// <summary>
    /// Time of the last FilterRooms rebuild; limits rebuilds to one per second.
    /// </summary>
    private float
        lastFilterUpdate = 0;

    /// <summary>
    /// Which list the current touch drags, chosen in OnTouchDown and reset to None in OnTouchUp.
    /// </summary>
    private ScrollType
        scrollType;

    /// <summary>
    /// Game type picked on the lobby screen. It sets the max players of new rooms and the GodMode
    /// player property.
    /// </summary>
    private GameType
        selectedGameType;

    /// <summary>
    /// -1 lists rooms for every map; a value of 0 or more keeps only rooms on that map index.
    /// </summary>
    private int
        filter = -1;

    /// <summary>
    /// Latest room list from OnReceivedRoomListUpdate. It stays null until the first update, and
    /// OnGUIRoomSelection draws nothing while it is null.
    /// </summary>
    private RoomInfo[]
        rooms;

    private RoomInfo[]
        filteredRooms;

    /// <summary>
    /// Speed applied to roomScroll or mapScroll each frame; lastRoomScrollSpeed holds the speed
    /// measured during the drag and is the starting point of the ease-out.
    /// </summary>
    private Vector2
        roomScrollSpeed = Vector2.zero;

    private Vector2
        lastRoomScrollSpeed = Vector2.zero;

    private Vector2
        filterScrollSpeed = Vector2.zero;

    private Vector2
        lastFilterScrollSpeed = Vector2.zero;

    private Vector2
        buyScrollSpeed = Vector2.zero;

    private Vector2
        lastBuyScrollSpeed = Vector2.zero;

    /// <summary>
    /// Scroll offset of the online room list; mapScroll below is the horizontal offset of the
    /// offline map strip.
    /// </summary>
    private Vector2
        roomScroll = Vector2.zero;

    private Vector2
        mapScroll = Vector2.zero;

    private Vector2
        filterScroll = Vector2.zero;

    private Vector2
        buyScroll = Vector2.zero;

    /// <summary>
    /// Pointer movement in screen pixels since the previous touch sample, used by ScrollSpeed.
    /// </summary>
    private Vector3
        deltaPosition = Vector2.zero;

    private Vector3
        prevMousePosition = Vector2.zero;

    /// <summary>
    /// Static, so it keeps its value when the menu scene reloads. It is loaded from PlayerPrefs in
    /// Awake and may be overwritten by ReadConfig; it decides whether START GAME leads to the mode
    /// screen or straight to offline maps.
    /// </summary>
    private static bool
        onlineMode = false;

    private static string
        region = "us";

    /// <summary>
    /// True once the player has answered the policy screen. Awake derives it from the "GDPR" pref,
    /// which is stored as 1 or -1, so either answer counts.
    /// </summary>
    private bool
        contentPolicyAccepted;

    private string
        policyMessage = "GENERAL DATA PROTECTION REGULATION (GDPR)\n\nWe use ad identifiers and location to analyze our traffic and to personalize our content and ads.\n\nWe also share such information with our advertising and analytics partners. (Click \"More\" to see how we use and store your information and to see GDPR policies of our partners)\n\nBy keeping your right to change your choice at any time,  do you allow us to use this information?";

    /// <summary>
    /// When non-null, OnDGUI hides every screen and OnGUIMessage shows this text with an OK button
    /// that sets it back to null.
    /// </summary>
    [HideInInspector]
    public string
        message;

    private string
        purchaseInfo;

    /// <summary>
    /// Product key "removead" or "alltimeboost" chosen on the main menu; while non-null, the
    /// purchase dialog replaces the screens. purchaseInfo is the text shown in that dialog.
    /// </summary>
    private string
        purchaseProduct;

    /// <summary>
    /// The *Prev fields hold the value last shown in the matching control; comparing the new
    /// control value with them detects a change made this pass.
    /// </summary>
    private bool
        isSoundOn = true;

    private bool
        isSoundOnPrev = true;

    private bool
        isMusicOn = true;

    private bool
        isMusicOnPrev = true;

    /// <summary>
    /// While true, the room list header shows an editable name field instead of a plain label.
    /// </summary>
    private bool
        isNameEditModeOn = false;

    private string
        playerName = "Player";

    private string
        playerNamePrev = String.Empty;

    /// <summary>
    /// Look speed shown on the options slider, kept between 0.5 and 5 and saved as "Sensitivity"
    /// (default 1.7).
    /// </summary>
    private float
        sensitivity;

    private float
        sensitivityPrev;

    private static bool
        featuresChecked = true;

    /// <summary>
    /// Static switches that serve as GUI.enabled for the matching mode buttons on the mode and
    /// lobby screens.
    /// </summary>
    private static bool
        flagMatchEnabled = true;

    private static bool
        teamDeathMatchEnabled = true;

    private static bool
        deathMatchEnabled = true;

    private static bool
        offlineExploreEnabled = true;

    private static bool
        godModeEnabled = true;

    /// <summary>
    /// Static guard so ReadConfig downloads the config at most once per app run; once it turns
    /// false, START GAME is shown without waiting.
    /// </summary>
    private static bool
        once = true;

    private static float
        nextInterstitialAd = -1f;

    /// <summary>
    /// Region parsed from the "NetworkRegion" pref in ConnectToPhoton and passed to UseCloud.
    /// </summary>
    private static CloudRegionCode
        photonRegion = CloudRegionCode.none;

    /// <summary>
    /// Scratch rectangles rewritten for each map inside the OfflineMapSelection loop.
    /// </summary>
    private Rect
        levelSelectionTexture;

    private Rect
        levelSelectionButton;

    private Rect
        privacyButton;

    /// <summary>
    /// The button rectangles below are pixel rectangles rebuilt by CalculateRectangles whenever the
    /// screen size changes.
    /// </summary>
    private Rect
        optionsButton;

    private Rect
        startButton;

    private Rect
        noAdsButton;

    private Rect
        restorePurchaseButton;

    private Rect
        noAdsWithBooster;

    private Rect
        infoButton;

    private Rect
        editButton;

    private Rect
        onlinePlayButton;

    private Rect
        offlinePlayButton;

    private void Awake() {
        // Clears any dialog left over from a previous visit to the menu scene.
        message = null;
        me = this;
        Constants.InGodMode = false;

        // Copies the maps to persistent storage before any map can be chosen.
        IOUtils.CopyMapsToPersistent();

        contentPolicyAccepted = PlayerPrefs.GetInt("GDPR", 0) != 0;

        // A player who comes back to the menu while still connected to Photon lands on the room
        // list instead of the home screen.
        if (PhotonNetwork.connected) {
            menuState = MenuState.RoomSelection;
        } else {
            menuState = MenuState.Menu;
        }

        Constants.allTimeBoost = PlayerPrefs.GetInt("AllTimeBoost", 0) == 1;

        AdManager.noAds = PlayerPrefs.GetInt("NoAds", 0) == 1;

        Application.targetFrameRate = 60;

        // -1 is SleepTimeout.NeverSleep, so the display stays on while the menu is idle.
        Screen.sleepTimeout = -1;

        // Grid sizes must exist before CalculateRectangles and any DGUI call, since all rectangles
        // are built from them.
        DGUI.CalculateSizes();

        onlineMode = PlayerPrefs.GetInt("OnlineMode", 0) == 1;

        // First run gets a name such as "Player 48213", with a number from 0 to 999999.
        if (!PlayerPrefs.HasKey("PlayerName")) {
            PlayerPrefs.SetString("PlayerName", "Player " + Random.Range(0, 1000000));
        }

        playerName = PlayerPrefs.GetString("PlayerName");
        playerNamePrev = PlayerPrefs.GetString("PlayerName");

        // A missing key is written with its default before it is read, so GetInt always finds a
        // stored value.
        if (!PlayerPrefs.HasKey("IsSoundOn")) {
            PlayerPrefs.SetInt("IsSoundOn", 1);
        }

        isSoundOn = PlayerPrefs.GetInt("IsSoundOn") != 1;
        isSoundOnPrev = !isSoundOn;

        // Audio pause and time scale are only touched while AdManager reports no ad on screen.
        if (!Mivalix.Ads.AdManager.isAdShown) {
            AudioListener.pause = isSoundOn;
            Time.timeScale = 1f;
        }

        if (!PlayerPrefs.HasKey("IsMusicOn")) {
            PlayerPrefs.SetInt("IsMusicOn", 1);
        }

        isMusicOn = PlayerPrefs.GetInt("IsMusicOn") != 1;
        isMusicOnPrev = !isMusicOn;

        if (!PlayerPrefs.HasKey("Sensitivity")) {
            PlayerPrefs.SetFloat("Sensitivity", 1.7f);
        }

        sensitivity = PlayerPrefs.GetFloat("Sensitivity", 1.7f);
        sensitivityPrev = sensitivity;

        // One name per map slot, with the same length as the levels that IsListedRoomValid accepts
        // (0 to levelTextures.Length - 2).
        randomRoomNames = new String[levelTextures.Length - 1];

        for (int i = 0; i < levelTextures.Length - 1; i++) {
            randomRoomNames[i] = Utility.RandomRoomName();
        }

        // Ads are initialised here and the rating prompt is delayed; both run before the first
        // menu pass.
        DoAdFunctions();

        StartCoroutine(RateAsync());

        CalculateRectangles();

        GUIDrawer.Register(this);
    }

    private void Start() {
        // Config download starts in Start, after Awake has loaded onlineMode from prefs, so a
        // downloaded value replaces the saved one.
        StartCoroutine(ReadConfig());
        AnalyticsEvent.ScreenVisit(ScreenName.MainMenu);
    }

    private void OnDestroy() {
        GUIDrawer.Unregister(this);
    }

    private void DoAdFunctions() {
        AdManager.Init();
    }

    /// <summary>
    /// Waits 2 seconds after the menu opens before calling Utility.RateApp.
    /// </summary>
    private IEnumerator RateAsync() {
        yield return new WaitForSeconds(2f);
        Utility.RateApp();
    }

    private void Update() {
        // Escape acts as a back button. Leaving ConnectingToLobby disconnects and sets
        // isDisconnecting first, so the disconnect callback does not report a failure.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            switch (menuState) {
                // Quit application.
                case MenuState.Menu:
                    Application.Quit();
                    break;
                // Back to the game mode selection.
                case MenuState.RoomSelection:
                    menuState = MenuState.ConnectingToLobby;
                    break;
                // Back to home menu.
                case MenuState.Options:
                    menuState = MenuState.Menu;
                    break;
                // Back to home menu.
                case MenuState.OfflineMapSelection:
                    menuState = MenuState.Menu;
                    break;
                // Back to main menu.
                case MenuState.ConnectingToLobby:
                    PhotonNetwork.Disconnect();
                    menuState = MenuState.Menu;
                    isDisconnecting = true;
                    break;
            }
        }

        // Inertia for the horizontal map strip. While dragging, the measured speed is applied as
        // is; after release it eases from that speed to zero over 2 seconds. Example: released at
        // (8,0), after 1 second the speed is Lerp at t = 0.5, which gives (4,0). The speed is
        // subtracted so the strip follows the finger.
        if (menuState == MenuState.OfflineMapSelection) {
            if (scrollType != ScrollType.Rooms) {
                roomLerpTimer += Time.deltaTime;
                roomScrollSpeed = Vector2.Lerp(lastRoomScrollSpeed, Vector2.zero, roomLerpTimer / 2f);
            } else {
                roomScrollSpeed = lastRoomScrollSpeed;
            }

            if (roomScrollSpeed.sqrMagnitude > 0) {
                mapScroll -= roomScrollSpeed;
            }
        }

        // Same inertia for the filter and room lists. The room speed is added because mouse Y
        // grows upward while scroll Y grows downward through the list, so dragging up moves the
        // list up.
        if (menuState == MenuState.RoomSelection) {
            if (scrollType != ScrollType.Filters) {
                filterLerpTimer += Time.deltaTime;
                filterScrollSpeed = Vector2.Lerp(lastFilterScrollSpeed, Vector2.zero, filterLerpTimer / 2f);
            } else {
                filterScrollSpeed = lastFilterScrollSpeed;
            }

            if (scrollType != ScrollType.Rooms) {
                roomLerpTimer += Time.deltaTime;
                roomScrollSpeed = Vector2.Lerp(lastRoomScrollSpeed, Vector2.zero, roomLerpTimer / 2f);
            } else {
                roomScrollSpeed = lastRoomScrollSpeed;
            }

            if (filterScrollSpeed.sqrMagnitude > 0) {
                filterScroll += filterScrollSpeed;
            }

            if (roomScrollSpeed.sqrMagnitude > 0) {
                roomScroll += roomScrollSpeed;
            }
        }

        // Down, held and up are checked in that order, so a tap within one frame still records a
        // start position before the release clears scrollType.
        if (Input.GetMouseButtonDown(0)) {
            OnTouchDown();
        }

        if (Input.GetMouseButton(0)) {
            OnTouch();
        }

        if (Input.GetMouseButtonUp(0)) {
            OnTouchUp();
        }

        // The ad banner is only visible on the offline map screen and the connecting/lobby screen.
        adnetAds.visible = menuState == MenuState.OfflineMapSelection || menuState == MenuState.ConnectingToLobby;
    }

    private void FilterRooms() {
        // Rebuilds at most once per second. The rebuild runs from the GUI pass, so it only happens
        // while the room list is on screen.
        if (Time.time > lastFilterUpdate + 1f) {
            lastFilterUpdate = Time.time;

            List<RoomInfo> rl = new List<RoomInfo>();

            for (int i = 0; i < rooms.Length; i++) {
                // With filter -1 every room is kept and validation is left to the drawing loop.
                // With a map filter, a room must pass IsListedRoomValid, be on that map and have a
                // free slot.
                if (filter == -1 || (filter > -1 && IsListedRoomValid(rooms[i]) && (int)rooms[i].customProperties["level"] == filter && rooms[i].playerCount < rooms[i].maxPlayers)) {
                    rl.Add(rooms[i]);
                }
            }

            filteredRooms = rl.ToArray();
        }
    }

    /// <summary>
    /// Accepts a room only if its lobby properties have the types that DrawRoom casts to: level as
    /// an int from 0 to levelTextures.Length - 2, wave as an int and lobbytime as a long. Example:
    /// with 6 textures, levels 0 to 4 pass and level 5 fails.
    /// </summary>
    private bool IsListedRoomValid(RoomInfo room) {
        if (room == null || room.customProperties == null) {
            return false;
        }

        object level = room.customProperties["level"];

        return level is int && (int)level >= 0 && (int)level < levelTextures.Length - 1
               && room.customProperties["wave"] is int && room.customProperties["lobbytime"] is long;
    }

    /// <summary>
    /// Hides and closes the current room when it is full, so the lobby stops listing it, and
    /// reopens it otherwise. It does nothing when not in a room, as after a disconnect.
    /// </summary>
    private void ToggleRoom() {
        if (PhotonNetwork.room != null) {
            if (PhotonNetwork.room.playerCount == PhotonNetwork.room.maxPlayers) {
                PhotonNetwork.room.open = false;
                PhotonNetwork.room.visible = false;
            } else {
                PhotonNetwork.room.open = true;
                PhotonNetwork.room.visible = true;
            }
        }
    }

    private void OnTouchUp() {
        // Takes one last sample so the release speed includes the final movement, then restarts
        // the ease-out timer of the list that was dragged.
        OnTouch();

        if (scrollType == ScrollType.Filters) {
            filterLerpTimer = 0f;
        }

        if (scrollType == ScrollType.Rooms) {
            roomLerpTimer = 0f;
        }

        scrollType = ScrollType.None;
    }

    private void OnTouchDown() {
        // Start point for the first delta. The list hit regions are built from grid units over the
        // area where each screen draws its list.
        prevMousePosition = Input.mousePosition;

        if (menuState == MenuState.RoomSelection) {
            if (Utility.IsInRect(Input.mousePosition, new Rect(0f, 4f * DGUI.GridHeight, DGUI.GridWidth * 40f, DGUI.GridHeight * 14f))) {
                scrollType = ScrollType.Rooms;
            } else if (Utility.IsInRect(Input.mousePosition, new Rect(DGUI.GridWidth * 30f, 4f * DGUI.GridHeight, DGUI.GridWidth * 0f, DGUI.GridHeight * 0f))) {
                scrollType = ScrollType.Filters;
            } else {
                scrollType = ScrollType.None;
            }
        } else if (menuState == MenuState.OfflineMapSelection) {
            if (Utility.IsInRect(Input.mousePosition, new Rect(0f, 4f * DGUI.GridHeight, DGUI.GridWidth * 40f, DGUI.GridHeight * 16f))) {
                scrollType = ScrollType.Rooms;
            }
        }
    }

    private void OnTouch() {
        // Measures the move since the last sample and stores it as the release speed of whichever
        // list is being dragged.
        deltaPosition = Input.mousePosition - prevMousePosition;

        switch (scrollType) {
            case ScrollType.Filters:
                lastFilterScrollSpeed = ScrollSpeed();
                break;
            case ScrollType.Rooms:
                lastRoomScrollSpeed = ScrollSpeed();
                break;
        }

        prevMousePosition = Input.mousePosition;
    }

    /// <summary>
    /// Converts the pixel delta into a speed: its length relative to the screen diagonal, divided
    /// by the frame time (at least 0.05 s), times 100. Example: 22 px on a 2200 px diagonal gives
    /// 0.01; at 60 fps the divisor is clamped to 0.05, so the result is 0.01 / 0.05 * 100 = 20
    /// pixels per frame along the drag.
    /// </summary>
    private Vector2 ScrollSpeed() {
        return deltaPosition.normalized *
               (deltaPosition.magnitude / (new Vector2(Screen.width, Screen.height).magnitude)) /
               Mathf.Max(Time.deltaTime, 0.05f) * 100f;
    }

    /// <summary>
    /// Joins a lobby named after the game type; OnJoinedLobby sees a non-default lobby and opens
    /// the room list. The type is kept for new rooms and the GodMode property.
    /// </summary>
    private void ConnectToLobby(GameType type) {
        Utility.PlayClickSFX();
        menuState = MenuState.ConnectingToLobby;
        PhotonNetwork.JoinLobby(new TypedLobby(type.ToString(), LobbyType.Default));
        selectedGameType = type;
    }

    /// <summary>
    /// Downloads the config once per run. It reads cc/photonregion, cc/online and cc/adperiodsec in
    /// order, and any missing node or bad number throws into the empty catch, which keeps the
    /// values already written. Example: a valid region with no online node still saves
    /// NetworkRegion. An online value other than "1" turns online mode off for this run but leaves
    /// the saved pref unchanged.
    /// </summary>
    private IEnumerator ReadConfig() {
        if (once) {
            WWW www = new WWW("http://config.example/Config.xml");
            yield return www;

            if (www.error == null) {
                try {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(www.text);

                    region = doc.DocumentElement.SelectSingleNode("cc").SelectSingleNode("photonregion").InnerText;

                    PlayerPrefs.SetString("NetworkRegion", region);

                    onlineMode = doc.DocumentElement.SelectSingleNode("cc").SelectSingleNode("online").InnerText == "1";

                    if (onlineMode) {
                        PlayerPrefs.SetInt("OnlineMode", 1);
                    }

                    Mivalix.Ads.AdManager.interstitialDelay = Int32.Parse(doc.DocumentElement.SelectSingleNode("cc").SelectSingleNode("adperiodsec").InnerText);
                } catch {
                }
            }

            www.Dispose();
            www = null;

            // Set even when the download failed, so START GAME appears and no retry happens this
            // run.
            once = false;
        }
    }

    private void ConnectToPhoton() {
        // Shows the connecting screen right away; the lobby buttons appear once
        // PhotonNetwork.insideLobby turns true.
        menuState = MenuState.ConnectingToLobby;
        // Enum.Parse throws if the saved region name is not a CloudRegionCode member.
        photonRegion = (CloudRegionCode)Enum.Parse(typeof(CloudRegionCode), PlayerPrefs.GetString("NetworkRegion", "us"));
        PhotonNetwork.sendRate = 12;
        PhotonNetwork.sendRateOnSerialize = 10;
        PhotonNetwork.PhotonServerSettings.UseCloud("YOUR_PHOTON_APP_ID", photonRegion);
        PhotonNetwork.lobby = TypedLobby.Default;
        // Photon only matches clients that pass the same game version string.
        PhotonNetwork.ConnectUsingSettings("7.0");
    }

    /// <summary>
    /// Rectangles in grid units via DGUI.Rect; the screen is treated as 40 grid cells wide.
    /// </summary>
    private void CalculateRectangles() {
        startButton = DGUI.Rect(27f, 12f, 12.5f, 3.5f);
        noAdsButton = DGUI.Rect(27f, 6f, 12.5f, 2.5f);
        restorePurchaseButton = DGUI.Rect(10f, 14f, 20f, 2f);
        noAdsWithBooster = DGUI.Rect(27f, 9f, 12.5f, 2.5f);
        onlinePlayButton = DGUI.Rect(5f, 7f, 12f, 6f);
        offlinePlayButton = DGUI.Rect(23f, 7f, 12f, 6f);
        privacyButton = DGUI.Rect(0.5f, 0.5f, 7f, 2f);
        optionsButton = DGUI.Rect(32.5f, 0.5f, 3f, 2f);
        infoButton = DGUI.Rect(36.5f, 0.5f, 3f, 2f);
        editButton = DGUI.Rect(19.5f, 0.5f, 4f, 2f);
    }

    /// <summary>
    /// Only the audio recording permission is requested, and only on Android; both callbacks ignore
    /// the result.
    /// </summary>
    private void RequestPermissions() {
        string internetPermission = "android.permission.INTERNET",
            writeStoragePermission = "android.permission.WRITE_EXTERNAL_STORAGE",
            recordPermission = "android.permission.RECORD_AUDIO"
                ;

        if (Application.platform == RuntimePlatform.Android) {
            if (!AndroidPermissionsManager.IsPermissionGranted(recordPermission)) {
                AndroidPermissionsManager.RequestPermission(new string[] {
                    recordPermission
                }, new AndroidPermissionCallback(
                    grantedPermission => { },
                    deniedPermission => { }));
            }
        }
    }

    /// <summary>
    /// Entry point called by GUIDrawer for each GUI pass. A pending message or purchase skips the
    /// state screens, and both dialogs are drawn last so they sit on top.
    /// </summary>
    public void OnDGUI(bool sizeChanged) {
        if (sizeChanged) {
            CalculateRectangles();
        }

        GUI.skin = skin;

        if (message == null && purchaseProduct == null) {
            OnGUIAll();

            switch (menuState) {
                case MenuState.Menu:
                    if (contentPolicyAccepted) {
                        OnGUIMainMenu();
                    } else {
                        OnGUIPolicy();
                    }

                    break;
                case MenuState.Mode:
                    OnGUIMode();
                    break;
                case MenuState.Options:
                    OnGUIOptions();
                    break;
                case MenuState.ConnectingToServer:
                    OnGUIConnectingToServer();
                    break;
                case MenuState.ConnectionFail:
                    OnGUIConnectionFail();
                    break;
                case MenuState.ConnectingToLobby:
                    OnGUIConnectingToLobby();
                    break;
                case MenuState.JoinFail:
                    OnGUIJoinFail();
                    break;
                case MenuState.RoomSelection:
                    OnGUIRoomSelection();
                    break;
                case MenuState.OfflineMapSelection:
                    OnGUIOfflineMapSelection();
                    break;
            }
        }

        OnGUIMessage();

        OnGUIPurchase();
    }

    private void OnGUIAll() {
    }

    /// <summary>
    /// Both answers mark the policy as answered and store a non-zero "GDPR" value (1 allow, -1
    /// deny), then tell AdManager and request permissions.
    /// </summary>
    private void OnGUIPolicy() {
        GUI.skin.label.fontSize = DGUI.FontSizeMedium;
        GUI.skin.box.alignment = TextAnchor.MiddleCenter;
        DGUI.Box(2f, 1f, 36f, 18f, String.Empty);
        GUI.skin.label.alignment = TextAnchor.MiddleCenter;
        DGUI.Label(3f, 1f, 34f, 15f, policyMessage);
        GUI.skin.button.fontSize = DGUI.FontSizeMedium;
        GUI.skin.button.alignment = TextAnchor.MiddleCenter;
        GUI.backgroundColor = Color.red;

        if (DGUI.Button(16f, 16f, 10f, 2f, "Don't Allow")) {
            contentPolicyAccepted = true;
            PlayerPrefs.SetInt("GDPR", -1);
            AdManager.SetGDPRStatus();
            Utility.PlayClickSFX();
            RequestPermissions();
        }

        GUI.backgroundColor = Color.green;

        if (DGUI.Button(27f, 16f, 10f, 2f, "Allow")) {
            contentPolicyAccepted = true;
            PlayerPrefs.SetInt("GDPR", 1);
            AdManager.SetGDPRStatus();
            Utility.PlayClickSFX();
            RequestPermissions();
        }

        // Resets the tint set for the two answer buttons before the next button is drawn.
        GUI.backgroundColor = Color.white;

        if (DGUI.Button(3f, 16f, 5f, 2f, "More")) {
            Application.OpenURL("http://policy.example/cookiepolicy_hammer.html");
            Utility.PlayClickSFX();
        }
    }

    private void OnGUIMainMenu() {
        GUI.skin.button.fontSize = DGUI.FontSizeLarge;
        GUI.skin.button.alignment = TextAnchor.MiddleCenter;

        // Reopens the policy screen; the stored answer stays until a new choice is made.
        if (GUI.Button(privacyButton, "GDPR")) {
            contentPolicyAccepted = false;
        }

        if (GUI.Button(infoButton, optionsIcon)) {
            menuState = MenuState.Options;
            Utility.PlayClickSFX();
        }

        // START GAME is held back for the first 2 seconds unless online mode is already known or
        // the config download has finished, so the choice of next screen can use the downloaded
        // onlineMode.
        if (Time.time > 2f || onlineMode || !once) {
            if (GUI.Button(startButton, "START GAME")) {
                Utility.PlayClickSFX();

                if (onlineMode) {
                    menuState = MenuState.Mode;
                } else {
                    menuState = MenuState.OfflineMapSelection;
                }
            }
        }

        GUI.backgroundColor = new Color(0.2f, 1f, 0.2f);

        GUI.skin.button.fontSize = DGUI.FontSizeLarge;
        // Purchase buttons are disabled until the store is initialised and hidden once the product
        // is owned; clicking one only opens the confirmation dialog.
        GUI.enabled = purchaseManager.IsInitialized();

        if (!AdManager.noAds && GUI.Button(noAdsButton, "REMOVE ADS")) {
            purchaseInfo = "REMOVE ADS\n\nIt removes all mandatory ads for smoother and more comfortable game play.";
            purchaseProduct = "removead";
            Utility.PlayClickSFX();
        }

        if (!Constants.allTimeBoost && GUI.Button(noAdsWithBooster, "FULL BOOST")) {
            purchaseInfo = "ALL TIME BOOST\n\n- Boosted Jump\n- Strengthened Armor\n- Increased Damage\n- Multiple Power Arrows";
            purchaseProduct = "alltimeboost";
            Utility.PlayClickSFX();
        }

        GUI.enabled = true;
        GUI.backgroundColor = Color.white;
    }

    private void OnGUIMode() {
        GUI.skin.button.fontSize = DGUI.FontSizeLarge;
        GUI.skin.button.alignment = TextAnchor.MiddleCenter;

        if (GUI.Button(new Rect(DGUI.GridWidth * 2f, DGUI.GridHeight * 1f, DGUI.GridWidth * 5f, DGUI.GridHeight * 2f), "BACK")) {
            Utility.PlayClickSFX();
            menuState = MenuState.Menu;
        }

        if (GUI.Button(onlinePlayButton, "ONLINE\nBATTLES")) {
            // Offline mode must be off before connecting, since a previous offline session may
            // have left it on.
            PhotonNetwork.offlineMode = false;
            ConnectToPhoton();
        }

        GUI.enabled = offlineExploreEnabled;

        if (GUI.Button(offlinePlayButton, "OFFLINE\nEXPLORER")) {
            PhotonNetwork.offlineMode = true;
            Utility.PlayClickSFX();
            menuState = MenuState.OfflineMapSelection;
        }

        GUI.enabled = true;
    }

    private void OnGUIOptions() {
        GUI.skin.button.fontSize = DGUI.FontSizeLarge;

        // Leaving the options screen writes all settings back to prefs.
        if (GUI.Button(new Rect(DGUI.GridWidth * 2f, DGUI.GridHeight * 1f, DGUI.GridWidth * 5f, DGUI.GridHeight * 2f), "BACK")) {
            Utility.PlayClickSFX();
            PlayerPrefs.SetInt("IsSoundOn", isSoundOn ? 1 : 0);
            PlayerPrefs.SetInt("IsMusicOn", isMusicOn ? 0 : 1);
            PlayerPrefs.SetFloat("Sensitivity", sensitivity);
            menuState = MenuState.Menu;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            GUI.enabled = purchaseManager.IsInitialized();

            if (GUI.Button(restorePurchaseButton, "RESTORE PURCHASES")) {
                Utility.PlayClickSFX();
                purchaseManager.RestorePurchases();
            }

            GUI.enabled = true;
        }

        DGUI.Box(5f, 6f, 30f, 7f, String.Empty);

        GUI.skin.label.fontSize = DGUI.FontSizeXLarge;
        GUI.skin.label.alignment = TextAnchor.MiddleRight;

        GUI.Label(DGUI.Rect(4.5f, 7f, 14f, 2f), "SOUND FX");
        // The toggle is fed the Prev value, so a click shows up as a difference. The listener is
        // paused with the old value, which is the opposite of the new one: turning sound on
        // unpauses audio.
        isSoundOn = GUI.Toggle(DGUI.Square(21f, 7f, 2f), isSoundOnPrev, String.Empty);

        if (isSoundOn != isSoundOnPrev) {
            AudioListener.pause = isSoundOnPrev;
            isSoundOnPrev = isSoundOn;

            PlayerPrefs.SetInt("IsSoundOn", isSoundOn ? 1 : 0);
        }

        GUI.Label(DGUI.Rect(2.5f, 9.5f, 16f, 2f), "LOOK SPEED");

        GUI.skin.horizontalSliderThumb.fixedHeight = DGUI.GridHeight * 0.7f;

        // Slider values run from 0.5 to 5 and are saved as soon as they change.
        sensitivity = GUI.HorizontalSlider(DGUI.Rect(21f, 9.5f, 12f, 2.8f), sensitivityPrev, 0.5f, 5f);

        if (sensitivity != sensitivityPrev) {
            sensitivityPrev = sensitivity;
            PlayerPrefs.SetFloat("Sensitivity", sensitivity);
        }
    }

    private void OnGUIConnectingToServer() {
        GUI.skin.label.fontSize = DGUI.FontSizeLarge;
        GUI.skin.label.alignment = TextAnchor.MiddleCenter;

        GUI.Box(new Rect(DGUI.GridWidth * 6f, DGUI.GridHeight * 4f, DGUI.GridWidth * 28f, DGUI.GridHeight * 12f), String.Empty);
        GUI.Label(new Rect(DGUI.GridWidth * 6f, DGUI.GridHeight * 4f, DGUI.GridWidth * 28f, DGUI.GridHeight * 12f), "JOINING THE ROOM...");
    }

    private void OnGUIConnectionFail() {
        GUI.skin.label.alignment = TextAnchor.UpperCenter;
        GUI.skin.label.fontSize = DGUI.FontSizeXLarge;

        GUI.Box(new Rect(DGUI.GridWidth * 0.25f, DGUI.GridHeight * 7f, DGUI.GridWidth * 39.5f, DGUI.GridHeight * 11f), String.Empty);
        GUI.Label(new Rect(DGUI.GridWidth * 0f, DGUI.GridHeight * 8.5f, DGUI.GridWidth * 40f, DGUI.GridHeight * 8f), "CONNECTION FAILED!\n\nCHECK YOUR INTERNET CONNECTION.");

        if (DGUI.Button(16f, 15f, 8f, 2f, "GO BACK")) {
            Utility.PlayClickSFX();
            menuState = MenuState.Menu;
        }
    }

    private void OnGUIConnectingToLobby() {
        GUI.enabled = true;

        GUI.skin.button.fontSize = DGUI.FontSizeLarge;

        // Backing out disconnects and sets isDisconnecting so OnDisconnectedFromPhoton does not
        // show the failure screen.
        if (GUI.Button(DGUI.Rect(0.5f, 0.5f, 5f, 2f), "BACK")) {
            Utility.PlayClickSFX();
            PhotonNetwork.Disconnect();
            menuState = MenuState.Menu;
            isDisconnecting = true;
        }

        GUI.skin.label.alignment = TextAnchor.UpperCenter;
        GUI.skin.label.fontSize = DGUI.FontSizeXLarge;

        GUI.Box(new Rect(DGUI.GridWidth * 0.25f, DGUI.GridHeight * 7f, DGUI.GridWidth * 39.5f, DGUI.GridHeight * 11f), String.Empty);

        // Mode buttons only appear inside the lobby; each one is gated by its static feature
        // switch.
        if (!PhotonNetwork.insideLobby) {
            GUI.Label(new Rect(DGUI.GridWidth * 5f, DGUI.GridHeight * 11.5f, DGUI.GridWidth * 30f, DGUI.GridHeight * 8f), "ESTABLISHING CONNECTION...");
        } else {
            GUI.skin.label.alignment = TextAnchor.MiddleCenter;

            GUI.skin.button.fontSize = DGUI.FontSizeMedium;

            GUI.enabled = flagMatchEnabled;

            if (GUI.Button(new Rect(DGUI.GridWidth * 1f, DGUI.GridHeight * 12.25f, DGUI.GridWidth * 9f, DGUI.GridHeight * 5f), "CAPTURE\nTHE FLAG")) {
                Utility.PlayClickSFX();
                ConnectToLobby(GameType.CaptureTheFlag);
            }

            GUI.enabled = teamDeathMatchEnabled;

            if (GUI.Button(new Rect(DGUI.GridWidth * 10.65f, DGUI.GridHeight * 12.25f, DGUI.GridWidth * 9f, DGUI.GridHeight * 5f), "TEAM\nDEATH\nMATCH")) {
                Utility.PlayClickSFX();
                ConnectToLobby(GameType.TeamDeathmatch);
            }

            GUI.enabled = deathMatchEnabled;

            if (GUI.Button(new Rect(DGUI.GridWidth * 20.45f, DGUI.GridHeight * 12.25f, DGUI.GridWidth * 9f, DGUI.GridHeight * 5f), "DEATH\nMATCH")) {
                Utility.PlayClickSFX();
                ConnectToLobby(GameType.Deathmatch);
            }

            GUI.enabled = godModeEnabled;

            if (GUI.Button(new Rect(DGUI.GridWidth * 30f, DGUI.GridHeight * 12.25f, DGUI.GridWidth * 9f, DGUI.GridHeight * 5f), "HEROES\nDEATH\nMATCH")) {
                Utility.PlayClickSFX();
                ConnectToLobby(GameType.HeroDeathmatch);
            }

            GUI.skin.button.fontSize = DGUI.FontSizeLarge;

            GUI.enabled = true;

            GUI.skin.label.fontSize = DGUI.FontSizeMedium;
            GUI.skin.label.alignment = TextAnchor.MiddleCenter;

            DGUI.Label(2f, 8f, 10f, 2.5f, "# PLAYERS IN ALL LOBBIES");
            DGUI.Label(15f, 8f, 10f, 2.5f, "# ROOMS IN ALL LOBBIES");
            DGUI.Label(28f, 8f, 10f, 2.5f, "# PLAYERS IN ALL ROOMS");

            GUI.skin.label.fontSize = DGUI.FontSizeMedium;

            GUI.Box(new Rect(DGUI.GridWidth, DGUI.GridHeight * 10.5f, DGUI.GridWidth * 12f, DGUI.GridHeight * 1.5f), String.Empty, skin.customStyles[1]);
            GUI.Box(new Rect(DGUI.GridWidth * 14f, DGUI.GridHeight * 10.5f, DGUI.GridWidth * 12f, DGUI.GridHeight * 1.5f), String.Empty, skin.customStyles[1]);
            GUI.Box(new Rect(DGUI.GridWidth * 27f, DGUI.GridHeight * 10.5f, DGUI.GridWidth * 12f, DGUI.GridHeight * 1.5f), String.Empty, skin.customStyles[1]);

            // Live counts that Photon reports while in the lobby.
            DGUI.Label(2f, 10.5f, 10f, 1.5f, PhotonNetwork.countOfPlayersOnMaster.ToString());
            DGUI.Label(15f, 10.5f, 10f, 1.5f, PhotonNetwork.countOfRooms.ToString());
            DGUI.Label(28f, 10.5f, 10f, 1.5f, PhotonNetwork.countOfPlayersInRooms.ToString());
        }
    }

    private void OnGUIJoinFail() {
        GUI.skin.label.fontSize = DGUI.FontSizeXXLarge;
        GUI.skin.label.alignment = TextAnchor.MiddleCenter;

        GUI.Box(new Rect(DGUI.GridWidth * 2f, DGUI.GridHeight * 2f, DGUI.GridWidth * 36f, DGUI.GridHeight * 16f), String.Empty);
        GUI.Label(new Rect(DGUI.GridWidth * 5f, DGUI.GridHeight * 4f, DGUI.GridWidth * 30f, DGUI.GridHeight * 8f), "ROOM IS FULL OR CLOSED. PLEASE TRY ANOTHER ROOM.");

        // The room list and its data remain, so OK returns straight to it.
        if (GUI.Button(new Rect(DGUI.GridWidth * 17f, DGUI.GridHeight * 15f, DGUI.GridWidth * 6f, DGUI.GridHeight * 2f), "OK")) {
            Utility.PlayClickSFX();
            menuState = MenuState.RoomSelection;
        }
    }

    private void OnGUIRoomSelection() {
        // Nothing is drawn until the client is in a lobby and the first room list has arrived.
        if (PhotonNetwork.insideLobby && rooms != null) {
            GUI.skin.button.fontSize = DGUI.FontSizeLarge;
            GUI.skin.label.fontSize = DGUI.FontSizeLarge;
            GUI.skin.textField.fontSize = DGUI.FontSizeLarge;

            GUI.skin.button.alignment = TextAnchor.MiddleCenter;
            GUI.skin.label.alignment = TextAnchor.MiddleLeft;

            if (GUI.Button(editButton, "...")) {
                isNameEditModeOn = !isNameEditModeOn;

                if (isNameEditModeOn) {
                    GUI.FocusControl("PlayerName");
                }
            }

            if (isNameEditModeOn) {
                GUI.SetNextControlName("PlayerName");
                // Fed playerNamePrev and capped at 15 characters. Each change is saved and pushed
                // to the Photon player name on the same pass.
                playerName = GUI.TextField(DGUI.Rect(23.5f, 0.5f, 16f, 2f), playerNamePrev, 15);

                if (Event.current.type == EventType.KeyUp && Event.current.keyCode == KeyCode.Return) {
                    isNameEditModeOn = false;
                }

                if (playerName != playerNamePrev) {
                    PlayerPrefs.SetString("PlayerName", playerName);
                    PhotonNetwork.player.name = playerName;
                    playerNamePrev = playerName;
                }
            } else {
                GUI.Box(DGUI.Rect(23.5f, 0.5f, 16f, 2f), String.Empty);
                GUI.Label(DGUI.Rect(24.5f, 0.5f, 14f, 2f), playerName);
            }

            FilterRooms();

            // Each row is 3 grid units tall. Create rows add one per map when unfiltered, or one
            // when filtered, and the height is at least 11 units. Example: 4 rooms, no filter and
            // MapMaxId 5 give 3*4 + 15 = 27 units.
            roomScrollHeight = DGUI.GridHeight * Mathf.Max(3 * filteredRooms.Length + (filter == -1 ? 3f * Constants.MapMaxId : 3f), 11f);

            GUI.Box(DGUI.Rect(0.5f, 3f, 39f, 16.5f), String.Empty);

            roomScroll = GUI.BeginScrollView(new Rect(0f, 5f * DGUI.GridHeight, DGUI.GridWidth * 40f, DGUI.GridHeight * 14f), roomScroll,
                new Rect(0f, 5f * DGUI.GridHeight, DGUI.GridWidth * 39f, roomScrollHeight), GUIStyle.none, GUIStyle.none);

            int count = 0;

            // The row index only counts rooms that are valid and not full, so the rows stay
            // packed. Only rows whose top lies within 20 grid units below the scroll offset are
            // drawn.
            for (int i = 0; i < filteredRooms.Length; i++) {
                if (filteredRooms[i] != null && filteredRooms[i].customProperties != null && filteredRooms[i].customProperties.Count > 0 && filteredRooms[i].playerCount < filteredRooms[i].maxPlayers && IsListedRoomValid(filteredRooms[i])) {
                    if (count * DGUI.GridHeight * 3f + DGUI.GridHeight * 5.125f > roomScroll.y && count * DGUI.GridHeight * 3f + DGUI.GridHeight * 5.125f < roomScroll.y + DGUI.GridHeight * 20f) {
                        DrawRoom(count, filteredRooms[i].name, (int)filteredRooms[i].customProperties["level"], (int)filteredRooms[i].customProperties["wave"],
                            filteredRooms[i].playerCount, filteredRooms[i].maxPlayers, true, (long)filteredRooms[i].customProperties["lobbytime"]);
                    }

                    count++;
                }
            }

            // Create rows follow the real rooms, one per map in descending index order, with 10
            // slots for hero matches and 16 otherwise.
            if (filter == -1) {
                for (int i = levelTextures.Length - 2; i >= 0; i--) {
                    if (count * DGUI.GridHeight * 3f + DGUI.GridHeight * 5.125f > roomScroll.y && count * DGUI.GridHeight * 3f + DGUI.GridHeight * 5.125f < roomScroll.y + DGUI.GridHeight * 20f) {
                        DrawRoom(count, randomRoomNames[i], i, 1, 0, selectedGameType == GameType.HeroDeathmatch ? 10 : 16, false, 0L);
                    }

                    count++;
                }
            } else if (count * DGUI.GridHeight * 3f + DGUI.GridHeight * 5.125f > roomScroll.y && count * DGUI.GridHeight * 3f + DGUI.GridHeight * 5.125f < roomScroll.y + DGUI.GridHeight * 20f) {
                DrawRoom(count, randomRoomNames[filter], filter, 1, 0, selectedGameType == GameType.HeroDeathmatch ? 10 : 16, false, 0L);
                count++;
            }

            GUI.EndScrollView();

            GUI.Label(DGUI.Rect(7f, 3.5f, 11f, 1.5f), "Room Name");
            GUI.Label(DGUI.Rect(17f, 3.5f, 8f, 1.5f), "Map Name");
            GUI.skin.label.alignment = TextAnchor.MiddleCenter;
            GUI.Label(DGUI.Rect(25f, 3.5f, 10f, 1.5f), "Plyrs/Time");

            GUI.skin.label.fontSize = DGUI.FontSizeMedium;
            GUI.skin.label.alignment = TextAnchor.MiddleLeft;

            if (GUI.Button(DGUI.Rect(0.5f, 0.5f, 5f, 2f), "BACK")) {
                Utility.PlayClickSFX();
                menuState = MenuState.ConnectingToLobby;
            }
        }
    }

    /// <summary>
    /// Back also disconnects, since the offline session may still be connected.
    /// </summary>
    private void OnGUIOfflineMapSelection() {
        GUI.skin.button.fontSize = DGUI.FontSizeLarge;

        if (GUI.Button(DGUI.Rect(1f, 1f, 5f, 2f), "BACK")) {
            Utility.PlayClickSFX();
            PhotonNetwork.Disconnect();
            menuState = MenuState.Menu;
            isDisconnecting = true;
        }

        float singleWidth = DGUI.SquareWidth * 6f;

        Rect r = new Rect(DGUI.GridWidth * 2.5f, 7f * DGUI.GridHeight, DGUI.GridWidth * 35f, DGUI.GridHeight * 9f);
        GUI.Box(r, String.Empty, skin.customStyles[1]);

        r = new Rect(DGUI.GridWidth * 3f, 4f * DGUI.GridHeight, DGUI.GridWidth * 34f, DGUI.GridHeight * 14f);

        // The content width fits MapMaxId tiles of singleWidth with one grid gap between tiles, so
        // it scrolls horizontally only.
        mapScroll = GUI.BeginScrollView(r, mapScroll, new Rect(0f, 4f * DGUI.GridHeight, (singleWidth + DGUI.GridWidth) * Constants.MapMaxId - DGUI.GridWidth, DGUI.GridHeight * 14f), GUIStyle.none, GUIStyle.none);

        for (int i = 0; i < Constants.MapMaxId; i++) {
            // Maps are laid out right to left: map i goes in slot MapMaxId - 1 - i. Example: with
            // MapMaxId 5, map 0 takes slot 4 on the far right.
            levelSelectionTexture = new Rect((singleWidth + DGUI.GridWidth) * (Constants.MapMaxId - 1f - i), DGUI.GridHeight * 8f, singleWidth, DGUI.GridHeight * 6f);
            levelSelectionButton = levelSelectionTexture;

            // The button has no style and is drawn under the texture, so the map picture is
            // visible and the click lands on the button. Choosing a map stores it and creates an
            // offline room, and OnJoinedRoom then loads the scene.
            if (GUI.Button(levelSelectionButton, String.Empty, GUIStyle.none)) {
                Utility.PlayClickSFX();
                PlayerPrefs.SetInt("LevelToBeLoaded", i);
                PhotonNetwork.offlineMode = true;
                PhotonNetwork.CreateRoom("offline room");
            }

            // Map textures start at index 1, matching levelTextures[level + 1] in DrawRoom.
            GUI.DrawTexture(levelSelectionTexture, levelTextures[i + 1]);

            levelSelectionTexture = new Rect((singleWidth + DGUI.GridWidth) * (Constants.MapMaxId - 1f - i), DGUI.GridHeight * 13.75f, singleWidth, DGUI.GridHeight * 2f);
            GUI.skin.label.alignment = TextAnchor.UpperCenter;
            GUI.skin.label.fontSize = DGUI.FontSizeXLarge;
            GUI.Label(levelSelectionTexture, Utility.MapNames[i]);
        }

        // Passing true lets the scroll view handle the mouse wheel.
        GUI.EndScrollView(true);

        GUI.DrawTexture(new Rect(DGUI.GridWidth * 0f, DGUI.GridHeight * 7f, DGUI.GridWidth * 3f, DGUI.GridHeight * 9f), leftIcon);
        GUI.DrawTexture(new Rect(DGUI.GridWidth * 37f, DGUI.GridHeight * 7f, DGUI.GridWidth * 3f, DGUI.GridHeight * 9f), rightIcon);
    }

    /// <summary>
    /// Draws row i of the room list at a y of (5 + 3i) grid units. isJoin picks between joining an
    /// existing room and creating one from the given settings.
    /// </summary>
    private void DrawRoom(int i, string roomName, int level, int wave, int playerCount, int maxPlayers, bool isJoin, long timeStart) {
        GUI.Box(new Rect(DGUI.GridWidth, i * DGUI.GridHeight * 3f + DGUI.GridHeight * 5f, DGUI.GridWidth * 30f, DGUI.GridHeight * 2.85f), String.Empty, skin.customStyles[1]);

        GUI.skin.label.alignment = TextAnchor.MiddleCenter;
        GUI.skin.label.fontSize = DGUI.FontSizeMedium;

        GUI.DrawTexture(new Rect(DGUI.GridWidth * 1.25f, i * DGUI.GridHeight * 3f + DGUI.GridHeight * 5.25f, DGUI.SquareWidth * 2.8f, DGUI.GridHeight * 2.35f), levelTextures[level + 1]);

        GUI.skin.label.alignment = TextAnchor.MiddleLeft;
        GUI.skin.label.fontSize = DGUI.FontSizeMedium;

        GUI.Label(new Rect(DGUI.GridWidth * 7f, i * DGUI.GridHeight * 3f + DGUI.GridHeight * 5.25f, DGUI.GridWidth * 8f, DGUI.GridHeight * 2.5f), roomName);
        GUI.Label(new Rect(DGUI.GridWidth * 17f, i * DGUI.GridHeight * 3f + DGUI.GridHeight * 5.25f, DGUI.GridWidth * 8f, DGUI.GridHeight * 2.5f), Utility.MapNames[level]);

        GUI.skin.label.alignment = TextAnchor.MiddleCenter;
        GUI.skin.label.fontSize = DGUI.FontSizeMedium;

        // Existing rooms show a countdown of 615 seconds from lobbytime, floored at zero and red
        // under a minute. Example: created 100 s ago gives 515 s, shown as 08:35. Create rows show
        // 10:00.
        if (timeStart > 0L) {
            long seconds = (int)Mathf.Max(0f, 600 + 15 - (long)(PhotonNetwork.time - timeStart));
            GUI.color = seconds < 60 ? new Color(.8f, 0f, 0f) : Color.yellow;
            string timeText = string.Format("{0:D2}:{1:D2}", (int)(seconds / 60), (int)(seconds % 60));
            GUI.Label(new Rect(DGUI.GridWidth * 26f, i * DGUI.GridHeight * 3f + DGUI.GridHeight * 5.7f, DGUI.GridWidth * 4f, DGUI.GridHeight * 2.5f), timeText);
            GUI.color = Color.white;
        } else {
            long seconds = (int)600;
            GUI.color = Color.yellow;
            string timeText = string.Format("{0:D2}:{1:D2}", (int)(seconds / 60), (int)(seconds % 60));
            GUI.Label(new Rect(DGUI.GridWidth * 26f, i * DGUI.GridHeight * 3f + DGUI.GridHeight * 5.7f, DGUI.GridWidth * 4f, DGUI.GridHeight * 2.5f), timeText);
            GUI.color = Color.white;
        }

        GUI.skin.label.fontSize = DGUI.FontSizeMedium;

        if (maxPlayers > 0) {
            GUI.Label(new Rect(DGUI.GridWidth * 26f, i * DGUI.GridHeight * 3f + DGUI.GridHeight * 4.65f, DGUI.GridWidth * 4f, DGUI.GridHeight * 2.5f),
                playerCount + "/" + maxPlayers);
        }

        GUI.skin.label.alignment = TextAnchor.MiddleLeft;

        // Copies the button font size into the Join style so Join and Create match.
        skin.customStyles[11].fontSize = skin.button.fontSize;

        if (GUI.Button(new Rect(DGUI.GridWidth * 31.15f, i * DGUI.GridHeight * 3f + DGUI.GridHeight * 5f, DGUI.GridWidth * 8f, DGUI.GridHeight * 2.9f),
            isJoin == true ? "Join" : "Create", isJoin == true ? skin.customStyles[11] : skin.button)) {
            // Normalises the name before use. Blank becomes "NO NAME"; a name shorter than 5 after
            // trimming is wrapped untrimmed, so "Bob" becomes "##Bob##"; longer names are trimmed
            // and cut to 15 characters.
            if (playerName.Trim().Length == 0) {
                playerName = "NO NAME";
            } else if (playerName.Trim().Length < 5) {
                playerName = "##" + playerName + "##";
            } else {
                playerName = playerName.Trim();
                playerName = playerName.Substring(0, Mathf.Min(playerName.Length, 15));
            }

            playerNamePrev = playerName;
            PlayerPrefs.SetString("PlayerName", playerName);

            // Marks the player for hero mode before entering the room.
            PhotonNetwork.player.SetCustomProperties(new Hashtable() { { "GodMode", selectedGameType == GameType.HeroDeathmatch } }, null, false);

            Utility.PlayClickSFX();
            menuState = MenuState.ConnectingToServer;

            // A new room lists level, wave, type and lobbytime as lobby properties, so other
            // clients' IsListedRoomValid can see them; "full" stays inside the room.
            if (!isJoin) {
                long time = (long)PhotonNetwork.time;

                Hashtable h = new Hashtable() {
                    { "full", 0 }, { "wave", wave }, { "level", level }, { "type", selectedGameType }, { "lobbytime", time }
                };

                RoomOptions ro = new RoomOptions() {
                    CustomRoomProperties = h, MaxPlayers = (byte)maxPlayers, IsOpen = true, IsVisible = true,
                    CustomRoomPropertiesForLobby = new string[] {
                        "level", "wave", "type", "lobbytime"
                    }
                };

                PhotonNetwork.CreateRoom(roomName, ro, TypedLobby.Default);

                // Gives this map's Create row a new name, so the next room created from it gets a
                // different name.
                randomRoomNames[level] = Utility.RandomRoomName();
            } else {
                PhotonNetwork.JoinRoom(roomName);
            }

            // Saved for both join and create, so the Loading scene knows which map to load.
            PlayerPrefs.SetInt("LevelToBeLoaded", level);
        }
    }

    private void OnGUIMessage() {
        // Modal message. OK clears it, which lets OnDGUI draw the screens again.
        if (message != null) {
            GUI.enabled = true;
            DGUI.Box(5f, 6f, 30f, 8f, String.Empty);
            GUI.skin.label.fontSize = DGUI.FontSizeLarge;
            GUI.skin.label.alignment = TextAnchor.LowerCenter;
            DGUI.Label(6f, 6.5f, 28f, 4f, message);

            if (GUI.Button(DGUI.Rect(17f, 11f, 6f, 2f), "OK")) {
                Utility.PlayClickSFX();
                message = null;
            }
        }
    }

    private void OnGUIPurchase() {
        // Confirmation dialog. CANCEL and BUY both clear the pending product; BUY first starts the
        // matching purchase, and unknown keys start nothing.
        if (purchaseProduct != null) {
            GUI.enabled = true;
            DGUI.Box(5f, 2f, 30f, 14f, String.Empty);
            GUI.skin.label.fontSize = DGUI.FontSizeLarge;
            GUI.skin.label.alignment = TextAnchor.UpperCenter;
            DGUI.Label(6f, 2.5f, 28f, 10f, purchaseInfo);

            if (GUI.Button(DGUI.Rect(10f, 13f, 8f, 2f), "CANCEL")) {
                Utility.PlayClickSFX();
                purchaseInfo = null;
                purchaseProduct = null;
            }

            GUI.backgroundColor = Color.green;

            if (GUI.Button(DGUI.Rect(22f, 13f, 8f, 2f), "BUY")) {
                Utility.PlayClickSFX();
                Debug.Log(purchaseProduct);

                switch (purchaseProduct) {
                    case "removead":
                        purchaseManager.PurchaseNoAds();
                        break;
                    case "alltimeboost":
                        purchaseManager.PurchaseAllTimeBoost();
                        break;
                }

                purchaseInfo = null;
                purchaseProduct = null;
            }

            GUI.backgroundColor = Color.white;
        }
    }

    /// <summary>
    /// Applies the loaded name as soon as the connection exists.
    /// </summary>
    private void OnConnectedToPhoton() {
        Debug.Log("Photon Connected");

        PhotonNetwork.player.name = playerName;
    }

    private void OnJoinedLobby() {
        Debug.Log("Joined Lobby " + PhotonNetwork.lobby.Name);

        // The default lobby reached on first connect keeps the mode buttons on screen; only a game
        // type lobby opens the room list.
        if (!PhotonNetwork.lobby.IsDefault) {
            menuState = MenuState.RoomSelection;
        }
    }

    private void OnJoinedRoom() {
        Debug.Log("Connected to Room");

        // Online, incoming messages are held while the Loading scene loads, and the room is closed
        // if this join filled it.
        if (!PhotonNetwork.offlineMode) {
            PhotonNetwork.isMessageQueueRunning = false;
            ToggleRoom();
            Application.LoadLevel("Loading");
        } else {
            Application.LoadLevel("Loading");
        }
    }

    /// <summary>
    /// The creator adds "starttime" beside the properties set at creation.
    /// </summary>
    private void OnCreatedRoom() {
        Hashtable h = PhotonNetwork.room.customProperties;

        h["starttime"] = (long)PhotonNetwork.time;

        PhotonNetwork.room.SetCustomProperties(h, null, false);
        Debug.Log("Room Created : " + PhotonNetwork.room.name);
    }

    /// <summary>
    /// Copies the lobby's room list; FilterRooms picks it up within a second.
    /// </summary>
    private void OnReceivedRoomListUpdate() {
        rooms = PhotonNetwork.GetRoomList();
    }

    private void OnFailedToConnectToPhoton(object parameters) {
        Debug.Log("Connection Failed");
        menuState = MenuState.ConnectionFail;
    }

    private void OnDisconnectedFromPhoton() {
        Debug.Log("Disconnected From Photon");

        // Does nothing when no room is left, since ToggleRoom checks for a room first.
        ToggleRoom();

        // Only a disconnect the player did not ask for shows the failure screen.
        if (!isDisconnecting) {
            menuState = MenuState.ConnectionFail;
        }
    }

    private void OnPhotonCreateRoomFailed() {
        Debug.Log("Create Room Failed");
        menuState = MenuState.JoinFail;
    }

    private void OnPhotonJoinRoomFailed() {
        Debug.Log("Join Room Failed");
        menuState = MenuState.JoinFail;
    }

    private void OnConnectionFail() {
        Debug.Log("Connection Failed");
        menuState = MenuState.ConnectionFail;
    }

    private void OnLeftRoom() {
        // Keeps the open and visible flags in step with the player count.
        ToggleRoom();
    }
}
