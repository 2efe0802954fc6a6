/// <summary>
/// Four chest kinds, Rusty through Rare, numbered 0 to 3.
/// </summary>
public enum ChestType {
	Rusty, Iron, Normal, Rare
}
