/// <summary>
/// Multiplayer states; the default value, zero, is Spectating, not Alive.
/// </summary>
public enum MultiplayerState
{
	Spectating,
	Respawning,
	Dead,
	Alive
}
