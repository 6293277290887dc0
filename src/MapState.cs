/// <summary>
/// Map states backed by int; the default value, zero, is Starting.
/// </summary>
public enum MapState : int
{
	Starting,
	Playing,
	End,
	WaitingForState
}
