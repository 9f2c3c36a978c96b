using System.Collections.Generic;

public class ShopConfig {

	public ShopItem[] ShopItems;

	// true once the prices come from the store rather than the cache's USD prices
	public static bool SKULoaded;

	#region Loading implementation

	private static Dictionary<string, ShopConfig> configs = new Dictionary<string, ShopConfig>();

	public static ShopConfig Get(string shopName) {
		return configs[shopName];
	}

	public static void Set(string shopName, ShopConfig config) {
		configs[shopName] = config;
	}

	#endregion
}
