/*
 * Builds the premium shop category from the shop configs in this order: subscriptions, premium
 * packs, resource packs and custom resource packs. It then adds one worker button, one offer wall
 * button and, for players with a MaxMight of at least 750, a watch-ad button. Each button is
 * instantiated from a prefab under the category element with only its row y set, since
 * CategoryAbstract.Update places x from the scroll. Columns within a row fill in list order, so
 * this build order also sets the left-to-right order in each row. RefreshPremiumCosts reprices the
 * premium and subscription buttons later.
 */
using UnityEngine;

public class CategoryPremium : CategoryAbstract {
    
    public CategoryPremium(ShopWindow parent, Transform topRef, Transform botRef, Transform secRef) : base(parent, topRef, botRef, secRef) {
        myself.Name = "Category Premium";
        
        GameObject itemPrefab = null;
		
		// SUBSCRIPTIONS
		itemPrefab = ResourceManager.LoadStatic("GUI/Prefabs/BuyPremiumSubscriptionButton");
        
		ShopConfig shopConfig = ShopConfig.Get("PremiumSubscriptions");

		int itr = 0;
		
		foreach(ShopItem shopItem in shopConfig.ShopItems) {
			GameObject instance = GameObject.Instantiate(itemPrefab) as GameObject;
			
			instance.transform.parent = myself.GetTransform;
			
			// The first half, rounded up, goes to the top row: 5 items compare against 2.5, so
			// items 0 to 2 go up and items 3 and 4 go down.
			if(itr < shopConfig.ShopItems.Length / 2f) {
                instance.transform.localPosition = new Vector3(0f, GetUpperRowY(), 0f);
            } else {
                instance.transform.localPosition = new Vector3(0f, GetLowerRowY(), 0f);
            }
			
			var script = instance.GetComponent<BuyPremiumSubscriptionButton>();
			
			script.ManualActivation(shopItem);

			buttons.Add(script);
			
			itr++;
		}
		
		// PREMIUM
		itemPrefab = ResourceManager.LoadStatic("GUI/Prefabs/BuyPremiumButton");
        
		shopConfig = ShopConfig.Get("Premium");

		itr = 0;

		foreach(ShopItem shopItem in shopConfig.ShopItems) {
			GameObject instance = GameObject.Instantiate(itemPrefab) as GameObject;
			
			instance.transform.parent = myself.GetTransform;
			
			// Premium packs put their first two items in the top row and the rest in the bottom
			// row, whatever their count.
			if(itr < 2) {
                instance.transform.localPosition = new Vector3(0f, GetUpperRowY(), 0f);
            } else {
                instance.transform.localPosition = new Vector3(0f, GetLowerRowY(), 0f);
            }
			
			var script = instance.GetComponent<BuyPremiumButton>();
			
			script.ManualActivation(shopItem);

			buttons.Add(script);
			
			itr++;
		}
		
		// Runs once, after every premium pack button has been activated.
		BuyPremiumButton.UpdateSales();

        // RESOURCES
        itemPrefab = ResourceManager.LoadStatic("GUI/Prefabs/BuyResourceButton");
        
		shopConfig = ShopConfig.Get("Resources");

		itr = 0;

		foreach(ShopItem shopItem in shopConfig.ShopItems) {
			GameObject instance = GameObject.Instantiate(itemPrefab) as GameObject;
			
			instance.transform.parent = myself.GetTransform;
			
			if(itr < shopConfig.ShopItems.Length / 2f) {
                instance.transform.localPosition = new Vector3(0f, GetUpperRowY(), 0f);
            } else {
                instance.transform.localPosition = new Vector3(0f, GetLowerRowY(), 0f);
            }
			
			var script = instance.GetComponent<BuyResourceButton>();
			
			// The index within the Resources config becomes the pack id sent with the purchase
			// event.
			script.ManualActivation(shopItem, itr);

			buttons.Add(script);
			
			itr++;
		}

        // CUSTOM RESOURCES
        itemPrefab = ResourceManager.LoadStatic("GUI/Prefabs/CustomResourceButton");
        shopConfig = ShopConfig.Get("CustomResources");

		itr = 0;

		foreach(ShopItem shopItem in shopConfig.ShopItems) {
    		GameObject instance = GameObject.Instantiate(itemPrefab) as GameObject;
			
			instance.transform.parent = myself.GetTransform;
			
			CustomResourceShopItem parsedItem = (CustomResourceShopItem)shopItem;

            // Custom packs take their row from the config's topRow flag instead of from their
            // position.
            if(parsedItem.topRow) {
                instance.transform.localPosition = new Vector3(0f, GetUpperRowY(), 0f);
            } else {
                instance.transform.localPosition = new Vector3(0f, GetLowerRowY(), 0f);
            }
			
			var script = instance.GetComponent<CustomResourceButton>();
			
			// Receives its index within the CustomResources config.
			script.ManualActivation(parsedItem, itr);

			buttons.Add(script);
			
			itr++;
    	}

        
        // WORKER
        itemPrefab = ResourceManager.LoadStatic("GUI/Prefabs/BuyWorkerButton");

   		GameObject workerInstance = GameObject.Instantiate(itemPrefab) as GameObject;
   		
		workerInstance.transform.parent = myself.GetTransform;

   		workerInstance.transform.localPosition = new Vector3(0f, GetUpperRowY(), 0f);
		
   		BuyWorkerButton workerScript = workerInstance.GetComponent<BuyWorkerButton>();
   		workerScript.ManualActivation();

		buttons.Add(workerScript);


        // Offerwalls
        itemPrefab = ResourceManager.LoadStatic("GUI/Prefabs/OfferWallButton");

        GameObject offerWallInstance = GameObject.Instantiate(itemPrefab) as GameObject;

        offerWallInstance.transform.parent = myself.GetTransform;

        offerWallInstance.transform.localPosition = new Vector3(0f, GetLowerRowY(), 0f);

        OfferWallButton offerScript = offerWallInstance.GetComponent<OfferWallButton>();
        offerScript.ManualActivation();

        buttons.Add(offerScript);

        // AD BUTTON
        if(GameData.MaxMight >= 750) {
            itemPrefab = ResourceManager.LoadStatic("GUI/Prefabs/WatchAdButton");

            GameObject adInstance = GameObject.Instantiate(itemPrefab) as GameObject;

            adInstance.transform.parent = myself.GetTransform;

            adInstance.transform.localPosition = new Vector3(0f, GetUpperRowY(), 0f);

            WatchAdButton adScript = adInstance.GetComponent<WatchAdButton>();
            adScript.ManualActivation();

            buttons.Add(adScript);
        }
    }
    
	public void RefreshPremiumCosts() {
		foreach(var btn in buttons) {
			// Each button is checked for a premium pack component first, then for a subscription
			// component; other buttons are skipped.
			var premiumScript = btn.GetComponent<BuyPremiumButton>();
			
			if(premiumScript != null) {
				premiumScript.RefreshCost();
				continue;
			}
			
			var subScript = btn.GetComponent<BuyPremiumSubscriptionButton>();
			
			if(subScript != null) {
				subScript.Refresh();
				continue;
			}
		}
	}
}
