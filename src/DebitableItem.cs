/// <summary>
/// Something the player pays with; the type names the balance it is taken from.
/// </summary>
public class DebitableItem {
	public enum DebitalbeItemType {
		GEMS,
		COINS
	}
}
