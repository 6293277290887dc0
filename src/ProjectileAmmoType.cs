/// <summary>
/// Map.ApplyDamage chooses damage and radius by this and sends it as a byte.
/// </summary>
public enum ProjectileAmmoType
{
	Arrow,
	BallistaAmmo,
	CatapultAmmo,
	Fire,
	DragonFire,
	GiantAxe,
	Pickaxe
}
