/*
 * Keeps one player avatar in sync across a Photon room. Awake splits behaviour by ownership. On a
 * remote copy it strips the local-control components and cameras and sets the avatar up for
 * display. On the owner it either asks the master for map and siege-weapon state or, when it is
 * the master, scatters horses, dragons and giants over tagged spawn points. OnPhotonSerializeView
 * streams pose, state, fire flag, health, item and riding flags from the owner, and Update on
 * remote copies eases toward that pose and plays attack animations and sounds. Public wrappers
 * send RPCs whose [PunRPC] handlers replay actions such as damage, blocks, arrows and kills on
 * other clients, and name-sorted creature arrays let clients refer to the same creature by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utility = Mivalix.HammerTeam.Utility;

public class NetworkManager : Photon.MonoBehaviour
{
    public Material helmetRed;
    public Material warriorRed;
    public Material helmetBlue;
    public Material warriorBlue;
    public Mesh warriorMesh;
    public SkinnedMeshRenderer warriorRenderer;
    public GameObject helmet;
    public GameObject mainCam;
    public GameObject fpsCam;
    public GameObject arrow;
    public GameObject model;
    public GameObject sword;
    public GameObject mace;
    public GameObject bow;
    public GameObject bowArrow;
    public GameObject pickaxe;
    public GameObject bublePrefab;
    public Transform flagCarriageNode;
    public Transform headNode;
    public GameObject bloodParticle;
    /// <summary>
    /// Starts at the value chosen in Awake. The owner copies it from PlayerManager before each
    /// stream write, and remote copies overwrite it with each received value.
    /// </summary>
    [HideInInspector]
    public byte health;
    [HideInInspector]
    public PhotonView myPhotonView;
    [HideInInspector]
    public Transform[] horseSpawnPositions;
    [HideInInspector]
    public Transform[] dragonSpawnPositions;
    [HideInInspector]
    public Transform[] giantSpawnPositions;
    Animation animator;
    BoxCollider boxCollider;
    CharacterInputController controller;
    GameObject fireParticle, burningFire;
    /// <summary>
    /// Last fire flag received from the owner. Update combines it with selectedItem to pick the
    /// attack clip and sound on remote copies.
    /// </summary>
    bool fire;
    /// <summary>
    /// Set by GetNetworkTeam from the owner's team. The name tag compares it with the local
    /// player's team, and the owner re-sends it as team colours when someone connects.
    /// </summary>
    public Team networkTeam;
    PlayerManager Player;
    GameObject[] dragons, horses;
    GameObject[] giants;
    bool isRidingHorse, isRidingDragon, isRidingGiant;
    GameObject[] horseSpawnPositionsGO, dragonSpawnPositionsGO;
    GameObject[] giantSpawnPositionsGO;
    string nickName = string.Empty;
    public AudioClip swimClip, pickaxeClip, swordClip;
    /// <summary>
    /// Each holds the Time.time of the last swim sound, blood effect or weapon sound, and is used
    /// to throttle repeats.
    /// </summary>
    float swimSFXTimer, lastBlood, lastAxeSwordClipTime;
    AudioSource audioSource;
    public TextMesh playerName;

    private void Awake()
    {
        myPhotonView = PhotonView.Get(this);
        animator = GetComponentInChildren<Animation>();
        controller = GetComponent<CharacterInputController>();
        Player = GetComponent<PlayerManager>();
        // 120 in god mode or while the current time is more than 5 seconds before
        // Constants.boostUntil, otherwise 40. For example, with boostUntil 100, time 94 gives 120
        // and time 96 gives 40.
        health = Constants.InGodMode || Time.time < Constants.boostUntil - 5 ? (byte) 120 : (byte) 40;
        boxCollider = GetComponent<BoxCollider>();
        fireParticle = Resources.Load<GameObject>("FireParticle");
        burningFire = Resources.Load<GameObject>("FireBurning");
        audioSource = GetComponent<AudioSource>();

        // Attack and bow clips go on layer 1, so they play over base-layer clips such as Run or
        // Swim instead of replacing them.
        animator["Dig"].speed = 4f;
        animator["Dig"].layer = 1;
        animator["Crack"].speed = 1.5f;
        animator["Crack"].layer = 1;
        animator["Sword"].layer = 1;
        animator["Mace"].layer = 1;
        animator["BowDraw"].layer = 1;
        animator["BowRelease"].layer = 1;
        animator["BowCancel"].layer = 1;

        // The owner's name is trimmed, then cut to at most 15 characters. For example, "
        // LongPlayerNameHere " becomes "LongPlayerNameH".
        nickName = photonView.owner.name.Trim();
        nickName = nickName.Substring(0, Mathf.Min(15, nickName.Length));

        // Sorted by ordinal name, so index i names the same creature on the master and on a
        // joining client, which SendPlayerMapDataRPC and ReceiveMapDataRPC rely on.
        horses = FindObsWithTag("Horse");
        dragons = FindObsWithTag("Dragon");
        giants = FindObsWithTag("Giant");

        horseSpawnPositionsGO = GameObject.FindGameObjectsWithTag("HorseSpawnPosition");
        dragonSpawnPositionsGO = GameObject.FindGameObjectsWithTag("DragonSpawnPosition");
        giantSpawnPositionsGO = GameObject.FindGameObjectsWithTag("GiantSpawnPosition");

        horseSpawnPositions = new Transform[horseSpawnPositionsGO.Length];
        dragonSpawnPositions = new Transform[dragonSpawnPositionsGO.Length];
        giantSpawnPositions = new Transform[giantSpawnPositionsGO.Length];

        for (int i = 0; i < horseSpawnPositions.Length; i++)
            horseSpawnPositions[i] = horseSpawnPositionsGO[i].transform;

        for (int i = 0; i < dragonSpawnPositions.Length; i++)
            dragonSpawnPositions[i] = dragonSpawnPositionsGO[i].transform;

        for (int i = 0; i < giantSpawnPositions.Length; i++)
            giantSpawnPositions[i] = giantSpawnPositionsGO[i].transform;

        // On a remote copy, the movement, input, inventory, look and sound components and both
        // cameras are destroyed at once, so only the owner's client drives this avatar. The copy
        // is tagged Enemy, given the full mesh and helmet, and shows the sword until a buffered
        // SelectItemRPC arrives.
        if (!myPhotonView.isMine)
        {
            DestroyImmediate(GetComponent<CharacterMotor>());
            DestroyImmediate(GetComponent<CharacterMotorSwimming>());
            DestroyImmediate(GetComponent<CharacterInputController>());
            DestroyImmediate(GetComponent<CharacterCollider>());
            DestroyImmediate(GetComponent<InventoryManager>());
            DestroyImmediate(GetComponent<MouseLook>());
            DestroyImmediate(GetComponent<PlayerManager>());
            DestroyImmediate(GetComponent<FootStepManager>());
            DestroyImmediate(GetComponent<DigSoundManager>());

            DestroyImmediate(mainCam);
            DestroyImmediate(fpsCam);
            
            gameObject.tag = "Enemy";
            bowArrow.SetActive(false);
            warriorRenderer.sharedMesh = warriorMesh;
            helmet.SetActive(true);
            SelectItemRPC((int)SelectableItem.Sword);

            playerName.text = nickName;

            // The owner's "GodMode" custom property must hold a boxed bool here, or the unboxing
            // cast throws.
            if ((bool) photonView.owner.customProperties["GodMode"])
                helmet.SetActive(false);

            // ClampForever holds the last frame when a clip ends, so a remote attack pose stays
            // until another CrossFade replaces it.
            animator["Dig"].wrapMode = WrapMode.ClampForever;
            animator["Crack"].wrapMode = WrapMode.ClampForever;
            animator["Sword"].wrapMode = WrapMode.ClampForever;
            animator["Mace"].wrapMode = WrapMode.ClampForever;
        }
        else
        {
            // A non-master owner requests map modifications, creature positions and siege weapon
            // state from the master. The master's own layout is the reference, so it skips this.
            if (!PhotonNetwork.isMasterClient)
            {
                SendMeMapData();
                GetSiegeWeaponsFromMaster();
            }
            else
            {
                // Each creature takes a random point from a working copy of its kind's spawn list,
                // and that point is then removed, so no two creatures of one kind share it. There
                // must be at least as many points of a kind as creatures of that kind, or indexing
                // the emptied list throws.
                List<Transform> tempHorseSpawnPositionsArray = new List<Transform>(horseSpawnPositions);
                List<Transform> tempDragonSpawnPositionsArray = new List<Transform>(dragonSpawnPositions);
                List<Transform> tempGiantSpawnPositionsArray = new List<Transform>(giantSpawnPositions);

                HorseManager tempHorseManager;
                DragonManager tempDragonManager;
                GiantManager tempGiantManager;

                Transform spawnPosition;

                for (int i = 0; i < horses.Length; i++)
                {
                    tempHorseManager = horses[i].GetComponent<HorseManager>();
                    spawnPosition = tempHorseSpawnPositionsArray[UnityEngine.Random.Range(0, tempHorseSpawnPositionsArray.Count)];
                    horses[i].transform.position = spawnPosition.position;
                    horses[i].transform.rotation = spawnPosition.rotation;
                    tempHorseSpawnPositionsArray.Remove(spawnPosition);
                }

                for (int i = 0; i < dragons.Length; i++)
                {
                    tempDragonManager = dragons[i].GetComponent<DragonManager>();
                    // landingTarget is an index into the shrinking working list. With three
                    // points, if the first dragon takes index 1, a second dragon's index 1 refers
                    // to what was originally index 2.
                    tempDragonManager.landingTarget = UnityEngine.Random.Range(0, tempDragonSpawnPositionsArray.Count);
                    tempDragonManager.landPosition = tempDragonSpawnPositionsArray[tempDragonManager.landingTarget].position;
                    spawnPosition = tempDragonSpawnPositionsArray[tempDragonManager.landingTarget];
                    dragons[i].transform.position = spawnPosition.position;
                    dragons[i].transform.rotation = spawnPosition.rotation;
                    tempDragonSpawnPositionsArray.Remove(spawnPosition);
                }

                for (int i = 0; i < giants.Length; i++)
                {
                    tempGiantManager = giants[i].GetComponent<GiantManager>();
                    spawnPosition = tempGiantSpawnPositionsArray[UnityEngine.Random.Range(0, tempGiantSpawnPositionsArray.Count)];
                    giants[i].transform.position = spawnPosition.position;
                    giants[i].transform.rotation = spawnPosition.rotation;
                    tempGiantSpawnPositionsArray.Remove(spawnPosition);
                }
            }

            // The owner registers itself with GameManager and hides its own name tag, since it is
            // never viewed from outside.
            GameManager.me.networkManager = this;
            playerName.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the tagged objects in ordinal name order, which does not depend on scene
    /// enumeration. For example, "Horse10" sorts before "Horse2" because '1' is less than '2'.
    /// </summary>
    GameObject[] FindObsWithTag(string tag)
    {
        GameObject[] items = GameObject.FindGameObjectsWithTag(tag);
        Array.Sort(items, CompareObNames);
        return items;
    }

    int CompareObNames(GameObject x, GameObject y)
    {
        return string.Compare(x.name, y.name, StringComparison.Ordinal);
    }

    private void Start()
    {
        // The master owner sets its "state" property to true at start. A non-master client sets it
        // only in ReceiveMapDataRPC, after the map data has arrived.
        if (myPhotonView.isMine && PhotonNetwork.isMasterClient)
        {
            PhotonPlayer player = PhotonNetwork.player;
            var hash = new ExitGames.Client.Photon.Hashtable();
            hash.Add("state", true);

            player.SetCustomProperties(hash);
        }
    }

    /// <summary>
    /// The pose most recently received from the owner, which Update interpolates toward on remote
    /// copies.
    /// </summary>
    Vector3 correctPlayerPos = Vector3.zero;
    Quaternion correctPlayerRot = Quaternion.identity;

    public void SetInitialPos()
    {
    }

    PlayerState state;
    SelectableItem selectedItem;
    bool init = true;

    private void Update()
    {
        // Only remote copies do work here, because the owner is moved by its own components.
        if (!photonView.isMine)
        {
            if (!isRidingHorse && !isRidingGiant)
            {
                // A Lerp factor of deltaTime*10 closes about 17% of the remaining gap per frame at
                // 60 fps, so the copy eases toward network updates instead of snapping. Rotation
                // uses 5, about 8% per frame.
                transform.position = Vector3.Lerp(transform.position, correctPlayerPos, Time.deltaTime * 10);
            }
            else
            {
                // Horse and giant riders aim 1.2 units above the received position. Dragon riders
                // get no offset.
                transform.position = Vector3.Lerp(transform.position, correctPlayerPos + Vector3.up * 1.2f, Time.deltaTime * 10);
            }

            transform.rotation = Quaternion.Lerp(transform.rotation, correctPlayerRot, Time.deltaTime * 5);

            // While firing and not dead, the attack clip is crossfaded every frame. Its sound
            // restarts only after 0.5 s for the pickaxe, 0.75 s for the sword or 1.25 s for the
            // mace. The three share one timer, so a sword sound at t=10 followed by the mace lets
            // the next sound play after t=11.25.
            if (fire)
            {
                if (state != PlayerState.Die)
                {
                    switch (selectedItem)
                    {
                        case SelectableItem.Pickaxe:
                            animator.CrossFade("Crack");
                            if (Time.time > lastAxeSwordClipTime + 0.5f)
                            {
                                lastAxeSwordClipTime = Time.time;
                                audioSource.clip = pickaxeClip;
                                audioSource.Play();
                            }
                            break;
                        case SelectableItem.QuickBlock:
                            break;
                        case SelectableItem.Sword:
                            animator.CrossFade("Sword");
                            if (Time.time > lastAxeSwordClipTime + 0.75f)
                            {
                                lastAxeSwordClipTime = Time.time;
                                audioSource.clip = swordClip;
                                audioSource.Play();
                            }
                            break;
                        case SelectableItem.Mace:
                            animator.CrossFade("Mace");
                            if (Time.time > lastAxeSwordClipTime + 1.25f)
                            {
                                lastAxeSwordClipTime = Time.time;
                                audioSource.clip = swordClip;
                                audioSource.Play();
                            }
                            break;
                    }
                }
            }

            if (state == PlayerState.Swim)
            {
                // Every 3.5 s while swimming, this plays the swim clip and spawns bubbles half a
                // unit below the head, which are destroyed after 3 s.
                if (Time.time - swimSFXTimer > 3.5f)
                {
                    Utility.PlayClipAtPoint(swimClip, transform.position, 1);
                
                    Destroy(Instantiate(bublePrefab, headNode.position + Vector3.down * 0.5f, Quaternion.Euler(-90, 0, 0)), 3);
                    swimSFXTimer = Time.time;
                }
            }

            SetNameLookToCamera();
        }
    }

    /// <summary>
    /// Colours, fades and scales the name tag relative to Camera.main. Alpha is the square of (1 -
    /// distance/100), clamped to 0..1, so the tag is 0.25 at 50 units and invisible from 100. Scale
    /// is distance/3 clamped to 1..2, so 4.5 units gives 1.5 and 6 or more gives 2.
    /// </summary>
    void SetNameLookToCamera()
    {
        Transform nameTag = playerName.transform;
        Transform cam = Camera.main.transform;
        Vector3 camVector = nameTag.position - cam.position;

        Color textColor = Color.white;
        // Red marks an owner with no team, or with a team other than the local player's. Teammates
        // stay white.
        if (networkTeam == Team.None || networkTeam != PlayerManager.me.playerTeam)
        {
            textColor = Color.red;
        }

        float dist = Mathf.Clamp(1 - camVector.magnitude / 100, 0, 1);
        textColor.a = dist * dist;
        playerName.color = textColor;

        Vector3 camPositionDelta = cam.position - nameTag.position;
        camPositionDelta.x = camPositionDelta.z = 0;
        nameTag.LookAt(cam.position - camPositionDelta);
        // Copying the camera's rotation keeps the text parallel to the view plane, so it reads
        // flat from any angle.
        nameTag.rotation = cam.rotation;

        nameTag.localScale = Vector3.one * Mathf.Clamp(camVector.magnitude / 3, 1, 2);
    }

    /// <summary>
    /// The write order and the read order must match value for value: position, rotation, state,
    /// actionHold, speed, fire, health, item, then horse, dragon and giant flags. A field added on
    /// one side only shifts every later read.
    /// </summary>
    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // Health is refreshed from PlayerManager first, so this field and the sent value agree
            // on the owner.
            health = Player.health;

            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
            stream.SendNext((int)Player.playerState);
            stream.SendNext(Player.characterInputController.actionHold);
            stream.SendNext(controller.speed);
            stream.SendNext(controller.fire);
            stream.SendNext(health);
            // Sent as a byte, so the reader below must unbox it as byte before converting to
            // SelectableItem.
            stream.SendNext((byte)InventoryManager.me.selectedItem);
            stream.SendNext(Player.isRidingHorse);
            stream.SendNext(Player.isRidingDragon);
            stream.SendNext(Player.isRidingGiant);
        }
        else
        {
            correctPlayerPos = (Vector3)stream.ReceiveNext();
            correctPlayerRot = (Quaternion)stream.ReceiveNext();
            PlayerState itemState = (PlayerState)stream.ReceiveNext();
            bool holdingAction = (bool)stream.ReceiveNext();
            float speed = (float)stream.ReceiveNext();

            // Clip names come from itemState.ToString(), so the PlayerState names used here must
            // match the animation clip names. Run and Swim scale their clip by the sender's
            // controller speed.
            switch (itemState)
            {
                case PlayerState.Idle:
                    break;
                // Death stops the layer-1 action clips so the base-layer death clip is not
                // covered.
                case PlayerState.Die:
                    animator.Stop("Dig");
                    animator.Stop("Sword");
                    animator.Stop("Mace");
                    animator.Stop("BowDraw");
                    break;
                case PlayerState.Run:
                    animator[itemState.ToString()].speed = speed;
                    break;
                case PlayerState.Swim:
                    animator["BowDraw"].wrapMode = WrapMode.ClampForever;
                    animator[itemState.ToString()].speed = speed;
                    break;
                // While drawing, the draw clip loops and the nocked arrow shows. On release or
                // cancel, the clip clamps and the arrow hides.
                case PlayerState.BowDraw:
                    animator[itemState.ToString()].wrapMode = WrapMode.Loop;
                    bowArrow.SetActive(true);
                    break;
                case PlayerState.BowRelease:
                case PlayerState.BowCancel:
                    animator["BowDraw"].wrapMode = WrapMode.ClampForever;
                    bowArrow.SetActive(false);
                    break;
            }

            // Letting go of the action button cancels any draw. If the previous state was BowDraw,
            // the cancel clip is crossfaded.
            if (!holdingAction)
            {
                animator["BowDraw"].wrapMode = WrapMode.ClampForever;
                bowArrow.SetActive(false);

                if (state == PlayerState.BowDraw)
                {
                    animator.CrossFade("BowCancel");
                }
            }

            // Crossfades only when the state changes. For example, Idle to Run crossfades "Run".
            // Crack, Sword and Mace are played from the fire flag in Update instead.
            if (itemState != state)
            {
                switch (itemState)
                {
                    case PlayerState.Crack:
                    case PlayerState.Dig:
                    case PlayerState.Sword:
                    case PlayerState.Mace:
                        break; //let it handle on its own
                    default:
                        animator.CrossFade(itemState.ToString());
                        break;
                }
            }

            // Stored only after the comparisons above, so they see the previous state.
            state = itemState;
            fire = (bool)stream.ReceiveNext();
            health = (byte)stream.ReceiveNext();
            selectedItem = (SelectableItem)(byte)stream.ReceiveNext();
            isRidingHorse = (bool)stream.ReceiveNext();
            isRidingDragon = (bool)stream.ReceiveNext();
            isRidingGiant = (bool)stream.ReceiveNext();
        }
    }

    /// <summary>
    /// Sends to other clients only. The sender's own log is left to the caller.
    /// </summary>
    public void SendMessageToOthers(string message)
    {
        RPCOthers("SendMessageToOthersRPC", message);
    }

    [PunRPC]
    void SendMessageToOthersRPC(string message)
    {
        GameLogManager.me.AddText(message);
    }

    /// <summary>
    /// Spawns the burning effect one unit above pos locally. FireEffectRPC does the same on
    /// receivers. Neither destroys the spawned object here.
    /// </summary>
    void FireEffect(Vector3 pos)
    {
        Instantiate(burningFire, pos + Vector3.up, Quaternion.identity);
    }

    [PunRPC]
    void FireEffectRPC(Vector3 pos)
    {
        Instantiate(burningFire, pos + Vector3.up, Quaternion.identity);
    }

    /// <summary>
    /// Throttled to one blood burst every 0.75 s on this client. BloodEffectRPC on receivers has no
    /// throttle.
    /// </summary>
    void BloodEffect(Vector3 pos)
    {
        if (Time.time > lastBlood + 0.75f)
        {
            Destroy(Instantiate(bloodParticle, pos + Vector3.up, Quaternion.identity), 1);
            lastBlood = Time.time;
        }
    }

    [PunRPC]
    void BloodEffectRPC(Vector3 pos)
    {
        Destroy(Instantiate(bloodParticle, pos + Vector3.up, Quaternion.identity), 1);
    }

    /// <summary>
    /// The block coordinate is split into three ints for the RPC. On receipt, weaponType is cast
    /// back to ProjectileAmmoType.
    /// </summary>
    public void ApplyDamage(Vector3i pos, byte weaponType)
    {
        RPCOthers("ApplyDamageRPC", pos.x, pos.y, pos.z, weaponType);
    }

    [PunRPC]
    public void ApplyDamageRPC(int x, int y, int z, byte weaponType)
    {
        Map.instance.ApplyDamage(new Vector3i(x, y, z), (ProjectileAmmoType) weaponType, false);
    }

    /// <summary>
    /// The block is sent as its ID and direction byte and rebuilt as a DataBlock on each receiver.
    /// </summary>
    public void PlaceBlock(Vector3i pos, DataBlock block)
    {
        RPCOthers("PlaceBlockRPC", pos.x, pos.y, pos.z, block.blockID, (byte)block.direction);
    }

    [PunRPC]
    public void PlaceBlockRPC(int x, int y, int z, byte ID, byte direction)
    {
        DataBlock block = new DataBlock(ID, (BlockDirection)direction);
        Map.instance.PlaceBlock(new Vector3i(x, y, z), block, false, true);
    }

    /// <summary>
    /// Not buffered, so OnPhotonPlayerConnected re-sends it for each newcomer.
    /// </summary>
    public void SetTeamColors(Team t)
    {
        RPCOthers("SetTeamColorsRPC", (byte)t);
    }

    [PunRPC]
    private void SetTeamColorsRPC(byte team)
    {
        // Red and None both get the red materials. Any other team value gets blue.
        if (team == (byte)Team.Red || team == (byte)Team.None)
        {
            warriorRenderer.material = warriorRed;
            helmet.GetComponent<Renderer>().material = helmetRed;
        }
        else
        {
            warriorRenderer.material = warriorBlue;
            helmet.GetComponent<Renderer>().material = helmetBlue;
        }
    }

    /// <summary>
    /// Buffered, so a player who joins later has the calls replayed and their copy ends on the
    /// current weapon.
    /// </summary>
    public void SelectItem(int s)
    {
        RPCBufferedOthers("SelectItemRPC", s);
    }

    [PunRPC]
    void SelectItemRPC(int s)
    {
        selectedItem = (SelectableItem)s;
        // QuickBlock shows the pickaxe, Horse shows the bow, and None hides all four. An unlisted
        // value leaves the current objects as they are.
        switch (selectedItem)
        {
            case SelectableItem.BowArrow:
                bow.SetActive(true);
                sword.SetActive(false);
                pickaxe.SetActive(false);
                mace.SetActive(false);
                break;
            case SelectableItem.Sword:
                sword.SetActive(true);
                bow.SetActive(false);
                pickaxe.SetActive(false);
                mace.SetActive(false);
                break;
            case SelectableItem.Mace:
                sword.SetActive(false);
                bow.SetActive(false);
                pickaxe.SetActive(false);
                mace.SetActive(true);
                break;
            case SelectableItem.Pickaxe:
                pickaxe.SetActive(true);
                bow.SetActive(false);
                sword.SetActive(false);
                mace.SetActive(false);
                break;
            case SelectableItem.QuickBlock:
                pickaxe.SetActive(true);
                bow.SetActive(false);
                sword.SetActive(false);
                mace.SetActive(false);
                break;
            case SelectableItem.Horse:
                bow.SetActive(true);
                sword.SetActive(false);
                pickaxe.SetActive(false);
                mace.SetActive(false);
                break;
            case SelectableItem.None:
                pickaxe.SetActive(false);
                bow.SetActive(false);
                sword.SetActive(false);
                mace.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// First half of a request-reply. The master's handler gathers the state and answers only this
    /// view's owner.
    /// </summary>
    public void GetSiegeWeaponsFromMaster()
    {
        RPCMaster("SetSiegeWeaponsOnPlayerRPC", myPhotonView.owner);
    }

    [PunRPC]
    void SetSiegeWeaponsOnPlayerRPC(PhotonPlayer player)
    {
        // The four arrays are parallel, one entry per siege weapon in name order. Every tagged
        // object must carry a SiegeWeaponManager.
        var objects = FindObsWithTag("SiegeWeapon");
        int[] IDData = new int[objects.Length];
        bool[] isMountedData = new bool[objects.Length];
        bool[] isLoadedData = new bool[objects.Length];
        byte[] loadedAmmoData = new byte[objects.Length];

        for (int i = 0; i < objects.Length; i++)
        {
            var item = objects[i].GetComponent<SiegeWeaponManager>();
            IDData[i] = item.ID;
            isMountedData[i] = item.IsMounted();
            isLoadedData[i] = item.IsLoaded();
            loadedAmmoData[i] = item.loadedAmmo;
        }

        RPCPlayer("SetSiegeWeaponsRPC", player, IDData, isMountedData, isLoadedData, loadedAmmoData);
    }

    [PunRPC]
    void SetSiegeWeaponsRPC(int[] IDData, bool[] isMountedData, bool[] isLoadedData, byte[] loadedAmmoData)
    {
        for (int i = 0; i < IDData.Length; i++)
        {
            // Weapons are looked up by the name "SiegeWeapon-" plus ID. If no object has that
            // name, Find returns null and GetComponent throws.
            var item = GameObject.Find("SiegeWeapon-" + IDData[i]).GetComponent<SiegeWeaponManager>();
            item.SetSiegeWeaponState(isMountedData[i], isLoadedData[i], loadedAmmoData[i]);
        }
    }

    /// <summary>
    /// Hides or shows the model and collider on other clients. The overload also moves the copy,
    /// sending the position as three floats.
    /// </summary>
    public void SetCharacter(bool isOn)
    {
        RPCOthers("SetCharacterRPC", isOn);
    }

    public void SetCharacter(bool isOn, Vector3 position)
    {
        RPCOthers("SetCharacterWithPositionRPC", isOn, position.x, position.y, position.z);
    }

    [PunRPC]
    void SetCharacterRPC(bool isOn)
    {
        model.SetActive(isOn);
        boxCollider.enabled = isOn;
    }

    [PunRPC]
    void SetCharacterWithPositionRPC(bool isOn, float x, float y, float z)
    {
        model.SetActive(isOn);
        boxCollider.enabled = isOn;
        transform.position = new Vector3(x, y, z);
    }

    public void ShootArrow(Vector3 position, Quaternion rotation, Vector3 forward)
    {
        // Boost holds while the time is more than 5 s before boostUntil, or when allTimeBoost is
        // set. Both flags are sent, so each receiver builds the same spread.
        var boostMode = Time.time < Constants.boostUntil - 5 || Constants.allTimeBoost;
        RPCOthers("ShootArrowRPC", position.x, position.y, position.z, rotation.eulerAngles.x, rotation.eulerAngles.y, rotation.eulerAngles.z, forward.x, forward.y, forward.z, Constants.InGodMode, boostMode);
    }

    [PunRPC]
    void ShootArrowRPC(float posX, float posY, float posZ, float rotX, float rotY, float rotZ, float forwardX, float forwardY, float forwardZ, bool godMode, bool boostMode)
    {
        var position = new Vector3(posX, posY, posZ);
        var rotation = Quaternion.Euler(new Vector3(rotX, rotY, rotZ));
        var fowardVec = new Vector3(forwardX, forwardY, forwardZ);

        // The spread covers a grid of j in [-x, x] and k in [-y, y], skipping cells with equal
        // nonzero magnitudes. Offline (2,2) gives 17 arrows. Online, god plus boost (2,1) gives
        // 11, god only (1,1) gives 5, and boost only (1,0) gives 3.
        if (godMode || boostMode)
        {
            int xAmount = 2, yAmount = 2;
            if (!PhotonNetwork.offlineMode)
            {
                xAmount = godMode ? (boostMode ? 2 : 1) : 1;
                yAmount = godMode ? 1 : 0;
            }
            for (int j = -xAmount; j <= xAmount; j++)
            {
                for (int k = -yAmount; k <= yAmount; k++)
                {
                    if (Mathf.Abs(k) == Mathf.Abs(j) && !(k == 0 && j == 0)) continue;
                    var obj = Instantiate(arrow, position, rotation) as GameObject;
                    obj.transform.forward = fowardVec;
                    // Only the centre arrow keeps its AudioSource, so a volley makes one sound.
                    // Each other arrow is tilted by a tenth per step along its own up and right
                    // axes.
                    obj.GetComponent<AudioSource>().enabled = k == 0 && j == 0;
                    obj.GetComponent<ProjectileAmmoManager>()
                        .Instantiate(fowardVec + obj.transform.up * k / 10f + obj.transform.right * j / 10f, 25,
                            false, Team.None);
                }
            }
        }
        else
        {
            var obj = Instantiate(arrow, position, rotation) as GameObject;
            obj.GetComponent<AudioSource>().enabled = true;
            obj.GetComponent<ProjectileAmmoManager>().Instantiate(fowardVec, 25, false, Team.None);
        }
    }

    /// <summary>
    /// The team is sent as an int. The handler narrows it to byte before casting it to Team.
    /// </summary>
    public void EndGame(Team winner, int winnerPlayer)
    {
        RPCOthers("EndGameRPC", (int)winner, winnerPlayer);
    }

    [PunRPC]
    void EndGameRPC(int winner, int winnerPlayer)
    {
        GameManager.me.EndGame((Team)(byte)winner, winnerPlayer);
    }

    /// <summary>
    /// Request-reply to the master. It answers with GameManager's current map state to this view's
    /// owner only.
    /// </summary>
    public void GetMapStateFromMaster()
    {
        RPCMaster("SetMapStateOnPlayerRPC", myPhotonView.owner);
    }

    [PunRPC]
    void SetMapStateOnPlayerRPC(PhotonPlayer player)
    {
        RPCPlayer("SetMapStateRPC", player, (int)GameManager.me.mapState);
    }

    [PunRPC]
    void SetMapStateRPC(int state)
    {
        GameManager.me.SetMapState((MapState)state);
    }

    /// <summary>
    /// Broadcasts a map state change to every other client through the same handler used for
    /// replies.
    /// </summary>
    public void SetMapStateOnClients(MapState state)
    {
        RPCOthers("SetMapStateRPC", (int)state);
    }

    /// <summary>
    /// Targets only the victim's client, passing this view's owner as the damage giver.
    /// </summary>
    public void GiveDamage(PhotonPlayer player, byte amount, bool isOnFire)
    {
        RPCPlayer("ReceiveDamageRPC", player, myPhotonView.owner, amount, isOnFire);
    }

    [PunRPC]
    void ReceiveDamageRPC(PhotonPlayer damageGiver, byte amount, bool isOnFire)
    {
        // This runs on the victim's client, on the attacker's avatar copy, so damage and effects
        // go to PlayerManager.me, the local player, not to this object. A dead local player
        // ignores further hits.
        if (PlayerManager.me.health > 0)
        {
            BloodEffect(PlayerManager.me.transform.position);
            RPCOthers("BloodEffectRPC", PlayerManager.me.transform.position);

            if (isOnFire)
            {
                FireEffect(PlayerManager.me.transform.position);
                RPCOthers("FireEffectRPC", PlayerManager.me.transform.position);
            }

            // When ReceiveDamage reports true, the victim logs the kill and confirms it to the
            // attacker, who then announces it.
            if (PlayerManager.me.ReceiveDamage(amount))
            {
                string deathMessage = damageGiver.name + " killed YOU";
                GameLogManager.me.AddText(deathMessage);
                RPCPlayer("ConfirmKillRPC", damageGiver, PhotonNetwork.player);
            }
        }
    }

    /// <summary>
    /// Runs on the attacker's client. It logs the kill locally, calls Kill on the local
    /// PlayerManager, and sends the announcement to every player except the victim and the
    /// attacker, who already logged their own messages.
    /// </summary>
    [PunRPC]
    void ConfirmKillRPC(PhotonPlayer damageReceiver)
    {
        string deathMessage = "YOU killed " + damageReceiver.name;
        GameLogManager.me.AddText(deathMessage);
        deathMessage = PhotonNetwork.player.name + " killed " + damageReceiver.name;
        PhotonPlayer[] players = PhotonNetwork.playerList;

        PlayerManager.me.Kill();

        if (players != null)
        {
            foreach (PhotonPlayer p in players)
            {
                if (p.ID != damageReceiver.ID && p.ID != PhotonNetwork.player.ID)
                {
                    RPCPlayer("SendMessageToOthersRPC", p, deathMessage);
                }
            }
        }
    }

    /// <summary>
    /// Asks the master for the full map snapshot. The reply goes back by player ID through
    /// PhotonPlayer.Find.
    /// </summary>
    public void SendMeMapData()
    {
        RPCMaster("SendPlayerMapDataRPC", PhotonNetwork.player.ID);
    }

    [PunRPC]
    void SendPlayerMapDataRPC(int playerID)
    {
        // Each array is indexed like the name-sorted creature arrays, so the receiver can apply
        // entries by position.
        Vector3[] dragonPos = new Vector3[dragons.Length];
        int[] landingTargets = new int[dragons.Length];
        int[] dragonOwners = new int[dragons.Length];
        for (int i = 0; i < dragons.Length; i++)
        {
            dragonPos[i] = dragons[i].transform.position;
            landingTargets[i] = dragons[i].GetComponent<DragonManager>().landingTarget;
            dragonOwners[i] = dragons[i].GetComponent<DragonManager>().ownerId;
        }

        Vector3[] horsePos = new Vector3[horses.Length];
        int[] horseOwners = new int[horses.Length];
        for (int i = 0; i < horses.Length; i++)
        {
            horsePos[i] = horses[i].transform.position;
            horseOwners[i] = horses[i].GetComponent<HorseManager>().ownerId;
        }

        Vector3[] giantPos = new Vector3[giants.Length];
        int[] giantOwners = new int[giants.Length];
        for (int i = 0; i < giants.Length; i++)
        {
            giantPos[i] = giants[i].transform.position;
            giantOwners[i] = giants[i].GetComponent<GiantManager>().ownerId;
        }

        // Map modifications travel as four parallel arrays of positions, IDs, energies and
        // directions, followed by the per-kind creature positions and owners.
        RPCPlayer("ReceiveMapDataRPC", PhotonPlayer.Find(playerID), Map.instance.SerializeModificationsIndex(), Map.instance.SerializeModificationsID(), Map.instance.SerializeModificationsEnergy(), Map.instance.SerializeModificationsDirection(), horsePos, horseOwners, dragonPos, landingTargets, dragonOwners, giantPos, giantOwners);
    }

    [PunRPC]
    void ReceiveMapDataRPC(Vector3[] index, byte[] id, byte[] energy, byte[] direction, Vector3[] horsesPos, int[] horseOwners, Vector3[] dragonsPos, int[] landingTargets, int[] dragonOwners, Vector3[] giantPos, int[] giantOwners)
    {
        // Setting "state" to true marks this client as having loaded the master's snapshot.
        PhotonPlayer player = PhotonNetwork.player;
        var hash = new ExitGames.Client.Photon.Hashtable();
        hash.Add("state", true);

        player.SetCustomProperties(hash);

        Map.instance.DeserializeModifications(index, id, energy, direction);

        // Applied by index, so the receiver needs at least as many creatures of each kind as the
        // master sent, or the array index throws.
        for (int i = 0; i < dragonsPos.Length; i++)
        {
            dragons[i].transform.position = dragonsPos[i];
            dragons[i].GetComponent<DragonManager>().RePosition(dragonOwners[i], dragonsPos[i], landingTargets[i]);
        }

        for (int i = 0; i < horsesPos.Length; i++)
        {
            horses[i].transform.position = horsesPos[i];
            horses[i].GetComponent<HorseManager>().RePosition(horseOwners[i], horsesPos[i]);
        }

        for (int i = 0; i < giantPos.Length; i++)
        {
            giants[i].transform.position = giantPos[i];
            giants[i].GetComponent<GiantManager>().RePosition(giantOwners[i], giantPos[i]);
        }
    }

    /// <summary>
    /// Reads the owner's team from PlayerManager. It runs on join and whenever player properties
    /// change, so name-tag colours follow team changes.
    /// </summary>
    void GetNetworkTeam()
    {
        networkTeam = PlayerManager.me.GetTeam(photonView.owner);
    }

    /// <summary>
    /// Each helper sends on this view, so the handler runs on the matching copy of this avatar on
    /// the target clients.
    /// </summary>
    void RPCAll(string methodName, params object[] parameters)
    {
        myPhotonView.RPC(methodName, PhotonTargets.All, parameters);
    }

    void RPCOthers(string methodName, params object[] parameters)
    {
        myPhotonView.RPC(methodName, PhotonTargets.Others, parameters);
    }

    void RPCBufferedOthers(string methodName, params object[] parameters)
    {
        myPhotonView.RPC(methodName, PhotonTargets.OthersBuffered, parameters);
    }

    void RPCMaster(string methodName, params object[] parameters)
    {
        myPhotonView.RPC(methodName, PhotonTargets.MasterClient, parameters);
    }

    void RPCPlayer(string methodName, PhotonPlayer player, params object[] parameters)
    {
        myPhotonView.RPC(methodName, player, parameters);
    }

    /// <summary>
    /// Only the owner refreshes team lists, but every copy re-reads its owner's team.
    /// </summary>
    void OnJoinedRoom()
    {
        if (photonView.isMine)
        {
            PlayerManager.me.UpdateTeams();
        }
        GetNetworkTeam();
    }

    /// <summary>
    /// In deathmatch modes the owner logs the newcomer. Every owner re-sends its colours because
    /// SetTeamColors is not buffered.
    /// </summary>
    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (myPhotonView.isMine)
        {
            if (GameManager.me.gameType == GameType.Deathmatch || GameManager.me.gameType == GameType.HeroDeathmatch)
            {
                GameLogManager.me.AddText(newPlayer.name + " is connected");
            }

            SetTeamColors(networkTeam);
        }
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        // Only the owner reacts, and only while this view still has an owner. It refreshes teams,
        // logs the departure and asks GameManager to open the room.
        if (myPhotonView.isMine && photonView.owner != null)
        {
            PlayerManager.me.UpdateTeams();
            GameLogManager.me.AddText(otherPlayer.name + " is disconnected");
            GameManager.me.OpenRoom();
        }
    }

    /// <summary>
    /// The same pair of steps as OnJoinedRoom, repeated because team membership is held in player
    /// properties.
    /// </summary>
    void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        if (myPhotonView.isMine)
        {
            PlayerManager.me.UpdateTeams();
        }
        GetNetworkTeam();
    }

    void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        // A client still waiting for map state re-requests the snapshot and the map state from the
        // new master, unless it has become master itself.
        if (newMasterClient.ID != PhotonNetwork.player.ID && photonView.isMine && GameManager.me.mapState == MapState.WaitingForState)
        {
            Debug.Log("Data Re-Requested from new Master");
            SendMeMapData();
            GetMapStateFromMaster();
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
        }
    }

    /// <summary>
    /// Leaves the match by handing control back to GameManager's main-menu exit.
    /// </summary>
    void Disconnect()
    {
        GameManager.me.ExitToMainMenu();
    }
}
