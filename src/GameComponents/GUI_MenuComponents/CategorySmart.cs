/*
 * Builds a shop category with one buy button for each building it is given, either as
 * building-and-level pairs or as building types. Each constructor loads the BuyBuildingButton
 * prefab once and creates one button per array entry under this category's transform. It puts each
 * button in the upper or lower row, activates it with its entry and adds it to the inherited
 * buttons list, so array order sets row placement and list order.
 */
using UnityEngine;

/// <summary>
/// Category that allows to buy sellected building, not only the first one from the list
/// </summary>
public class CategorySmart : CategoryAbstract
{
	public CategorySmart(ShopWindow parent, BuildingLevelPair[] buildings, Transform topRef, Transform botRef, Transform secRef) : 
		base(parent, topRef, botRef, secRef) {
		
		myself.Name = "Category Smart";
		
		GameObject btnPrefab = ResourceManager.LoadStatic("GUI/Prefabs/BuyBuildingButton");
		
		int i = 0;
		foreach(BuildingLevelPair bldToDisplay in buildings) {
			GameObject newObject = (GameObject) Object.Instantiate(btnPrefab);
			newObject.transform.parent = myself.GetTransform;
			
			// Float division puts the extra button of an odd count in the upper row: with 5
			// entries the limit is 2.5, so indices 0 to 2 go up and 3 and 4 go down. Every button
			// gets x = 0 here.
			if(i < buildings.Length/2f) {
				newObject.transform.localPosition = new Vector3(0, GetUpperRowY(), 0);
			} else {
				newObject.transform.localPosition = new Vector3(0, GetLowerRowY(), 0);
			}
			
			BuyBuildingButton script = newObject.GetComponent<BuyBuildingButton>();
			script.ManualActivation(bldToDisplay);
			buttons.Add(script);
			
			i++;
		}
	}
	
	public CategorySmart(ShopWindow parent, Building.BUILDING_TYPE[] buildings, Transform topRef, Transform botRef, Transform secRef) : 
		base(parent, topRef, botRef, secRef) {
		
		myself.Name = "Category Smart";
		
		GameObject btnPrefab = ResourceManager.LoadStatic("GUI/Prefabs/BuyBuildingButton");
		
		int i = 0;
		foreach(Building.BUILDING_TYPE bldToDisplay in buildings) {
			GameObject newObject = (GameObject) Object.Instantiate(btnPrefab);
			newObject.transform.parent = myself.GetTransform;
			
			// Same half-and-half row split as the pair-based constructor, with the same rounding
			// toward the upper row.
			if(i < buildings.Length/2f) {
				newObject.transform.localPosition = new Vector3(0, GetUpperRowY(), 0);
			} else {
				newObject.transform.localPosition = new Vector3(0, GetLowerRowY(), 0);
			}
			
			BuyBuildingButton script = newObject.GetComponent<BuyBuildingButton>();
			script.ManualActivation(bldToDisplay);
			buttons.Add(script);
			
			i++;
		}
	}
}
