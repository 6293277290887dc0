/// <summary>
/// Match types backed by int; the default value, zero, is CaptureTheFlag.
/// </summary>
public enum GameType : int
{
	CaptureTheFlag,
	TeamDeathmatch,
	Deathmatch,
	HeroDeathmatch
}
