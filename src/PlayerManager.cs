/*
 * Runs the local player's avatar in a networked block match: its life cycle (spectating, dead,
 * respawning, alive), what the crosshair aims at, what the action button does, and its team in
 * Photon custom properties. Awake caches components and spawn points, publishes team and counters,
 * and parks the player as a spectator. Each Update advances the death timer, calls SeekTarget
 * while alive, and handles water effects and siege-weapon seating. SeekTarget writes the target
 * fields and targetType that DoAction reads later. Mount and dismount methods change inventory,
 * camera, collider and controls in matched pairs.
 */
using ExitGames.Client.Photon;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;    
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Utility = Mivalix.HammerTeam.Utility;

public class PlayerManager : MonoBehaviour, IGUI
{
    /// <summary>
    /// Awake overwrites this with each instance that wakes, so if several exist the last one to
    /// wake is the one other code reaches.
    /// </summary>
    public static PlayerManager me;

    /// <summary>
    /// SetTeam puts one of these two on warriorRenderer; Team.None gets the red material.
    /// </summary>
    public Material warriorRed;
    public Material warriorBlue;
    public Renderer warriorRenderer;

    public AudioClip swordClip;
    public AudioClip swimClip;
    /// <summary>
    /// One entry is picked with Random.Range(0, Length) on each death or accepted hit; the int
    /// overload excludes the upper bound, so each array must hold at least one clip.
    /// </summary>
    public AudioClip[] dieClips;
    public AudioClip[] reactionClips;

    /// <summary>
    /// Hidden by ToggleCharacter(false) and while riding a dragon; the Toggle*Physics methods shift
    /// its local position up when mounting and back down when dismounting.
    /// </summary>
    public GameObject model;

    /// <summary>
    /// arrow is the projectile prefab ShootArrow instantiates; bowArrow is the in-hand arrow, shown
    /// only between a bow Down and the following Up.
    /// </summary>
    public GameObject arrow;
    public GameObject bowArrow;
    public GameObject bublePrefab;

    /// <summary>
    /// EnableDieCamera(true) parents the camera to this node so the view follows the head during
    /// the death animation.
    /// </summary>
    public Transform headNode;
    public CharacterCollider characterCollider;
    public CharacterMotor characterMotor;
    public CharacterMotorSwimming characterMotorSwimming;
    public CharacterInputController characterInputController;
    public FootStepManager footStepManager;
    public MouseLook mouseLook;

    public GUISkin skin;

    public Team playerTeam;

    /// <summary>
    /// multiplayerState selects both the Update branch and the OnDGUI screen; playerState records
    /// the animation state so Animate can skip a cross-fade that is already playing.
    /// </summary>
    public MultiplayerState multiplayerState;
    public PlayerState playerState;

    /// <summary>
    /// Awake replaces this prefab reference with a scene instance; MapInSight then moves that
    /// instance onto the block a pickaxe or quick block would affect.
    /// </summary>
    public GameObject cursor;
    /// <summary>
    /// Enabled only while IsInFluidBlock reports true; Update switches it together with the ambient
    /// pitch.
    /// </summary>
    public Vortex twirl;
    public Texture2D ammoNeeded;
    public Camera cam;
    public Texture2D painTexture;

    [HideInInspector]
    public NetworkManager networkManager;
    /// <summary>
    /// A byte from 0 to 255; ReceiveDamage subtracts in int and clamps at 0 before casting back, so
    /// a hit bigger than the remaining health lands at 0 instead of wrapping.
    /// </summary>
    [HideInInspector]
    public byte health;
    [HideInInspector]
    public bool isRidingSiegeWeapon;
    [HideInInspector]
    public bool characterMotorDisabled;

    /// <summary>
    /// Each riding manager is non-null exactly while mounted on that creature; the isRiding
    /// properties below are derived from these references.
    /// </summary>
    [HideInInspector]
    public DragonManager ridingDragonManager;
    [HideInInspector]
    public HorseManager ridingHorseManager;
    [HideInInspector]
    public GiantManager ridingGiantManager;

    [HideInInspector]
    public bool isRidingDragon
    {
        get { return ridingDragonManager != null; }
    }
    [HideInInspector]
    public bool isRidingHorse
    {
        get { return ridingHorseManager != null; }
    }
    [HideInInspector]
    public bool isRidingGiant
    {
        get { return ridingGiantManager != null; }
    }

    /// <summary>
    /// Reads the list UpdateTeams last filled, so the count lags until UpdateTeams runs again; a
    /// missing key yields 0.
    /// </summary>
    public int RedPlayerCount
    {
        get
        {
            if (PlayersPerTeam.ContainsKey(Team.Red))
            {
                return PlayersPerTeam[Team.Red].Count;
            }
            return 0;
        }
    }
    public int BluePlayerCount
    {
        get
        {
            if (PlayersPerTeam.ContainsKey(Team.Blue))
            {
                return PlayersPerTeam[Team.Blue].Count;
            }
            return 0;
        }
    }

    /// <summary>
    /// Rewritten on each SeekTarget call; on a miss the matching distance field gets float.MaxValue
    /// so that source never wins the nearest-hit comparison.
    /// </summary>
    bool hitToMap;
    bool hitToPlayer;
    bool hitToSiegeWeapon;
    bool hitToDragon;
    bool hitToHorse;
    bool hitToGiant;

    /// <summary>
    /// Set by a bow Down and cleared by Up or by entering fluid; an Up only releases or cancels an
    /// arrow while it is true.
    /// </summary>
    bool bowDrawStarted;

    bool isSiegeWeaponInTarget;

    bool isPainFadeOn;

    /// <summary>
    /// True from the SPAWN click until Respawn finishes; OnDGUI hides the respawn screen meanwhile,
    /// so the button cannot schedule a second Respawn.
    /// </summary>
    bool spawning;

    /// <summary>
    /// Keys are the Team values cast from 0, 1 and 2, created in Awake; UpdateTeams indexes by
    /// whatever GetTeam returns, so a team outside these keys would throw KeyNotFoundException.
    /// </summary>
    public Dictionary<Team, List<PhotonPlayer>> PlayersPerTeam = new Dictionary<Team, List<PhotonPlayer>>();

    /// <summary>
    /// Each player list runs parallel to the matching properties list: UpdateTeams appends a player
    /// and its customProperties together, so index i in both refers to the same player.
    /// </summary>
    public List<PhotonPlayer> RedPlayers = new List<PhotonPlayer>();
    public List<PhotonPlayer> BluePlayers = new List<PhotonPlayer>();
    public List<PhotonPlayer> NonePlayers = new List<PhotonPlayer>();

    public List<Hashtable> RedPlayerProperties = new List<Hashtable>();
    public List<Hashtable> BluePlayerProperties = new List<Hashtable>();
    public List<Hashtable> NonePlayerProperties = new List<Hashtable>();

    int killCount;
    int deathCount;

    /// <summary>
    /// Slots are 0 map, 1 player, 2 siege weapon, 3 horse, 4 dragon, 5 giant; the index of the
    /// smallest entry picks the InSight handler in SeekTarget.
    /// </summary>
    float[] rayDistances = new float[6];

    Color crosshairColor = Color.white;

    int minRayDistanceIndex;


    int lastSelectedItem;

    /// <summary>
    /// lastHit is one cooldown shared by pickaxe, quick block, sword and mace; a sword hit at 10.0
    /// s also holds off pickaxe damage until after 10.5 s.
    /// </summary>
    float lastHit;
    /// <summary>
    /// respawnTimer is stamped by GoIntoRespawn and read by OnRespawnGUI; deadTimer is stamped by
    /// Die and read by Update's 3 s death wait.
    /// </summary>
    float respawnTimer;
    float deadTimer;

    float hitToMapDistance;
    float hitToPlayerDistance;
    float hitToSiegeWeaponDistance;
    float hitToDragonDistance;
    float hitToHorseDistance;
    float hitToGiantDistance;

    float bowDrawStart;

    float minRayDistance;

    /// <summary>
    /// Seconds the SPAWN button stays disabled after GoIntoRespawn; SetTeam sets 4 for every team.
    /// </summary>
    float respawnTime = 4f;

    float swimSFXTimer;
    float swordSFXTimer;

    float currentRayDistance;

    Block selectedBlock;

    Collider boxCollider;

    Color defaultGUIColor;
    /// <summary>
    /// Its alpha is driven from 1 to 0 by PainFade, so the red overlay in OnDGUI fades out after
    /// each accepted hit.
    /// </summary>
    Color painGUIColor = new Color(0.8f, 0f, 0f, 1f);

    InventoryManager inventoryManager;
    NetworkManager targetNetworkManager;
    SiegeWeaponManager targetSiegeWeaponManager;
    SiegeWeaponManager ridingSiegeWeaponManager;
    DragonManager targetDragonManager;
    HorseManager targetHorseManager;
    GiantManager targetGiantManager;

    RaycastHit playerHit;
    RaycastHit siegeWeaponHit;
    RaycastHit dragonHit;
    RaycastHit horseHit;
    RaycastHit giantHit;

    Transform myTransform;
    Transform camTransform;
    Transform camRoot;
    Animation animator;

    /// <summary>
    /// Out values of the map raycast in SeekTarget; only tempPos feeds the distance calculation.
    /// </summary>
    Vector3i tempPos;
    Vector3i tempPrevPos;

    /// <summary>
    /// The camera's local pose under its original parent, captured in Awake so
    /// EnableDieCamera(false) can restore it after the death view.
    /// </summary>
    Vector3 camRootPos;
    Quaternion camRootRot;

    /// <summary>
    /// Found by tag once in Awake; spawn points added to the scene later are not picked up.
    /// </summary>
    GameObject[] redSpawnPositionsGO;
    GameObject[] blueSpawnPositionsGO;
    GameObject[] spectatePositionsGO;

    Transform[] redSpawnPositions;
    Transform[] blueSpawnPositions;
    Transform[] noneSpawnPositions;
    Transform[] spectatePositions;

    /// <summary>
    /// Written by exactly one InSight handler per SeekTarget call and read by DoAction to choose
    /// between creature, siege weapon and held-item actions.
    /// </summary>
    TargetType targetType;

    /// <summary>
    /// Set-up order matters: components and the camera pose are cached first, PlayersPerTeam keys
    /// are created before UpdateTeams indexes them, and GUI registration comes last.
    /// </summary>
    void Awake()
    {
        me = this;
        this.respawnTime = 4f;

        this.networkManager = base.GetComponent<NetworkManager>();
        this.mouseLook = base.GetComponentInChildren<MouseLook>();
        this.inventoryManager = base.GetComponent<InventoryManager>();

        this.boxCollider = base.GetComponent<BoxCollider>();
        this.myTransform = base.transform;

        // GetComponentsInChildren includes this object's own Transform, so the root and every
        // child except FPSCamera-tagged ones move to the FPSPlayer layer.
        Transform[] componentsInChildren = base.GetComponentsInChildren<Transform>();
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            if (!componentsInChildren[i].CompareTag("FPSCamera"))
            {
                componentsInChildren[i].gameObject.layer = LayerMask.NameToLayer("FPSPlayer");
            }
        }
        this.animator = base.transform.Find("Character").GetComponent<Animation>();

        // Action clips sit on animation layer 1 so they blend over the base-layer Idle; Dig plays
        // at 4x speed and Mace at 0.75x.
        this.animator["Dig"].speed = 4f;
        this.animator["Dig"].layer = 1;
        this.animator["Dig"].weight = 1f;
        this.animator["Sword"].layer = 1;
        this.animator["Mace"].speed = 0.75f;
        this.animator["BowDraw"].layer = 1;
        this.animator["BowRelease"].layer = 1;
        this.animator["BowCancel"].layer = 1;


        this.redSpawnPositionsGO = GameObject.FindGameObjectsWithTag("RedSpawnPosition");
        this.blueSpawnPositionsGO = GameObject.FindGameObjectsWithTag("BlueSpawnPosition");
        this.spectatePositionsGO = GameObject.FindGameObjectsWithTag("SpectatePosition");

        this.redSpawnPositions = new Transform[this.redSpawnPositionsGO.Length];
        this.blueSpawnPositions = new Transform[this.blueSpawnPositionsGO.Length];
        // Red points come first, then blue: with 3 red and 2 blue, slots 0 to 2 are red and 3 to 4
        // blue, so Team.None can spawn at any of them.
        this.noneSpawnPositions = new Transform[this.redSpawnPositionsGO.Length + this.blueSpawnPositionsGO.Length];
        this.spectatePositions = new Transform[this.spectatePositionsGO.Length];

        for (int i = 0; i < this.redSpawnPositions.Length; i++)
        {
            this.redSpawnPositions[i] = this.redSpawnPositionsGO[i].transform;
            this.noneSpawnPositions[i] = this.redSpawnPositionsGO[i].transform;
        }
        for (int i = 0; i < this.blueSpawnPositions.Length; i++)
        {
            this.blueSpawnPositions[i] = this.blueSpawnPositionsGO[i].transform;
            this.noneSpawnPositions[this.redSpawnPositions.Length + i] = this.blueSpawnPositionsGO[i].transform;
        }
        for (int i = 0; i < this.spectatePositions.Length; i++)
        {
            this.spectatePositions[i] = this.spectatePositionsGO[i].transform;
        }

        this.camTransform = this.cam.transform;

        // Keeps the camera's original parent and local pose, which the death camera later changes.
        if (this.camRoot == null)
        {
            this.camRoot = this.camTransform.parent;
            this.camRootPos = this.camTransform.localPosition;
            this.camRootRot = this.camTransform.localRotation;
        }

        // Replacing the field with the clone means later SetActive and position calls move the
        // scene object, not the prefab asset.
        this.cursor = (GameObject)Instantiate(this.cursor);

        // Creates empty lists for teams 0 to 2; UpdateTeams only clears and refills them.
        for (byte teamID = 0; teamID <= 2; teamID++)
        {
            PlayersPerTeam[(Team)teamID] = new List<PhotonPlayer>();
        }

        this.killCount = 0;
        this.deathCount = 0;

        this.networkManager.helmet.SetActive(false);

        this.inventoryManager.SelectItem(SelectableItem.Pickaxe);
        SetMultiplayerState(MultiplayerState.Spectating);
        // Health is 120 while allTimeBoost is set or the clock is more than 5 s before boostUntil,
        // else 40; with boostUntil 60, t = 50 gives 120 and t = 56 gives 40. Respawn uses the same
        // rule.
        this.health = (Constants.allTimeBoost || Time.time < Constants.boostUntil - 5f)?(byte)120:(byte)40;
        // SetTeam only acts when the Photon team property differs from the request, so this call
        // does nothing when the property is already None or absent.
        SetTeam(Team.None);

        // Publishes zeroed kill and death counts as Photon custom properties for the scoreboard.
        SetKillCount(this.killCount);
        SetDeathCount(this.deathCount);
        this.UpdateTeams();

        PrepareForStart();
        // Registering makes GUIDrawer call OnDGUI; OnDestroy removes it again.
        GUIDrawer.Register(this);
    }

    void OnDestroy()
    {
        GUIDrawer.Unregister(this);
    }

    /// <summary>
    /// Keeps the player inside the play volume each physics step: x and z in 1 to 126, y in 0 to
    /// 70; (130, -2, 50) becomes (126, 0, 50).
    /// </summary>
    void FixedUpdate()
    {
        Vector3 vector = base.transform.position;
        base.transform.position = new Vector3(Mathf.Clamp(vector.x, 1f, (float)(125 + 1)), Mathf.Clamp(vector.y, 0f, 70f), Mathf.Clamp(vector.z, 1f, (float)(125 + 1)));
    }

    void Update()
    {
        switch (this.multiplayerState)
        {
            case MultiplayerState.Spectating:
                break;
            case MultiplayerState.Respawning:
                break;
            case MultiplayerState.Dead:

                // Three seconds after Die stamps deadTimer, the player moves to the respawn
                // screen; until then the body sinks.
                if (Time.time - deadTimer > 3f)
                {
                    this.GoIntoRespawn();
                }
                else
                {
                    // yPos starts at 1 and is passed by ref; on a map hit the body drops a quarter
                    // of the value written back (0.4 means 0.1 this frame), otherwise a quarter
                    // unit. The step is per frame, not scaled by deltaTime.
                    float yPos = 1f;
                    var deadBodyRay = new Ray(transform.position + Vector3.up * 0.01f, Vector3.down);
                    if (MapRayIntersection.Raycast(Map.instance, deadBodyRay, ref yPos))
                    {
                        transform.position += Vector3.down * yPos / 4;
                    }
                    else
                    {
                        transform.position += Vector3.down * 1f / 4;
                    }
                }
                break;
            case MultiplayerState.Alive:
                if (!this.isRidingSiegeWeapon)
                {
                    // Refreshes the aimed-at target only on foot; while on a siege weapon the
                    // previous target is kept.
                    this.SeekTarget();
                }
                break;
        }

        switch (playerState)
        {
            case PlayerState.BowRelease:
                // Once the one-shot release clip ends, Idle loops again so the state does not stay
                // at BowRelease.
                if (!animator.IsPlaying("BowRelease"))
                {
                    this.Animate(PlayerState.Idle, "Idle", true);
                }
                break;
        }

        // The height passed to IsInFluidBlock depends on the mount; the checks run in order, so if
        // several riding flags were set the giant's 3.5 wins.
        var swimLevel = 0f;
        if (this.isRidingDragon) swimLevel = 2;
        if (this.isRidingHorse) swimLevel = 0;
        if (this.isRidingGiant) swimLevel = 3.5f;

        bool isInFluidBlock = characterMotorSwimming.IsInFluidBlock(swimLevel);

        if (isInFluidBlock)
        {
            // Entering water clears the draw flag, so the next Up does not release an arrow.
            this.bowDrawStarted = false;
        }

        // Acts only when the state changes, so the effect and ambient pitch are written once per
        // transition, not every frame.
        if (this.twirl.enabled != isInFluidBlock)
        {
            this.twirl.enabled = isInFluidBlock;
            if (isInFluidBlock)
            {
                GameManager.me.ambient.pitch = 0.5f;
            }
            else
            {
                GameManager.me.ambient.pitch = 1f;
            }
        }

        if (isInFluidBlock)
        {
            // At most every 3.5 s underwater: a swim sound plus a bubble effect 0.5 ahead of and
            // 0.5 below the camera, destroyed after 3 s.
            if (Time.time - swimSFXTimer > 3.5f)
            {
                Utility.PlayClipAtPoint(this.swimClip, this.transform.position, 1f);
                Destroy(Instantiate(this.bublePrefab, camTransform.position + camTransform.forward * 0.5f + Vector3.down * 0.5f, Quaternion.Euler(-90f, 0f, 0f)), 3f);
                this.swimSFXTimer = Time.time;
            }
        }

        // While this client controls the mounted weapon, the player is snapped behind it each
        // frame: 1.25 behind a ballista's shaft facing its yaw, or 0.75 behind and 1.25 right of a
        // catapult. The current height is kept.
        if (this.targetSiegeWeaponManager != null && this.targetSiegeWeaponManager.IsMounted() && this.targetSiegeWeaponManager.controllingPlayer == PhotonNetwork.player.ID)
        {
            Vector3 a = Vector3.zero;
            if (this.targetSiegeWeaponManager.type == SiegeWeaponType.Ballista)
            {
                this.myTransform.rotation = Quaternion.Euler(0f, this.targetSiegeWeaponManager.shaft.transform.eulerAngles.y, 0f);
                a = this.targetSiegeWeaponManager.transform.position - this.targetSiegeWeaponManager.shaft.transform.forward * 1.25f;
            }
            if (this.targetSiegeWeaponManager.type == SiegeWeaponType.Catapult)
            {
                this.myTransform.rotation = Quaternion.Euler(0f, this.targetSiegeWeaponManager.transform.eulerAngles.y, 0f);
                a = this.targetSiegeWeaponManager.transform.position - this.targetSiegeWeaponManager.transform.forward * 0.75f + this.targetSiegeWeaponManager.transform.right * 1.25f;
            }

            a.y = this.myTransform.position.y;
            this.myTransform.position = a;
        }

        // Water forces any creature ride to end; horse and giant are first moved back by
        // ResetPosition before the dismount.
        if (isInFluidBlock && this.isRidingDragon)
        {
            DismountDragon();
        }

        if (isInFluidBlock && this.isRidingHorse)
        {
            ridingHorseManager.ResetPosition();
            DismountHorse();
        }

        if (isInFluidBlock && this.isRidingGiant)
        {
            ridingGiantManager.ResetPosition();
            DismountGiant();
        }
    }

    /// <summary>
    /// The pain overlay is drawn before the state screen and GUI.color is restored afterwards, so
    /// the red tint does not bleed into the HUD.
    /// </summary>
    public void OnDGUI(bool sizeChanged)
    {
        if (isPainFadeOn)
        {
            defaultGUIColor = GUI.color;
            GUI.color = painGUIColor;
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), painTexture);
            GUI.color = defaultGUIColor;
        }

        GUI.skin = skin;

        switch (this.multiplayerState)
        {
            case MultiplayerState.Alive:
                this.OnAliveGUI();
                return;
            case MultiplayerState.Dead:
                this.OnDeadGUI();
                return;
            case MultiplayerState.Respawning:
                // Once SPAWN has been clicked the respawn screen is hidden for the 2 s until the
                // scheduled Respawn runs.
                if (!spawning) this.OnRespawnGUI();
                return;
            case MultiplayerState.Spectating:
                this.OnSpectatingGUI();
                return;
        }
    }

    void OnSpectatingGUI()
    {

    }
    /// <summary>
    /// A box, title and SPAWN button on the DGUI grid, with a countdown below.
    /// </summary>
    void OnRespawnGUI()
    {
        GUI.skin.label.fontSize = DGUI.FontSizeXXLarge;
        GUI.skin.label.alignment = TextAnchor.MiddleCenter;

        GUI.Box(new Rect(DGUI.GridWidth * 6f, DGUI.GridHeight * 4f, DGUI.GridWidth * 28f, DGUI.GridHeight * 12f), string.Empty);
        GUI.Label(new Rect(DGUI.GridWidth * 6f, DGUI.GridHeight * 5f, DGUI.GridWidth * 28f, DGUI.GridHeight * 2f), "YOU ARE DEATH!");

        GUI.skin.label.fontSize = DGUI.FontSizeLarge;

        GUI.color = new Color(0.8f, 0.8f, 0.8f, 1f);
        GUI.Label(new Rect(DGUI.GridWidth * 6f, DGUI.GridHeight * 7f, DGUI.GridWidth * 28f, DGUI.GridHeight * 4f), "You will spawn in the\ngame very soon.");
        GUI.color = Color.white;

        GUI.skin.button.fontSize = DGUI.FontSizeLarge;

        // The button stays disabled until respawnTime seconds have passed since GoIntoRespawn.
        GUI.enabled = (Time.time - respawnTimer) > respawnTime;
        if (GUI.Button(new Rect(DGUI.GridWidth * 15f, DGUI.GridHeight * 11.5f, DGUI.GridWidth * 10f, DGUI.GridHeight * 3f), "SPAWN"))
        {
            Utility.PlayClickSFX();
            // An interstitial ad is shown, and Respawn is scheduled by name with Invoke 2 s later
            // instead of being called directly.
            Mivalix.Ads.AdManager.ShowInterstitial();
            spawning = true;
            Invoke("Respawn", 2f);
        }
        GUI.enabled = true;

        GUI.skin.label.fontSize = DGUI.FontSizeMedium;
        GUI.skin.label.alignment = TextAnchor.LowerCenter;

        // With respawnTime 4: 1.2 s elapsed gives CeilToInt(2.8) = 3; from past 4 s up to 5 s the
        // result is 0 and still shown; from 5 s on it is negative and the label disappears.
        int remainingTime = Mathf.CeilToInt((this.respawnTime - (Time.time - respawnTimer)));
        if (remainingTime >= 0)
        {
            DGUI.Label(10f, 18f, 20f, 2f, "Respawning in " + remainingTime + "...");
        }
    }

    void OnDeadGUI()
    {
    }

    void OnAliveGUI()
    {
        // The + is centred on the screen by the label's own measured size and tinted with the
        // crosshairColor SeekTarget chose this frame.
        Vector2 vector2 = GUI.skin.label.CalcSize(new GUIContent("+"));
        Rect position = new Rect(0, 0, vector2.x, vector2.y);
        position.center = new Vector2(Screen.width, Screen.height) / 2f;
        GUI.color = crosshairColor;
        GUI.Label(position, "+");
        GUI.color = Color.white;

        // The ammo hint appears only on foot, while the game is resuming, when aiming at an
        // unloaded catapult and holding no Ammo.
        if (this.multiplayerState == MultiplayerState.Alive && GameManager.me.gameState == GameState.Resuming && this.targetSiegeWeaponManager != null && this.targetSiegeWeaponManager.type == SiegeWeaponType.Catapult && !this.targetSiegeWeaponManager.IsLoaded() && !this.isRidingSiegeWeapon && !this.inventoryManager.IsInInventory("Ammo"))
        {
            GUI.DrawTexture(DGUI.AspectByHeight(20f, 2f, 7f, 1f, DGUI.HAlign.CENTER), ammoNeeded);
        }

        // A blue player carrying the red flag sees an instruction to bring it home.
        if (playerTeam == Team.Blue && FlagManager.RedFlag.carryingPlayer == networkManager)
        {
            GUI.skin.label.fontSize = DGUI.FontSizeLarge;
            GUI.color = Color.green;
            DGUI.Label(0, 16, 40, 4, "You have the enemy flag!\nNow take it to the blue flag.");
        }

    }

    // Network
    public void SetHealth(byte amount)
    {
        // Sets health directly; unlike ReceiveDamage it never triggers Die, even at 0.
        this.health = amount;
    }
    /// <summary>
    /// Damage goes through the GameManager's network manager; this client does not lower the
    /// target's health itself.
    /// </summary>
    public void GiveDamage(PhotonPlayer player, byte damage, bool isOnFire = false)
    {
        GameManager.me.networkManager.GiveDamage(player, damage, isOnFire);
    }
    public bool ReceiveDamage(byte amount)
    {
        // Hits count only while the local player's "state" custom property is true; otherwise
        // nothing happens and false is returned.
        if (PhotonNetwork.player.CustomProperties.ContainsKey("state") && (bool)PhotonNetwork.player.CustomProperties["state"])
        {
            StartCoroutine(PainFade());
            this.Animate(PlayerState.Reaction, "Reaction");
            Utility.PlayClipAtPoint(this.reactionClips[Random.Range(0, this.reactionClips.Length)], transform.position, 1f);
            this.health = (byte)Mathf.Max(0, (int)this.health - (int)amount);
            // Returns true only for the hit that kills a living player: health 40 and a 50 hit
            // clamp to 0 and Die runs; further hits while dead return false.
            if (this.IsAlive() && this.health <= 0)
            {
                this.Die();
                return true;
            }
        }
        return false;
    }
    public void Kill()
    {
        this.killCount++;
        this.SetKillCount(this.killCount);
    }
    /// <summary>
    /// Death drops a carried red flag, leaves any mount, turns off movement, stamps deadTimer for
    /// Update's 3 s wait, counts and publishes the death, empties the inventory and moves the
    /// camera to the head.
    /// </summary>
    public void Die()
    {
        if (playerTeam == Team.Blue && FlagManager.RedFlag.carryingPlayer != null && FlagManager.RedFlag.carryingPlayer == networkManager)
        {
            FlagManager.RedFlag.DropFlag();
        }

        // Dismounting first makes the Toggle*Physics calls restore the collider, model and camera
        // offsets before the character components are turned off.
        if (this.ridingSiegeWeaponManager != null)
        {
            this.DismountSiegeWeapon();
        }

        if (this.ridingDragonManager != null)
        {
            this.DismountDragon();
        }

        if (this.ridingHorseManager != null)
        {
            this.DismountHorse();
        }

        if(this.ridingGiantManager != null)
        {
            this.DismountGiant();
        }

        this.characterCollider.enabled = false;
        this.characterMotor.enabled = false;
        this.characterMotorSwimming.enabled = false;

        GameManager.me.ToggleSiegeWeaponControls(false);
        GameManager.me.ToggleTouchButtons(false);

        this.SetMultiplayerState(MultiplayerState.Dead);
        this.deathCount++;
        this.SetDeathCount(this.deathCount);
        this.deadTimer = Time.time;

        this.StopAllActionAnimations();
        this.Animate(PlayerState.Die, "Die");
        Utility.PlayClipAtPoint(this.dieClips[Random.Range(0, this.dieClips.Length)], transform.position, 1f);

        GameManager.me.PlayerDied();
        this.inventoryManager.Clear();
        this.EnableDieCamera(true);
    }
    /// <summary>
    /// Puts the player in spectator mode: character hidden, movement and controls off, body at a
    /// random spectate point.
    /// </summary>
    public void PrepareForStart()
    {
        this.ToggleCharacter(false);

        this.characterCollider.enabled = false;
        this.characterMotor.enabled = false;
        this.characterMotorSwimming.enabled = false;

        GameManager.me.ToggleSiegeWeaponControls(false);
        GameManager.me.ToggleTouchButtons(false);

        this.SetMultiplayerState(MultiplayerState.Spectating);

        this.MoveToSpectatePosition();

        this.bowArrow.SetActive(false);
    }
    /// <summary>
    /// Starts the respawn screen: camera back from the head, character hidden, respawnTimer stamped
    /// for the SPAWN button countdown.
    /// </summary>
    public void GoIntoRespawn()
    {
        this.EnableDieCamera(false);
        this.SetMultiplayerState(MultiplayerState.Respawning);
        this.ToggleCharacter(false);
        this.respawnTimer = Time.time;
        this.MoveToSpectatePosition();
    }
    /// <summary>
    /// Sets the team and spawns at once, skipping the respawn screen and its delay.
    /// </summary>
    public void Spawn(Team team)
    {
        this.SetTeam(team);
        this.Respawn();
    }
    /// <summary>
    /// On: camera under headNode at zero offset, turned 90 degrees about y, mouse look off. Off:
    /// camera back to camRoot with the pose Awake saved.
    /// </summary>
    public void EnableDieCamera(bool enable)
    {
        if (enable)
        {
            camTransform.parent = this.headNode;
            camTransform.localPosition = Vector3.zero;
            camTransform.localRotation = Quaternion.Euler(0f, 90f, 0f);
            mouseLook.enabled = false;
        }
        else
        {
            this.camTransform.parent = this.camRoot;
            this.camTransform.localPosition = this.camRootPos;
            this.camTransform.localRotation = this.camRootRot;
            mouseLook.enabled = true;
        }
    }
    /// <summary>
    /// Respawn order: camera restored, touch buttons back only if the map has not ended and the
    /// game is resuming, body moved to a spawn point, then character, movement, state, health and
    /// Idle.
    /// </summary>
    public void Respawn()
    {
        EnableDieCamera(false);

        if (GameManager.me.mapState != MapState.End && GameManager.me.gameState == GameState.Resuming)
        {
            GameManager.me.ToggleTouchButtons(true);
        }

        // Look is disabled before the move; MoveToSpawnPosition re-enables it after turning the
        // view with CorrectLook.
        mouseLook.DisableLook();
        this.MoveToSpawnPosition();
        // The position passed here is the spawn point just set, so the network manager is given
        // the new location.
        this.ToggleCharacter(true, this.transform.position);
        this.characterCollider.enabled = true;
        this.characterMotor.enabled = true;
        this.characterMotorSwimming.enabled = true;

        this.SetMultiplayerState(MultiplayerState.Alive);
        this.health = (Constants.allTimeBoost || Time.time < Constants.boostUntil - 5f)?(byte)120:(byte)40;
        this.Animate(PlayerState.Idle, "Idle");
        // Cleared so the respawn screen can show again after the next death.
        this.spawning = false;
    }
    /// <summary>
    /// A targeted creature or siege weapon takes the press over the held item; only when aiming at
    /// nothing, the map or a player does the selected item decide.
    /// </summary>
    public void DoAction(ActionButtonState actionButtonState = ActionButtonState.Hold)
    {
        switch (this.targetType)
        {
            case TargetType.Dragon:
                DoDragonActions(actionButtonState);
                break;
            case TargetType.Horse:
                DoHorseActions(actionButtonState);
                break;
            case TargetType.Giant:
                DoGiantActions(actionButtonState);
                break;
            case TargetType.SiegeWeapon:
                DoSiegeWeaponActions(actionButtonState);
                break;
            case TargetType.Nothing:
            case TargetType.Map:
            case TargetType.Player:
                switch (inventoryManager.selectedItem)
                {
                    case SelectableItem.Pickaxe:
                        DoPickaxeAction(actionButtonState);
                        break;
                    case SelectableItem.QuickBlock:
                        DoQuickBlockAction(actionButtonState);
                        break;
                    case SelectableItem.Sword:
                        DoSwordAction(actionButtonState);
                        break;
                    case SelectableItem.Mace:
                        DoMaceAction(actionButtonState);
                        break;
                    case SelectableItem.BowArrow:
                        DoBowArrowAction(actionButtonState);
                        break;
                    case SelectableItem.Horse:
                        DoBowArrowAction(actionButtonState);
                        break;
                    case SelectableItem.Dragon:
                        DoDragonActions(actionButtonState);
                        break;
                    case SelectableItem.Giant:
                        DoGiantActions(actionButtonState);
                        break;
                }
                break;
        }
    }
    /// <summary>
    /// Down and Hold both loop Dig, but a block is damaged at most once per 0.5 s of the shared
    /// lastHit; Up stops the clip and returns to Idle.
    /// </summary>
    void DoPickaxeAction(ActionButtonState actionButtonState)
    {
        switch (actionButtonState)
        {
            case ActionButtonState.Hold:
            case ActionButtonState.Down:
                this.Animate(PlayerState.Dig, "Dig", true);
                if (Time.time - lastHit > 0.5f)
                {
                    this.DamageBlock();
                    lastHit = Time.time;
                }
                break;
            case ActionButtonState.Up:
                this.animator.Stop("Dig");
                this.Animate(PlayerState.Idle, "Idle", true);
                break;
        }
    }
    /// <summary>
    /// Down places a block immediately, without the lastHit cooldown.
    /// </summary>
    void DoQuickBlockAction(ActionButtonState actionButtonState)
    {
        switch (actionButtonState)
        {
            case ActionButtonState.Down:
                this.PlaceOrRepairBlock(true);
                break;
            case ActionButtonState.Hold:
                if (Time.time - lastHit > 1.0f)
                {
                    this.PlaceOrRepairBlock(false);
                    lastHit = Time.time;
                }
                break;
            case ActionButtonState.Up:
                this.Animate(PlayerState.Idle, "Idle", true);
                break;
        }
    }
    /// <summary>
    /// Down and Hold loop the swing; the sound repeats after more than 1.3 s and damage after more
    /// than 1 s, only on a non-friendly target from PlayerInSight.
    /// </summary>
    void DoSwordAction(ActionButtonState actionButtonState)
    {
        switch (actionButtonState)
        {
            case ActionButtonState.Hold:
            case ActionButtonState.Down:
                this.Animate(PlayerState.Sword, "Sword", true);
                if (Time.time - swordSFXTimer > 1.3f)
                {
                    Utility.PlayClipAtPoint(this.swordClip, transform.position, 1f);
                    swordSFXTimer = Time.time;
                }
                if (this.targetNetworkManager != null && !IsFriendly(targetNetworkManager.networkTeam) && Time.time - lastHit > 1f)
                {
                    // Damage goes to the owner of the target's photon view, that is the player
                    // controlling that avatar.
                    this.GiveDamage(this.targetNetworkManager.photonView.owner, Constants.SwordDamagePerHit);
                    lastHit = Time.time;
                }
                break;
            case ActionButtonState.Up:
                this.animator.Stop("Sword");
                this.Animate(PlayerState.Idle, "Idle", true);
                break;
        }
    }
    /// <summary>
    /// Same flow as the sword but slower: sound after more than 1.55 s, damage after more than 1.25
    /// s, using the mace damage constant.
    /// </summary>
    void DoMaceAction(ActionButtonState actionButtonState)
    {
        switch (actionButtonState)
        {
            case ActionButtonState.Hold:
            case ActionButtonState.Down:
                this.Animate(PlayerState.Mace, "Mace", true);
                if (Time.time - swordSFXTimer > 1.55f)
                {
                    Utility.PlayClipAtPoint(this.swordClip, transform.position, 1f);
                    swordSFXTimer = Time.time;
                }
                if (this.targetNetworkManager != null && !IsFriendly(targetNetworkManager.networkTeam) && Time.time - lastHit > 1.25f)
                {
                    this.GiveDamage(this.targetNetworkManager.photonView.owner, Constants.MaceDamagePerHit);
                    lastHit = Time.time;
                }
                break;
            case ActionButtonState.Up:
                this.animator.Stop("Mace");
                this.Animate(PlayerState.Idle, "Idle", true);
                break;
        }
    }
    /// <summary>
    /// Down starts the draw and holds its last frame via ClampForever; Up after more than 0.48 s
    /// releases and shoots, a shorter draw cancels: Up at 0.3 s plays BowCancel then Idle.
    /// </summary>
    void DoBowArrowAction(ActionButtonState actionButtonState)
    {
        switch (actionButtonState)
        {
            case ActionButtonState.Down:
                this.Animate(PlayerState.BowDraw, "BowDraw", false);
                this.animator["BowDraw"].wrapMode = WrapMode.ClampForever;
                this.bowDrawStart = Time.time;
                this.bowDrawStarted = true;
                this.bowArrow.SetActive(true);
                break;
            case ActionButtonState.Hold:
                // Hold only keeps the recorded state at BowDraw; the clip itself is already
                // clamped on its last frame.
                this.playerState = PlayerState.BowDraw;
                break;
            case ActionButtonState.Up:
                if (this.bowDrawStarted)
                {
                    this.animator["BowDraw"].wrapMode = WrapMode.Once;
                    if (Time.time - bowDrawStart > 0.48f)
                    {
                        this.Animate(PlayerState.BowRelease, "BowRelease", false);
                        this.ShootArrow();
                    }
                    else
                    {
                        this.Animate(PlayerState.BowCancel, "BowCancel", false);
                        this.Animate(PlayerState.Idle, "Idle", true);
                    }
                }
                this.bowArrow.SetActive(false);
                this.bowDrawStarted = false;
                break;
        }
    }
    /// <summary>
    /// Down mounts a free weapon; Up fires only when this client is the controlling player and the
    /// weapon is loaded.
    /// </summary>
    void DoSiegeWeaponActions(ActionButtonState actionButtonState)
    {
        if (this.targetSiegeWeaponManager != null)
        {
            switch (actionButtonState)
            {
                case ActionButtonState.Up:
                    if (this.targetSiegeWeaponManager.controllingPlayer == PhotonNetwork.player.ID && this.targetSiegeWeaponManager.IsLoaded())
                    {
                        this.targetSiegeWeaponManager.FireSiegeWeapon(true, Vector3.zero, Vector3.zero, 0f, playerTeam);
                    }
                    break;
                case ActionButtonState.Hold:
                    break;
                case ActionButtonState.Down:
                    if (!this.targetSiegeWeaponManager.IsMounted())
                    {
                        this.MountSiegeWeapon();
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// While riding, Down fires the dragon; otherwise Down on a targeted dragon mounts it. Up and
    /// Hold do nothing.
    /// </summary>
    void DoDragonActions(ActionButtonState actionButtonState)
    {
        if(this.ridingDragonManager != null)
        {
            switch (actionButtonState)
            {
                case ActionButtonState.Up:
                    break;
                case ActionButtonState.Hold:
                    break;
                case ActionButtonState.Down:
                    this.ridingDragonManager.Fire();
                    break;
            }
        }
        else if (this.targetDragonManager != null)
        {
            switch (actionButtonState)
            {
                case ActionButtonState.Up:
                    break;
                case ActionButtonState.Hold:
                    break;
                case ActionButtonState.Down:
                    this.MountDragon();
                    break;
            }
        }
    }
    /// <summary>
    /// Down only mounts; a ridden horse has no fire action here.
    /// </summary>
    void DoHorseActions(ActionButtonState actionButtonState)
    {
        if (this.targetHorseManager != null)
        {
            switch (actionButtonState)
            {
                case ActionButtonState.Up:
                    break;
                case ActionButtonState.Hold:
                    break;
                case ActionButtonState.Down:
                    this.MountHorse();
                    break;
            }
        }
    }
    /// <summary>
    /// Same pattern as the dragon: fire while riding, otherwise mount the giant being aimed at.
    /// </summary>
    void DoGiantActions(ActionButtonState actionButtonState)
    {
        if (this.ridingGiantManager != null)
        {
            switch (actionButtonState)
            {
                case ActionButtonState.Up:
                    break;
                case ActionButtonState.Hold:
                    break;
                case ActionButtonState.Down:
                    this.ridingGiantManager.Fire();
                    break;
            }
        }
        else if (this.targetGiantManager != null)
        {
            switch (actionButtonState)
            {
                case ActionButtonState.Up:
                    break;
                case ActionButtonState.Hold:
                    break;
                case ActionButtonState.Down:
                    this.MountGiant();
                    break;
            }
        }
    }
    /// <summary>
    /// Lets a siege weapon check whether this player is aiming at it.
    /// </summary>
    public bool IsSiegeWeaponTargeted(SiegeWeaponManager s)
    {
        return this.targetSiegeWeaponManager != null && s == this.targetSiegeWeaponManager;
    }
    public void MountSiegeWeapon()
    {
        // Mounting needs a free weapon that IsRidable accepts, given whether Ammo is in the
        // inventory.
        if (!this.targetSiegeWeaponManager.IsMounted() && this.targetSiegeWeaponManager.IsRidable(inventoryManager.IsInInventory("Ammo")))
        {
            this.inventoryManager.SelectItem(SelectableItem.Pickaxe);
            this.ridingSiegeWeaponManager = this.targetSiegeWeaponManager;

            this.StopAllActionAnimations();
            this.Animate(PlayerState.Idle, "Idle", true);

            this.myTransform.rotation = this.targetSiegeWeaponManager.transform.rotation;
            this.characterMotor.inputMoveDirection = Vector3.zero;
            // Ownership of the weapon's photon view moves to this player before Mount and the
            // networked mount call, and the weapon camera replaces the player camera.
            this.targetSiegeWeaponManager.networkManager.photonView.TransferOwnership(PhotonNetwork.player.ID);
            this.inventoryManager.SelectItem(SelectableItem.SiegeWeapon);
            this.targetSiegeWeaponManager.Mount(PhotonNetwork.player.ID, true);
            this.targetSiegeWeaponManager.EnableSiegeWeaponCamera();
            this.cam.gameObject.SetActive(false);
            this.mouseLook.DisableLook();
            this.inventoryManager.ToggleBlockSelectionGUI(false);
            this.inventoryManager.ToggleInventoryGUI(false);
            this.targetSiegeWeaponManager.networkManager.MountSiegeWeapon(PhotonNetwork.player.ID);

            this.isRidingSiegeWeapon = true;
            GameManager.me.ToggleTouchButtons(false);
            GameManager.me.ToggleSiegeWeaponControls(true);
        }
    }
    /// <summary>
    /// The restore steps after the null check always run, so this also resets camera, inventory GUI
    /// and controls when no weapon is ridden.
    /// </summary>
    public void DismountSiegeWeapon()
    {
        if (this.ridingSiegeWeaponManager != null)
        {
            this.ridingSiegeWeaponManager.Dismount();
            this.ridingSiegeWeaponManager.DisableSiegeWeaponCamera();
            this.ridingSiegeWeaponManager.networkManager.DismountSiegeWeapon();
            this.ridingSiegeWeaponManager = null;
        }

        this.StopAllActionAnimations();
        this.inventoryManager.SelectItem(SelectableItem.Pickaxe);
        this.cam.gameObject.SetActive(true);
        // The camera is reparented directly under the player's root transform here, not under
        // camRoot.
        this.cam.transform.parent = this.myTransform;
        this.mouseLook.EnableLook();
        this.inventoryManager.ToggleInventoryGUI(true);
        this.isRidingSiegeWeapon = false;
        GameManager.me.ToggleSiegeWeaponControls(false);
        GameManager.me.ToggleTouchButtons(true);
    }
    /// <summary>
    /// Both act on the aimed weapon, which stays fixed while riding because SeekTarget is skipped;
    /// pitch ignores input approximately equal to zero.
    /// </summary>
    public void RotateSiegeWeaponYaw(float move)
    {
        if (this.targetSiegeWeaponManager != null)
        {
            this.targetSiegeWeaponManager.RotateYaw(move);
        }
    }
    public void RotateSiegeWeaponPitch(float move)
    {
        if (this.targetSiegeWeaponManager != null && !Mathf.Approximately(0f, move))
        {
            this.targetSiegeWeaponManager.RotatePitch(move);
        }
    }

    public void MountDragon()
    {
        // A mount is refused while another rider holds it or it has not landed. These mount methods
        // assume a target is set and are reached only through the action handlers that check it.
        if (!this.targetDragonManager.IsMounted && this.targetDragonManager.IsLanded)
        {
            // The pickaxe is selected first, then the mount item, so whatever was held is dropped.
            this.inventoryManager.SelectItem(SelectableItem.Pickaxe);
            this.ridingDragonManager = this.targetDragonManager;

            this.StopAllActionAnimations();
            this.Animate(PlayerState.Idle, "Idle", true);

            this.myTransform.rotation = this.ridingDragonManager.transform.rotation;
            this.characterMotor.inputMoveDirection = Vector3.zero;

            // The body is snapped to the saddle and the creature is told about this rider before
            // the controls change.
            this.myTransform.position = this.ridingDragonManager.saddle.position;
            this.ridingDragonManager.Mount(this);

            this.inventoryManager.SelectItem(SelectableItem.Dragon);
            this.inventoryManager.ToggleBlockSelectionGUI(false);
            this.inventoryManager.ToggleInventoryGUI(false);

            // While on a dragon the player camera and model are hidden.
            this.cam.gameObject.SetActive(false);
            this.model.SetActive(false);

            ToggleDragonPhysics(true);
            GameManager.me.ToggleDragonControls(true);
        }
    }
    /// <summary>
    /// Reverses MountDragon only when a dragon is ridden; a second call does nothing, so the
    /// physics offsets are not subtracted twice.
    /// </summary>
    public void DismountDragon()
    {
        if (this.ridingDragonManager != null)
        {
            this.ridingDragonManager.Dismount();

            this.StopAllActionAnimations();
            this.inventoryManager.SelectItem(SelectableItem.Pickaxe);
            this.inventoryManager.ToggleInventoryGUI(true);
            this.ridingDragonManager = null;

            this.cam.gameObject.SetActive(true);
            this.model.SetActive(true);

            ToggleDragonPhysics(false);
            GameManager.me.ToggleDragonControls(false);
        }
    }

    /// <summary>
    /// Like the dragon mount, but with no landing check, camera and model stay visible, and
    /// footsteps are muted.
    /// </summary>
    public void MountHorse()
    {
        if (!this.targetHorseManager.IsMounted)
        {
            this.inventoryManager.SelectItem(SelectableItem.Pickaxe);
            this.ridingHorseManager = this.targetHorseManager;

            this.StopAllActionAnimations();
            this.Animate(PlayerState.Idle, "Idle", true);

            this.myTransform.rotation = this.ridingHorseManager.transform.rotation;
            this.characterMotor.inputMoveDirection = Vector3.zero;

            this.myTransform.position = this.ridingHorseManager.saddle.position;
            this.ridingHorseManager.Mount(this);

            this.inventoryManager.SelectItem(SelectableItem.Horse);
            this.inventoryManager.ToggleBlockSelectionGUI(false);
            this.inventoryManager.ToggleInventoryGUI(false);

            ToggleHorsePhysics(true);
            this.footStepManager.enabled = false;
            GameManager.me.ToggleHorseControls(true);
        }
    }
    /// <summary>
    /// Restores collider, offsets, footsteps and controls only when a horse is ridden.
    /// </summary>
    public void DismountHorse()
    {
        if (this.ridingHorseManager != null)
        {
            this.ridingHorseManager.Dismount();

            this.StopAllActionAnimations();
            this.inventoryManager.SelectItem(SelectableItem.Pickaxe);
            this.inventoryManager.ToggleInventoryGUI(true);
            this.ridingHorseManager = null;

            ToggleHorsePhysics(false);
            this.footStepManager.enabled = true;
            GameManager.me.ToggleHorseControls(false);
        }
    }

    /// <summary>
    /// Unlike horse and dragon the body is not moved to a saddle, and mouse look is turned off
    /// while riding.
    /// </summary>
    public void MountGiant()
    {
        if(!this.targetGiantManager.IsMounted)
        {
            this.inventoryManager.SelectItem(SelectableItem.Pickaxe);
            this.ridingGiantManager = this.targetGiantManager;

            this.StopAllActionAnimations();
            this.Animate(PlayerState.Idle, "Idle", true);

            this.myTransform.rotation = this.ridingGiantManager.transform.rotation;
            this.characterMotor.inputMoveDirection = Vector3.zero;
            
            this.ridingGiantManager.Mount(this);

            this.inventoryManager.SelectItem(SelectableItem.Giant);
            this.inventoryManager.ToggleBlockSelectionGUI(false);
            this.inventoryManager.ToggleInventoryGUI(false);

            ToggleGiantPhysics(true);
            GameManager.me.ToggleGiantControls(true);
            this.footStepManager.enabled = false;
            this.mouseLook.enabled = false;
        }
    }
    /// <summary>
    /// Restores camera, model, collider offsets, footsteps and mouse look, only when a giant is
    /// ridden.
    /// </summary>
    public void DismountGiant()
    {
        if (this.ridingGiantManager != null)
        {
            this.ridingGiantManager.Dismount();

            this.StopAllActionAnimations();
            this.inventoryManager.SelectItem(SelectableItem.Pickaxe);
            this.inventoryManager.ToggleInventoryGUI(true);
            this.ridingGiantManager = null;
            this.cam.gameObject.SetActive(true);
            this.model.SetActive(true);

            ToggleGiantPhysics(false);
            GameManager.me.ToggleGiantControls(false);
            this.footStepManager.enabled = true;
            this.mouseLook.enabled = true;
        }
    }

    /// <summary>
    /// Team.None is never friendly, not even to another None: two None players get false.
    /// </summary>
    public bool IsFriendly(Team targetPlayerTeam)
    {
        return this.playerTeam == targetPlayerTeam && targetPlayerTeam != Team.None;
    }
    /// <summary>
    /// Only Alive counts; Dead, Respawning and Spectating all return false.
    /// </summary>
    public bool IsAlive()
    {
        return this.multiplayerState == MultiplayerState.Alive;
    }
    public void SetMultiplayerState(MultiplayerState state)
    {
        this.multiplayerState = state;
    }
    /// <summary>
    /// In god mode or during the boost, one shot becomes a fan of arrows off the camera axis, each
    /// offset tilting 0.1 per step up and right.
    /// </summary>
    void ShootArrow()
    {
        bool inInvincibilityBoost = Time.time < Constants.boostUntil - 5f || Constants.allTimeBoost;
        if (Constants.InGodMode || inInvincibilityBoost)
        {
            // Offline the fan spans -2 to 2 both ways. Online: god mode with boost 2 and 1, god
            // mode alone 1 and 1, boost alone 1 and 0.
            int shootNeighbor = 2;
            int shootNeighborDuy = 2;
            if (!PhotonNetwork.offlineMode)
            {
                shootNeighbor = Constants.InGodMode ? (inInvincibilityBoost ? 2 : 1) : 1;
                shootNeighborDuy = Constants.InGodMode ? 1 : 0;
            }
            // The networked shot is sent once with the plain camera forward, however many local
            // arrows follow.
            networkManager.ShootArrow(camTransform.position, camTransform.rotation, camTransform.forward);
            for (int xPos = -shootNeighbor; xPos <= shootNeighbor; xPos++)
            {
                for (int yPos = -shootNeighborDuy; yPos <= shootNeighborDuy; yPos++)
                {
                    // Diagonal cells except the centre are skipped: 5x5 offline gives 17 arrows,
                    // 5x3 gives 11, 3x3 gives 5, 3x1 gives 3.
                    if (Mathf.Abs(yPos) != Mathf.Abs(xPos) || (yPos == 0 && xPos == 0))
                    {
                        GameObject arrowArrow = (GameObject)Instantiate(this.arrow, camTransform.position + camTransform.forward * 1f, camTransform.rotation);
                        // Only the centre arrow plays its sound.
                        arrowArrow.GetComponent<AudioSource>().enabled = (yPos == 0 && xPos == 0);
                        arrowArrow.GetComponent<ProjectileAmmoManager>().Instantiate(camTransform.forward + camTransform.up * (float)yPos / 10f + camTransform.right * (float)xPos / 10f, 25f, true, playerTeam);
                    }
                }
            }
        }
        else
        {
            // Normal shot: one arrow 1 unit ahead of the camera, speed argument 25, then the
            // network message.
            GameObject arrowArrow = (GameObject)Instantiate(this.arrow, camTransform.position + camTransform.forward * 1f, camTransform.rotation);
            arrowArrow.GetComponent<AudioSource>().enabled = true;
            arrowArrow.GetComponent<ProjectileAmmoManager>().Instantiate(camTransform.forward, 25f, true, playerTeam);
            this.networkManager.ShootArrow(camTransform.position, camTransform.rotation, camTransform.forward);
        }
    }
    /// <summary>
    /// All rays start at the world point under the screen centre and run along the camera's forward
    /// axis; map, siege weapon and creature rays reach 3 units.
    /// </summary>
    void SeekTarget()
    {
        hitToMap = MapRayIntersection.Raycast(Map.instance, new Ray(DGUI.ScreenCenterToWorld(cam), camTransform.forward), 3.0f, out tempPos, out tempPrevPos);
        // The map distance is measured from the player's transform to the hit block's integer
        // corner, while the other distances are RaycastHit.distance from the ray origin.
        hitToMapDistance = hitToMap ? Vector3.Distance(transform.position, new Vector3(tempPos.x, tempPos.y, tempPos.z)) : float.MaxValue;

        //Raycast for Players
        currentRayDistance = 3f;

        // The player ray reaches 4.5 with the mace, 15 with the bow and 3 otherwise.
        if (inventoryManager.selectedItem == SelectableItem.Mace)
        {
            currentRayDistance = 4.5f;
        }
        else if (inventoryManager.selectedItem == SelectableItem.Sword)
        {
            currentRayDistance = 3f;
        }
        else if (inventoryManager.selectedItem == SelectableItem.BowArrow)
        {
            currentRayDistance = 15f;
        }

        // Each layer mask 1 << n keeps only colliders on layer n.
        hitToPlayer = Physics.Raycast(DGUI.ScreenCenterToWorld(cam), camTransform.forward, out playerHit, currentRayDistance, 1 << 8);
        hitToPlayerDistance = hitToPlayer ? playerHit.distance : float.MaxValue;

        //Raycast for SiegeWeapon
        hitToSiegeWeapon = Physics.Raycast(DGUI.ScreenCenterToWorld(cam), camTransform.forward, out siegeWeaponHit, 3f, 1 << 9);
        hitToSiegeWeaponDistance = hitToSiegeWeapon ? siegeWeaponHit.distance : float.MaxValue;

        //Raycast for Horse
        hitToHorse = Physics.Raycast(DGUI.ScreenCenterToWorld(cam), camTransform.forward, out horseHit, 3f, 1 << 13);
        hitToHorseDistance = hitToHorse ? horseHit.distance : float.MaxValue;

        //Raycast for Dragon
        hitToDragon = Physics.Raycast(DGUI.ScreenCenterToWorld(cam), camTransform.forward, out dragonHit, 3f, 1 << 14);
        hitToDragonDistance = hitToDragon ? dragonHit.distance : float.MaxValue;

        //Raycast for Giant
        hitToGiant = Physics.Raycast(DGUI.ScreenCenterToWorld(cam), camTransform.forward, out giantHit, 3f, 1 << 15);
        hitToGiantDistance = hitToGiant ? giantHit.distance : float.MaxValue;

        rayDistances[0] = hitToMapDistance;
        rayDistances[1] = hitToPlayerDistance;
        rayDistances[2] = hitToSiegeWeaponDistance;
        rayDistances[3] = hitToHorseDistance;
        rayDistances[4] = hitToDragonDistance;
        rayDistances[5] = hitToGiantDistance;


        //Find minimum distance from them
        minRayDistance = float.MaxValue;
        minRayDistanceIndex = -1;

        // The strict < makes ties go to the lower index, so the map beats a player at the same
        // distance; with every entry at MaxValue the index stays -1 and NothingInSight runs.
        for (int i = 0; i < rayDistances.Length; i++)
            if (rayDistances[i] < minRayDistance)
            {
                minRayDistance = rayDistances[i];
                minRayDistanceIndex = i;
            }

        // Reset each call; only the handler chosen below recolors it.
        crosshairColor = Color.white;

        switch (minRayDistanceIndex)
        {
            case 0:
                MapInSight();
                break;
            case 1:
                PlayerInSight();
                break;
            case 2:
                SiegeWeaponInSight();
                break;
            case 3:
                HorseInSight();
                break;
            case 4:
                DragonInSight();
                break;
            case 5:
                GiantInSight();
                break;
            default:
                NothingInSight();
                break;

        }

    }
    /// <summary>
    /// Clears every target so DoAction falls back to the held item.
    /// </summary>
    void NothingInSight()
    {
        this.cursor.SetActive(false);
        this.targetNetworkManager = null;
        this.targetSiegeWeaponManager = null;
        this.targetDragonManager = null;
        this.targetHorseManager = null;
        this.targetGiantManager = null;
        this.targetType = TargetType.Nothing;
    }
    /// <summary>
    /// The orange crosshair only shows when the hit collider has a SiegeWeaponManager, but
    /// targetType is set either way; DoSiegeWeaponActions checks for null.
    /// </summary>
    void SiegeWeaponInSight()
    {
        this.cursor.SetActive(false);
        this.targetHorseManager = null;
        this.targetDragonManager = null;
        this.targetGiantManager = null;
        this.targetNetworkManager = null;
        this.targetSiegeWeaponManager = siegeWeaponHit.collider.GetComponent<SiegeWeaponManager>();
        if (this.targetSiegeWeaponManager != null)
        {
            crosshairColor = new Color(1f, 0.64f, 0f, 1f);
        }
        this.targetType = TargetType.SiegeWeapon;
    }
    void PlayerInSight()
    {
        this.cursor.SetActive(false);
        // Only with bow, sword or mace is the hit player's NetworkManager read and the crosshair
        // colored.
        if (this.inventoryManager.selectedItem == SelectableItem.BowArrow || this.inventoryManager.selectedItem == SelectableItem.Sword || this.inventoryManager.selectedItem == SelectableItem.Mace)
        {
            this.targetNetworkManager = playerHit.collider.GetComponent<NetworkManager>();
            // Red when the target's team differs from this player's or is 0, green otherwise.
            if (targetNetworkManager.networkTeam != GameManager.me.networkManager.networkTeam || targetNetworkManager.networkTeam == 0)
            {
                crosshairColor = Color.red;
            }
            else
            {
                crosshairColor = Color.green;
            }
        }
        this.targetSiegeWeaponManager = null;
        this.targetDragonManager = null;
        this.targetHorseManager = null;
        this.targetGiantManager = null;
        this.targetType = TargetType.Player;
    }

    void MapInSight()
    {
        if (this.inventoryManager.selectedItem == SelectableItem.Pickaxe || this.inventoryManager.selectedItem == SelectableItem.QuickBlock)
        {
            // The pickaxe aims at the hit block itself, the quick block at the empty cell in front
            // of it; the cursor is offset by half a unit to sit centred, so hit (4, 2, 7) puts it
            // at (4.5, 2.5, 7.5).
            Vector3i? hitPos = GetCursor(inventoryManager.selectedItem == SelectableItem.Pickaxe);
            this.cursor.SetActive(hitPos.HasValue);
            if (hitPos.HasValue)
            {
                this.cursor.transform.position = (Vector3)hitPos + Vector3.one / 2f;
            }
        }
        else
        {
            this.cursor.SetActive(false);
        }
        this.targetSiegeWeaponManager = null;
        this.targetDragonManager = null;
        this.targetHorseManager = null;
        this.targetGiantManager = null;
        this.targetNetworkManager = null;

        targetType = TargetType.Map;
    }

    void DragonInSight()
    {
        this.cursor.SetActive(false);
        crosshairColor = Color.yellow;
        // Creature components are read from the hit collider's root transform, so a collider
        // anywhere in the creature's hierarchy counts.
        this.targetDragonManager = dragonHit.collider.transform.root.GetComponent<DragonManager>();
        this.targetSiegeWeaponManager = null;
        this.targetHorseManager = null;
        this.targetGiantManager = null;
        this.targetNetworkManager = null;

        targetType = TargetType.Dragon;
    }

    void HorseInSight()
    {
        this.cursor.SetActive(false);
        crosshairColor = Color.yellow;
        this.targetHorseManager = horseHit.collider.transform.root.GetComponent<HorseManager>();
        this.targetSiegeWeaponManager = null;
        this.targetDragonManager = null;
        this.targetGiantManager = null;
        this.targetNetworkManager = null;

        targetType = TargetType.Horse;
    }

    void GiantInSight()
    {
        this.cursor.SetActive(false);
        crosshairColor = Color.yellow;
        this.targetGiantManager = giantHit.collider.transform.root.GetComponent<GiantManager>();
        this.targetSiegeWeaponManager = null;
        this.targetDragonManager = null;
        this.targetHorseManager = null;
        this.targetNetworkManager = null;

        targetType = TargetType.Giant;
    }

    /// <summary>
    /// The spawn list follows the team; Team.None draws from red and blue points together.
    /// </summary>
    void MoveToSpawnPosition()
    {
        Transform transform = null;
        switch (this.playerTeam)
        {
            case Team.Red:
                transform = this.redSpawnPositions[Random.Range(0, this.redSpawnPositions.Length)];
                break;
            case Team.Blue:
                transform = this.blueSpawnPositions[Random.Range(0, this.blueSpawnPositions.Length)];
                break;
            case Team.None:
                transform = this.noneSpawnPositions[Random.Range(0, this.noneSpawnPositions.Length)];
                break;
        }
        this.transform.position = transform.position;
        // The network manager is told after the move, and the view is turned to the spawn point
        // before look is re-enabled.
        this.networkManager.SetInitialPos();
        mouseLook.CorrectLook(transform);
        mouseLook.EnableLook();
    }
    /// <summary>
    /// A random spectate point; used when spectating, preparing for start and waiting to respawn.
    /// </summary>
    void MoveToSpectatePosition()
    {
        this.transform.position = this.spectatePositions[Random.Range(0, this.spectatePositions.Length)].position;
    }
    /// <summary>
    /// Both overloads switch box collider, model and networked character together; the second also
    /// passes a position to the network manager.
    /// </summary>
    void ToggleCharacter(bool isOn)
    {
        boxCollider.enabled = isOn;
        this.model.SetActive(isOn);
        this.networkManager.SetCharacter(isOn);
    }
    void ToggleCharacter(bool isOn, Vector3 position)
    {
        boxCollider.enabled = isOn;
        this.model.SetActive(isOn);
        this.networkManager.SetCharacter(isOn, position);
    }
    /// <summary>
    /// Switches the three movement components together and keeps characterMotorDisabled as their
    /// inverse.
    /// </summary>
    void ToggleCharacterPhysics(bool isOn)
    {
        this.characterCollider.enabled = isOn;
        this.characterMotor.enabled = isOn;
        this.characterMotorSwimming.enabled = isOn;
        this.characterMotorDisabled = !isOn;
    }
    /// <summary>
    /// Mounting adds fixed offsets and dismounting subtracts the same vectors, so they cancel only
    /// in pairs; the off branch always resets the collider to height 2, radius 0.4.
    /// </summary>
    public void ToggleHorsePhysics(bool isOn)
    {
        if (isOn)
        {
            this.characterCollider.height = 4f;
            this.characterCollider.radius = 0.8f;
            this.model.transform.localPosition += new Vector3(0f, 0.8f, 0f);
            this.cam.transform.localPosition += new Vector3(0f, 0.8f, -0.7f);
        }
        else
        {
            this.characterCollider.height = 2f;
            this.characterCollider.radius = 0.4f;
            this.model.transform.localPosition -= new Vector3(0f, 0.8f, 0f);
            this.cam.transform.localPosition -= new Vector3(0f, 0.8f, -0.7f);
        }

    }
    public void ToggleDragonPhysics(bool isOn)
    {
        if (isOn)
        {
            this.characterCollider.height = 4f;
            this.characterCollider.radius = 1f;
            this.model.transform.localPosition += new Vector3(0f, 0.8f, 0f);
            this.cam.transform.localPosition += new Vector3(0f, 0.8f, -0.8f);
        }
        else
        {
            this.characterCollider.height = 2f;
            this.characterCollider.radius = 0.4f;
            this.model.transform.localPosition -= new Vector3(0f, 0.8f, 0f);
            this.cam.transform.localPosition -= new Vector3(0f, 0.8f, -0.8f);
        }

    }
    /// <summary>
    /// The giant lifts the model 3.6 and moves it back 1, and lifts the camera 4.4 and moves it
    /// back 2, with a collider of height 5.5, radius 1.
    /// </summary>
    public void ToggleGiantPhysics(bool isOn)
    {
        if (isOn)
        {
            this.characterCollider.height = 5.5f;
            this.characterCollider.radius = 1f;
            this.model.transform.localPosition += new Vector3(0f, 3.6f, -1f);
            this.cam.transform.localPosition += new Vector3(0f, 4.4f, -2f);
        }
        else
        {
            this.characterCollider.height = 2f;
            this.characterCollider.radius = 0.4f;
            this.model.transform.localPosition -= new Vector3(0f, 3.6f, -1f);
            this.cam.transform.localPosition -= new Vector3(0f, 4.4f, -2f);
        }
    }
    /// <summary>
    /// The item is stored as an int and Empty selected; a second holster before DrawWeapons stores
    /// Empty, so drawing then restores Empty.
    /// </summary>
    public void HolsterWeapons()
    {
        this.lastSelectedItem = (int)this.inventoryManager.selectedItem;
        this.inventoryManager.SelectItem(SelectableItem.Empty);
    }
    public void DrawWeapons()
    {
        this.inventoryManager.SelectItem((SelectableItem)this.lastSelectedItem);
    }
    /// <summary>
    /// Alpha goes from 1 to 0 over 2 s of frame time; at 0.5 s InverseLerp(2, 0, 0.5) gives 0.75.
    /// The yield waits one frame per step.
    /// </summary>
    IEnumerator PainFade()
    {
        isPainFadeOn = true;

        float time = 0;

        while (time < 2f)
        {
            time += Time.deltaTime;
            painGUIColor.a = Mathf.InverseLerp(2f, 0f, time);
            yield return 0;
        }

        isPainFadeOn = false;
    }

    public void SetPlayerState(PlayerState state)
    {
        playerState = state;
    }
    public void SetAnimSpeed(string anim, float speed)
    {
        animator[anim].speed = speed;
    }
    public bool IsState(PlayerState state)
    {
        return playerState == state;
    }
    /// <summary>
    /// With repeat the cross-fade always runs; without it only when the state changes, so
    /// Animate(Idle, "Idle") while already Idle does nothing.
    /// </summary>
    public void Animate(PlayerState state, string anim, bool repeat = false)
    {
        if ((!repeat && this.playerState != state) || repeat)
        {
            this.playerState = state;
            this.animator.CrossFade(anim);
        }
    }
    /// <summary>
    /// Stops every action clip, including Crack, leaving base-layer clips such as Idle running.
    /// </summary>
    public void StopAllActionAnimations()
    {
        this.animator.Stop("Dig");
        this.animator.Stop("Sword");
        this.animator.Stop("Mace");
        this.animator.Stop("Crack");
        this.animator.Stop("BowDraw");
        this.animator.Stop("BowRelease");
        this.animator.Stop("BowCancel");
    }
    /// <summary>
    /// Digging aims at the hit block itself; its name is read before damage so the inventory entry
    /// and break sound still have it if the block is removed.
    /// </summary>
    public void DamageBlock()
    {
        Map map = Map.instance;

        Vector3i? hitPos = GetCursor(true);
        if (hitPos != null)
        {
            DataBlock hitBlock = map.GetBlock((Vector3i)hitPos);
            DigSoundManager.me.PlayDigSFX(hitBlock.block.name);

            bool dig = map.ApplyDamage((Vector3i)hitPos, ProjectileAmmoType.Pickaxe, true);
            // When ApplyDamage returns true, the block's name goes into the inventory and the
            // break sound plays.
            if (dig)
            {
                inventoryManager.AddToInventory(hitBlock.block.name);

                DigSoundManager.me.PlayBreakSFX(hitBlock.block.name);
            }
        }
    }
    public void PlaceOrRepairBlock(bool addBlock)
    {
        bool add = false;        
        add = true;

        Map map = Map.instance;

        Vector3i? hitPos = GetCursor(false);

        // Placement needs a hit, a Down press and selectedBlock set through SetSelectedBlock.
        if (hitPos != null && add && addBlock)
        {
            // The target cell must not overlap the character's collider, and one of the selected
            // block must be in the inventory.
            bool IsNotInPlayer = BoxCollision.GetContactBoxCharacter((Vector3)hitPos, this.characterCollider) == null;
            if (IsNotInPlayer && this.inventoryManager.IsInInventory(this.selectedBlock.name))
            {
                // The new block faces the opposite way from the player, and one is removed from
                // the inventory after placing.
                BlockDirection direction = Utility.GetDirection(-this.transform.forward);
                DataBlock dataBlock = new DataBlock(this.selectedBlock, direction);

                map.PlaceBlock((Vector3i)hitPos, dataBlock, true, true);
                this.inventoryManager.RemoveFromInventory(dataBlock.block.name);
            }
        }
    }
    /// <summary>
    /// A 3-unit ray from the camera itself; returns the hit cell when inside is true, the empty
    /// cell before it otherwise, and null on a miss.
    /// </summary>
    public Vector3i? GetCursor(bool inside)
    {
        Ray ray = new Ray(camTransform.position, camTransform.forward);
        Vector3i hit, prevHit;

        if (MapRayIntersection.Raycast(Map.instance, ray, 3f, out hit, out prevHit))
        {
            Block currentBlock = Map.instance.GetBlock(hit).block;
            // Cross blocks always give the hit cell itself, so they are targeted even when a
            // placement cell was asked for.
            if (currentBlock is CrossBlock)
            {
                inside = true;
            }

            if (inside)
                return hit;
            return prevHit;
        }
        return null;
    }
    public void SetSelectedBlock(Block block)
    {
        this.selectedBlock = block;
    }
    public Block GetSelectedBlock()
    {
        return this.selectedBlock;
    }

    /// <summary>
    /// A player that cannot be found, has no properties or no "team" key counts as Team.None.
    /// </summary>
    public Team GetTeam(int playerID)
    {
        return GetTeam(PhotonPlayer.Find(playerID));
    }
    public Team GetTeam(PhotonPlayer player)
    {
        object teamAsObj;
        if (player != null && player.customProperties != null && player.customProperties.TryGetValue("team", out teamAsObj))
        {
            return (Team)teamAsObj;
        }

        return Team.None;
    }

    /// <summary>
    /// When not connected it logs a warning and carries on; when the stored team already equals the
    /// request nothing runs, including the material and respawn time.
    /// </summary>
    public void SetTeam(Team team)
    {
        if (!PhotonNetwork.connectedAndReady)
        {
            Debug.LogWarning("JoinTeam was called in state: " + PhotonNetwork.connectionStateDetailed + ". Not connectedAndReady.");
        }

        Team currentTeam = GetTeam(PhotonNetwork.player);
        if (currentTeam != team)
        {
            this.playerTeam = team;
            // Stored as a byte under "team"; GetTeam reads this key for every player, so
            // UpdateTeams sees the change.
            PhotonNetwork.player.SetCustomProperties(new Hashtable { { "team", (byte)team } });

            if(team != Team.None)
            {
                // Others get a message such as "<name> joined Reds" only for a real team.
                this.networkManager.SendMessageToOthers(PhotonNetwork.player.name + " joined " + playerTeam.ToString() + "s");
            }

            switch (team)
            {
                case Team.Red:
                    this.warriorRenderer.material = this.warriorRed;
                    this.respawnTime = 4f;
                    break;
                case Team.Blue:
                    this.warriorRenderer.material = this.warriorBlue;
                    this.respawnTime = 4f;
                    break;
                case Team.None:
                    this.warriorRenderer.material = this.warriorRed;
                    this.respawnTime = 4f;
                    break;
            }

            if (team == Team.Red || team == Team.None)
            {
                warriorRenderer.material = this.warriorRed;
                respawnTime = 4f;
            }
            else
            {
                warriorRenderer.material = this.warriorBlue;
                respawnTime = 4f;
            }
            // The network manager is passed the team to apply its colors.
            this.networkManager.SetTeamColors(team);
        }
    }
    /// <summary>
    /// Both counters are published as Photon custom properties on the local player.
    /// </summary>
    public void SetKillCount(int killCount)
    {
        PhotonNetwork.player.SetCustomProperties(new Hashtable { { "killCount", killCount } });
    }
    public void SetDeathCount(int deathCount)
    {
        PhotonNetwork.player.SetCustomProperties(new Hashtable { { "deathCount", deathCount } });
    }

    /// <summary>
    /// Team.None counts as having no team.
    /// </summary>
    public bool HasTeam()
    {
        return this.playerTeam == Team.Blue || this.playerTeam == Team.Red;
    }
    /// <summary>
    /// Rebuilds every team list from PhotonNetwork.playerList and passes the three property lists
    /// to the GameManager.
    /// </summary>
    public void UpdateTeams()
    {
        RedPlayers.Clear();
        BluePlayers.Clear();
        NonePlayers.Clear();

        RedPlayerProperties.Clear();
        BluePlayerProperties.Clear();
        NonePlayerProperties.Clear();

        for (byte teamID = 0; teamID <= 2; teamID++)
        {
            PlayersPerTeam[(Team)teamID].Clear();
        }

        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            PhotonPlayer player = PhotonNetwork.playerList[i];
            Team team = GetTeam(player);
            PlayersPerTeam[team].Add(player);

            switch (team)
            {
                case Team.Red:
                    RedPlayers.Add(player);
                    RedPlayerProperties.Add(player.customProperties);
                    break;
                case Team.Blue:
                    BluePlayers.Add(player);
                    BluePlayerProperties.Add(player.customProperties);
                    break;
                case Team.None:
                    NonePlayers.Add(player);
                    NonePlayerProperties.Add(player.customProperties);
                    break;
            }
        }

        GameManager.me.UpdatePlayerProperties(RedPlayerProperties, BluePlayerProperties, NonePlayerProperties);
    }
    /// <summary>
    /// Logs id and team for players that have a "team" property and skips the rest.
    /// </summary>
    public void DebugPlayerTeams()
    {
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            PhotonPlayer player = PhotonNetwork.playerList[i];
            object teamAsObj;
            if (player.customProperties.TryGetValue("team", out teamAsObj))
            {
                Debug.Log(player.ID + "; " + (Team)teamAsObj);
            }
        }
    }

    public void GetFlag()
    {
    }
    public void DropFlag()
    {
    }
    public bool HasFlag()
    {
        return false;
    }
}
