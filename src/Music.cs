/// <summary>
/// Music tracks; GameMusic is the only member and has the value zero.
/// </summary>
public enum Music
{
	GameMusic
}
