/// <summary>
/// Menu screens; the default value of a MenuState, zero, is Menu.
/// </summary>
public enum MenuState
{
	Menu,
	Mode,
	Options,
	ConnectingToServer,
	ConnectionFail,
	ConnectingToLobby,
	JoinFail,
	RoomSelection,
	OfflineMapSelection
}
