/*
 * A premium subscription shop item: days, value, its list of bottles, price text and sku.
 */
using System.Collections.Generic;

public class PremiumSubscriptionShopItem : ShopItem {
	public int days;
	public int value;
	public List<Bottle> items;
	public string priceString;
	public string sku;
}
