/// <summary>
/// Player states backed by int; the default value, zero, is Idle.
/// </summary>
public enum PlayerState : int
{
	Idle,
	Run,
	Jump,
	Swim,
	Die,
	Reaction,
	Scream,
	Dig,
	Sword,
	Mace,
	Crack,
	BowDraw,
	BowRelease,
	BowCancel
}
