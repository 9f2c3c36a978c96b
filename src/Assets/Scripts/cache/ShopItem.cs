/// <summary>
/// One item of a shop: its index in the shop's list, which the buy requests send as the pack id.
/// </summary>
public class ShopItem {
	public int id;
}
