public class ResourceShopItem : ShopItem {
	public bool isPrimary;
	// the share of the storage the pack fills, in percent
	public int value;
}
