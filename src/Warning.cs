/// <summary>
/// Two values; TeamChange is 0 and so the default.
/// </summary>
public enum Warning
{
	TeamChange,
	ConfirmExit
}
