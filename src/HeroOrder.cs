/*
 * Keeps one target marker per hero ordered to attack a building. A marker is created or moved when
 * a target is chosen, and it is destroyed once its target is destroyed or its hero dies. Each
 * marker's HeroIcoForOrderTarget holds the hero, its icon and the building it points at.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroOrder : MonoBehaviour
{
    /// <summary>
    /// Holds at most one marker object per hero; a key is added only when it is missing.
    /// </summary>
    private Dictionary<HeroUnit, GameObject> ordersTargetPrefab = new Dictionary<HeroUnit, GameObject>();

    public Dictionary<HeroUnit, GameObject> OrderTargetPrefab { get { return ordersTargetPrefab; } set { ordersTargetPrefab = value; } }

    public void SelectTargetForHeroes(HeroUnit hu, Building targetOrder)
    {
        // A hero that already has a marker reuses it: the marker is moved to the new building and
        // its data is re-pointed.
        if (ordersTargetPrefab.ContainsKey(hu))
        {
            foreach (KeyValuePair<HeroUnit, GameObject> item in ordersTargetPrefab)
            {
                if (item.Key == hu)
                {
                    item.Value.transform.position = targetOrder.BuildingVector((int)Building.BUILDING_SORTING_ORDER.HERO_TARGET_SHIELD);
                    item.Value.GetComponentInChildren<HeroIcoForOrderTarget>().PutIco(hu.HeroType);
                    item.Value.GetComponentInChildren<HeroIcoForOrderTarget>().AttackBuilding = targetOrder;
                    item.Value.GetComponentInChildren<HeroIcoForOrderTarget>().HeroUnitOrder = hu;
                    // Each placement pops the marker from a scale of 1.5 back to
                    // StaticDefinition.Vector3One over 0.1.
                    EasingManager.Add(SpecialMath.EasingQuadOut, item.Value, EasingManager.EasingTargetVector3.SCALE, new Vector3(1.5f, 1.5f, 1.0f), StaticDefinition.Vector3One, 0.1f);

                    break;
                }
            }
        }
        else
        {
            // Otherwise a marker is created from the OrderTarget resource at the building's
            // hero-target-shield position and recorded for the hero.
            GameObject orderTargetPrefab = (GameObject)GameObject.Instantiate(Resources.Load("GUI/Prefabs/OrderTarget"), targetOrder.BuildingVector((int)Building.BUILDING_SORTING_ORDER.HERO_TARGET_SHIELD), Quaternion.Euler(Vector2.zero));
            orderTargetPrefab.GetComponentInChildren<HeroIcoForOrderTarget>().PutIco(hu.HeroType);
            orderTargetPrefab.GetComponentInChildren<HeroIcoForOrderTarget>().AttackBuilding = targetOrder;
            orderTargetPrefab.GetComponentInChildren<HeroIcoForOrderTarget>().HeroUnitOrder = hu;
            EasingManager.Add(SpecialMath.EasingQuadOut, orderTargetPrefab, EasingManager.EasingTargetVector3.SCALE, new Vector3(1.5f, 1.5f, 1.0f), StaticDefinition.Vector3One, 0.1f);
            ordersTargetPrefab.Add(hu, orderTargetPrefab);
        }
    }

    public void RemoveSelectedTargetForHeroesAfterFinish(bool destroTarget, bool heroDead)
    {
        // Keys are gathered first because a Dictionary cannot be changed while it is being
        // enumerated.
        List<HeroUnit> tempHero = new List<HeroUnit>();
        foreach (KeyValuePair<HeroUnit, GameObject> item in ordersTargetPrefab)
        {
            // destroTarget takes precedence. When both flags are true, only markers with destroyed
            // targets are removed. When both are false, nothing is removed.
            if (destroTarget)
            {
                if (item.Value.GetComponentInChildren<HeroIcoForOrderTarget>().AttackBuilding.IsDestroyed)
                {
                    tempHero.Add(item.Key);
                }
            }
            else if (heroDead)
            {
                if (item.Value.GetComponentInChildren<HeroIcoForOrderTarget>().HeroUnitOrder.IsDead)
                {
                    tempHero.Add(item.Key);
                }
            }
        }
        foreach (HeroUnit item in tempHero)
        {
            GameObject.Destroy(OrderTargetPrefab[item]);
            OrderTargetPrefab.Remove(item);
        }
    }
}
