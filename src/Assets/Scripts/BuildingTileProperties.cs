/*
 * Plain data component holding integer PosX/PosY and a float addToSort value; while it is present,
 * BuildingUpgradeProperties leaves that object's z alone.
 */
using UnityEngine;

public class BuildingTileProperties : MonoBehaviour
{
    public int PosX;
    public int PosY;
    public float addToSort;
}
