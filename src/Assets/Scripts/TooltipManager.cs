/*
 * Keeps at most one live tooltip per parent GameObject, keyed by the parent's instance ID, and
 * builds the tooltips' rich-text content. Asking again for a parent that already has one just
 * restarts its timeout and moves it to a new depth. Otherwise every other tooltip is told to
 * expire and a fresh one is made from the Prefabs/ItemTooltip resource. The bottle and hero
 * overloads turn their data into tagged text and end in the string overload. TooltipScript calls
 * Unregister when its timeout ends, and HideAllTooltips destroys every tooltip and resets the
 * depth counter.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TooltipManager {

	private static Dictionary<int,GameObject> allTooltips = new Dictionary<int,GameObject>();
	private static int iterator = 0;

	public static void ShowTooltip(GameObject parent, string text, float tooltipZ){
		//Register the new tooltip if it currently isn't existing.
		int iDentification = parent.GetInstanceID();
		if (allTooltips.ContainsKey(iDentification)){
			// An entry whose tooltip object has already been destroyed is dropped, so a new
			// tooltip gets created below.
			if (allTooltips[iDentification]==null){
				allTooltips.Remove(iDentification);
			} else {
				//Refresh
				allTooltips[iDentification].GetComponent<TooltipScript>().Refresh();
				//Fix Z
				Vector3 lPos = allTooltips[iDentification].transform.localPosition;
				// Each show subtracts the running counter divided by a million from tooltipZ, so
				// no two shows between resets share a depth: with tooltipZ -0.12 and iterator 3, z
				// is -0.120003.
				lPos.z = tooltipZ - iterator/1000000f;
				allTooltips[iDentification].transform.localPosition = lPos;
				iterator++;
				return;
			}
		}
		//Expire all others
		foreach (KeyValuePair<int,GameObject>tooltips in allTooltips){
			if (tooltips.Value!=null){
				tooltips.Value.GetComponent<TooltipScript>().Expire();
			}
		}
		//New tooltip!
		GameObject tooltip = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/ItemTooltip"));
		allTooltips.Add(iDentification,tooltip);
		tooltip.GetComponent<TooltipScript>().Show(parent.gameObject,text);
		//Fix Z
		Vector3 lPos2 = tooltip.transform.localPosition;
		lPos2.z = tooltipZ - iterator/1000000f;
		tooltip.transform.localPosition = lPos2;
		iterator++;
	}

	public static void ShowTooltip(GameObject parent, Bottle bottle, float tooltipZ){
		ShowTooltip(parent,BottleToTooltip(bottle),tooltipZ);
	}

	public static void ShowTooltip(GameObject parent, HeroType heroType, float tooltipZ){
		Hero heroWithType = HeroManager.FindFirstHeroOfType(heroType);
		Rarity heroRarity;
		// The hero's bottle is the Bottle value named C_ plus the hero type's name, and its owned
		// stack is the count shown.
		Bottle manifestation = SpecialMath.ToEnum<Bottle>("C_" + heroType.ToString());
		int numberOfManifestationOwned = BottleManager.GetBottleStack(manifestation);
		// Stays -1 when no further upgrade entry is found, which the text below shows as MAX.
		int numberOfStonesNeeded = -1;
		if (heroWithType==null){
			//Get rarity
			Hero.RarityUpgradeData.GroupSubCreation dataCreation = Hero.RarityUpgradeAllData.FindCreationData(manifestation);
			heroRarity = dataCreation.Rarity;
			//Shards
			numberOfStonesNeeded = dataCreation.Stones;
		} else {
			//Get rarity
			heroRarity = heroWithType.Rarity;
			//Stars
			string rarityUpgradeString = heroWithType.Rarity.ToString() + "_" + heroWithType.Stars.ToString();
			// The lookup key joins the current rarity and star count with an underscore.
			if (Hero.RarityUpgradeAllEntries.ContainsKey(rarityUpgradeString)){
				numberOfStonesNeeded = Hero.RarityUpgradeAllEntries[rarityUpgradeString].Stones;
			}
		}
		string lowerRarity = heroRarity.ToString().ToLower();
		string tooltipText = "<" + lowerRarity + ">" + Translate.Simple("Hero." + heroType,false) + "</" + lowerRarity + ">";
		string manifestationText = numberOfManifestationOwned.ToString();
		// For 3 owned and 10 needed the line reads 3/10 followed by the symbols-tagged @, while a
		// need of 0 shows only the count.
		if (numberOfStonesNeeded == -1){
			manifestationText += "/MAX" + "<symbols>@</symbols>";
		} else if (numberOfStonesNeeded > 0){
			manifestationText += "/" + numberOfStonesNeeded + "<symbols>@</symbols>";
		} else {
			manifestationText += "<symbols>@</symbols>";
		}
		if (manifestationText!=null) tooltipText += "\n" + manifestationText;
		ShowTooltip(parent,tooltipText,tooltipZ);
	}

	public static string BottleToTooltip(Bottle bottle){
		string lowerRarity = BottleManager.GetBottleRarity(bottle).ToString().ToLower();
		string tooltipText = "<" + lowerRarity + ">" + BottleManager.GetBottleName(bottle) + "</" + lowerRarity + ">";
		string bottleDescription = BottleManager.GetBottleShortDescription(bottle);
		if (bottleDescription!=null) tooltipText += "\n" + bottleDescription;
		return tooltipText;
	}

	public static void HideAllTooltips(){
		foreach (KeyValuePair<int,GameObject>tooltips in allTooltips){
			if (tooltips.Value!=null){
				GameObject.Destroy(tooltips.Value);
			}
		}
		allTooltips.Clear();
		iterator = 0;
	}

	public static void Unregister(GameObject parent){
		int iDentification = parent.GetInstanceID();
		if (allTooltips.ContainsKey(iDentification)){
			allTooltips.Remove(iDentification);
		}
	}

}
