/// <summary>
/// Empty is an alias of None; both have the value 10.
/// </summary>
public enum SelectableItem
{
	Pickaxe,
	QuickBlock,
	SelectBlock,
	Sword,
	BowArrow,
	Mace,
	Horse,
	Dragon,
	Giant,
	SiegeWeapon,
	None,
	Empty = None
}
