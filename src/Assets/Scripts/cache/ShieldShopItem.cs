public class ShieldShopItem : ShopItem {
	public string itemName;
	// hours of shield
	public int time;
	public int primaryPrice;
	public int premiumPrice;
}
