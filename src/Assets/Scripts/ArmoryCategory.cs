/// <summary>
/// Three armory categories, numbered 0 to 2 in order.
/// </summary>
public enum ArmoryCategory {
	Weapons, Armor, SpecialAttacks
}
