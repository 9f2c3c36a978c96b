public class CustomResourceShopItem : ShopItem {
	// "KNOWLEDGE" or "TROPHIES"
	public string type;
	public int value;
	public int cost;
	public bool topRow;
}
