/*
 * Runs capture-the-flag for one team's flag. Triggers and LateUpdate checks turn pickups, deaths,
 * returns and captures into buffered RPCs that every client applies the same way. The master
 * client alone sends drop, return and capture RPCs and ends the game. While carried, the flag
 * follows the carrier's flagCarriageNode, and a dropped flag returns home after returnTime
 * seconds.
 */
using UnityEngine;

public class FlagManager : MonoBehaviour, IGUI
{
    /// <summary>
    /// Static slots filled in Awake: a Blue flag takes BlueFlag and any other team takes RedFlag.
    /// GetOtherFlag reads them during capture checks.
    /// </summary>
    public static FlagManager RedFlag;

    public static FlagManager BlueFlag;

    public bool isCarriable;

    public Team flagTeam;

    public float returnTime;

    public GUISkin skin;

    public GameObject BigFlag;
    public GameObject SmallFlag;

    [HideInInspector]
    public NetworkManager carryingPlayer;

    private float returnTimer;

    private Vector3 homePosition;

    private PhotonView myPhotonView;

    private void Awake()
    {
        if (flagTeam == Team.Blue)
            BlueFlag = this;
        else RedFlag = this;

        myPhotonView = PhotonView.Get(this);
        homePosition = transform.position;
        SetTeamColor(flagTeam);
        GUIDrawer.Register(this);
    }

    private void OnDestroy()
    {
        GUIDrawer.Unregister(this);
    }

    private void LateUpdate()
    {
        // Order matters: a dead carrier's drop is requested before the flag follows the carrier,
        // and capture is checked after the position is updated.
        HandleFlagDrop();
        UpdatePosition();
        HandleFlagCapture();
        UpdateReturnTimer();
    }

    /// <summary>
    /// The timer starts at 0 rather than -1, so the first LateUpdate expires it once and asks for a
    /// return. It then stays -1 until OnDrop sets returnTime again.
    /// </summary>
    private void UpdateReturnTimer()
    {
        if (returnTimer == -1)
        {
            return; // -1 means that this flag has not been dropped
        }

        returnTimer -= Time.deltaTime;

        if (returnTimer <= 0)
        {
            returnTimer = -1;
            ReturnFlag();
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.tag == "Player")
        {
            NetworkManager player = collider.GetComponent<NetworkManager>();
            if (CanBePickedUpBy(player))
            {
                PickupObject(player);
            }
        }
    }

    private void PickupObject(NetworkManager player)
    {
        // Sent via the server so all clients apply pickups in one order. OnPickup re-checks
        // eligibility on each client when the RPC arrives.
        myPhotonView.RPC("OnPickup", PhotonTargets.AllBufferedViaServer, player.photonView.viewID);
    }

    private void UpdatePosition()
    {
        if (carryingPlayer == null)
        {
            return;
        }

        Transform carryNode = carryingPlayer.flagCarriageNode;

        transform.position = carryNode.position;
        transform.rotation = carryNode.rotation;
    }

    private void HandleFlagDrop()
    {
        if (carryingPlayer == null)
        {
            return;
        }

        // Drop if player died.
        if (carryingPlayer.health <= 0)
        {
            DropFlag();
        }
    }

    private void HandleFlagCapture()
    {
        if (carryingPlayer == null)
        {
            return;
        }

        // A carried flag is captured when brought within 2 units of the other team's flag. EndGame
        // then names the carrier's team, which is the other team from flagTeam.
        if (Vector3.Distance(this.transform.position, GetOtherFlag(flagTeam).transform.position) < 2f)
        {
            CaptureFlag();
        }
    }

    private void SetTeamColor(Team team)
    {
    }

    #region Object Events

    private bool IsHome()
    {
        // Unity's Vector3 equality allows a tiny tolerance, so this holds only when the flag sits
        // at its starting spot, as set by OnReturn and OnCapture.
        return this.transform.position == this.homePosition;
    }

    public void DropFlag()
    {
        // Buffered so players who join later replay the drop and see the flag where it fell.
        if (PhotonNetwork.isMasterClient)
            myPhotonView.RPC("OnDrop", PhotonTargets.AllBuffered, this.transform.position);
    }

    private void ReturnFlag()
    {
        if (PhotonNetwork.isMasterClient)
            myPhotonView.RPC("OnReturn", PhotonTargets.AllBuffered);
    }

    private void CaptureFlag()
    {
        if (PhotonNetwork.isMasterClient)
        {
            myPhotonView.RPC("OnCapture", PhotonTargets.AllBuffered);
            GameManager.me.EndGame(GetOtherTeam(flagTeam), 0);
        }
    }

    #endregion

    #region GUIDrawing

    /// <summary>
    /// Shows the warning only for the red flag, and only when the local player is red, alive, the
    /// game is resuming and a blue player is carrying the flag.
    /// </summary>
    public void OnDGUI(bool sizeChanged)
    {
        GUI.skin = skin;

        if (flagTeam == Team.Red)
        {
            if (PlayerManager.me.playerTeam == Team.Red)
            {
                if (carryingPlayer != null)
                {
                    if (carryingPlayer.networkTeam == Team.Blue)
                    {
                        if (PlayerManager.me.multiplayerState == MultiplayerState.Alive)
                        {
                            if (GameManager.me.gameState == GameState.Resuming)
                            {
                                GUI.skin.label.fontSize = DGUI.FontSizeLarge;
                                GUI.color = Color.red;
                                DGUI.Label(0f, 16f, 40f, 4f, "Warning! Enemy team has your flag!");
                            }
                        }
                    }
                }
            }
        }
    }

    #endregion

    #region Object Events

    [PunRPC]
    private void OnPickup(int viewId)
    {
        var playerView = PhotonView.Find(viewId);
        if (playerView != null)
        {
            var playerManager = playerView.GetComponent<NetworkManager>();
            if (CanBePickedUpBy(playerManager))
            {
                BigFlag.SetActive(false);
                // The carrier's own client hides the small flag, while everyone else sees it.
                SmallFlag.SetActive(playerManager.photonView.ownerId != PhotonNetwork.player.ID);

                OnPickup(playerManager);
            }
        }
    }

    [PunRPC]
    private void OnDrop(Vector3 position)
    {
        carryingPlayer = null;
        this.transform.position = position;
        returnTimer = returnTime;
        BigFlag.SetActive(true);
        SmallFlag.SetActive(false);
        transform.rotation = Quaternion.identity;
    }

    [PunRPC]
    private void OnCapture()
    {
        carryingPlayer = null;
        transform.position = homePosition;
        BigFlag.SetActive(true);
        SmallFlag.SetActive(false);
    }

    [PunRPC]
    private void OnReturn()
    {
        this.transform.position = homePosition;
        BigFlag.SetActive(true);
        SmallFlag.SetActive(false);
        this.transform.rotation = Quaternion.identity;
    }
    #endregion

    /// <summary>
    /// At home, only the enemy team can take the flag. Away from home it cannot be taken while
    /// carried, and when it lies dropped either team can pick it up.
    /// </summary>
    private bool CanBePickedUpBy(NetworkManager player)
    {
        // Only carriable flags can be picked up.
        if (!isCarriable)
        {
            return false;
        }

        if (IsHome())
        {
            return player.networkTeam != flagTeam; // only enemy team players can take
        }
        else // a carried flag can't be picked up
        if (carryingPlayer != null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Clears the return timer in both cases. A teammate's touch sends the flag home, which only
    /// the master actually sends, while an enemy becomes the carrier.
    /// </summary>
    private void OnPickup(NetworkManager player)
    {
        returnTimer = -1;
        if (player.networkTeam == flagTeam) // own team returns the flag to its base
        {
            if (!IsHome())
                this.ReturnFlag();
        }
        else // one has to add it to player's hands
        {
            carryingPlayer = player;
        }
    }

    private static Team GetOtherTeam(Team team)
    {
        if (team == Team.Blue)
        {
            return Team.Red;
        }
        else
        {
            return Team.Blue;
        }
    }

    private static FlagManager GetFlag(Team team)
    {
        if (team == Team.Blue)
        {
            return BlueFlag;
        }
        else
        {

            return RedFlag;
        }
    }

    private static FlagManager GetOtherFlag(Team team)
    {
        if (team == Team.Blue)
        {
            return RedFlag;
        }
        else
        {
            return BlueFlag;
        }
    }
}
