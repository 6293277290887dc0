/// <summary>
/// Horse states backed by int; the default value, zero, is Idle.
/// </summary>
public enum HorseState : int
{
	Idle,
	Grumpy,
	Run,
	Jump
}
