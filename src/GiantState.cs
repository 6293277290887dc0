/// <summary>
/// Giant states backed by int; the default value, zero, is Idle.
/// </summary>
public enum GiantState : int
{
	Idle,
	Walk
}
