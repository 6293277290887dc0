/// <summary>
/// Dragon states backed by int; the default value, zero, is Idle.
/// </summary>
public enum DragonState : int
{
	Idle,
	Fly,
	Fire
}
