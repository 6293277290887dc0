/// <summary>
/// Four states, numbered 0 to 3 in order; Landed is the default.
/// </summary>
public enum ReadyState
{
	Landed,
	OnTheWayOfFlyPoint,
	OnTheWayOfLandPoint,
	Landing
}
