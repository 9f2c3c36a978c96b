/// <summary>
/// A premium shop item: its value, its price as text and its store sku.
/// </summary>
public class PremiumShopItem : ShopItem {
	public int value;
	public string priceString;
	public string sku;
}
