/// <summary>
/// Two kinds; Ballista is 0, so it is the default value.
/// </summary>
public enum SiegeWeaponType
{
	Ballista,
	Catapult
}
