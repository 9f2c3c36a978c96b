/*
 * Holds per-prefab building settings that also run in edit mode: position offsets, a bar height, a
 * shop offset, the current level, and references to tile sprites, conditional animations and a
 * sign. The offset method does its pass only while AutoOffsetX is true and clears the flag first,
 * so repeat calls do nothing until the flag is set again. The private tile helper turns each
 * listed sprite into a child SpriteRenderer object, laid out left to right, and then empties the
 * list.
 */
using UnityEngine;
using System.Collections.Generic;


[ExecuteInEditMode]
public class BuildingPrefabProperties : MonoBehaviour
{
    [HideInInspector]
    public Building myBuilding;

    public float OffsetX;
    public float OffsetY;

    public bool AutoOffsetX = true;

    [Tooltip("Przesuniecie Y w górę wzgledem centralnej kratki na której stoi budynek. Dla pasków HP i tooltipów.")]
    public float BarOffset = 2.0f;

    public Vector2 shopOffset = Vector2.zero;

    public int CurrentLevel;

    public GameObject easingSafeTarget;

    // to doczytania przed startem
    public List<Sprite> tiles;
    public bool createTiles = false;
    public AbstractAnimation[] conditionalAnimations;
    public SignProperties sign;

    public void RecalculateOffsetXIfNeeded()
    {
        if (AutoOffsetX)
        {
            AutoOffsetX = false;

            float sum = 0f;

            foreach (Transform child in gameObject.transform)
            {
                sum += child.GetComponent<Renderer>().bounds.size.x;
            }
        }
    }

    private void CreateTiles()
    {
        int index = 0;
        // Vector2 drops z, so every tile is instantiated at z 0 while x and y follow this object.
        Vector2 startPos = transform.position;

        // The template gets a SpriteRenderer and a BuildingTileProperties, so every clone made
        // from it carries both.
        GameObject go = new GameObject();
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<BuildingTileProperties>();

        if (go != null && tiles.Count > 0)
        {
            foreach (Sprite s in tiles)
            {
                index++;
                GameObject newTile = (GameObject)Instantiate(go, startPos, Quaternion.Euler(Vector2.zero));
                newTile.GetComponent<SpriteRenderer>().sprite = s;
                newTile.transform.parent = this.gameObject.transform;
                newTile.name = this.gameObject.name + "_" + index;

                // Advances by the sprite's pixel width divided by 100. For example, a
                // 256-pixel-wide sprite moves the next tile 2.56 units right.
                startPos.x += newTile.GetComponent<SpriteRenderer>().sprite.rect.width / 100f;
            }

            // Emptying the list means a second run creates no duplicate tiles.
            tiles = new List<Sprite>();
        }
    }
}
