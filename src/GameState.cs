/// <summary>
/// Game states; the default value of a GameState, zero, is Resuming.
/// </summary>
public enum GameState
{
	Resuming,
	Paused,
	TeamSelection
}
