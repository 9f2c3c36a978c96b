/*
 * Builds the shield category from the Shields config. The first half of the items, rounded up,
 * goes to the top row, and each item's index is passed as its pack id. Refresh re-evaluates the
 * lock state of the first shield button only.
 */
using UnityEngine;

public class CategoryShield : CategoryAbstract {
    public CategoryShield(ShopWindow parent, Transform topRef, Transform botRef, Transform secRef) : base(parent, topRef, botRef, secRef) {
        myself.Name = "Category Shield";

        ShopConfig shopConfig = ShopConfig.Get("Shields");

        int itr = 0;
        GameObject itemPrefab = ResourceManager.LoadStatic("GUI/Prefabs/BuyShieldButton");

        foreach(ShopItem shopItem in shopConfig.ShopItems) {
            GameObject instance = GameObject.Instantiate(itemPrefab) as GameObject;

            instance.transform.parent = myself.GetTransform;

            if(itr < shopConfig.ShopItems.Length / 2f) {
                instance.transform.localPosition = new Vector3(0f, GetUpperRowY(), 0f);
            } else {
                instance.transform.localPosition = new Vector3(0f, GetLowerRowY(), 0f);
            }

            var script = instance.GetComponent<BuyShieldButton>();

            script.ManualActivation(shopItem, itr);

            buttons.Add(script);

            itr++;
        }
    }
    
    /// <summary>
    /// The cast needs the first button to be a BuyShieldButton, which holds because the constructor
    /// adds only those.
    /// </summary>
    public void Refresh() {
        ((BuyShieldButton)buttons[0]).SetStackInfo();
    }
}
