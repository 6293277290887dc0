/// <summary>
/// Three states an action button can be in: Hold, Down and Up.
/// </summary>
public enum ActionButtonState
{
	Hold,
	Down,
	Up
}
