/// <summary>
/// Seven values; Nothing is 0, the default of an unset field.
/// </summary>
public enum TargetType
{
	Nothing,
	Map,
	Player,
	SiegeWeapon,
	Horse,
	Dragon,
	Giant
}
