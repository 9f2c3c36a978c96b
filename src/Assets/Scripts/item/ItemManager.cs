/*
 * Holds every loaded item in a static dictionary keyed by item id, built from GameSparks data.
 * Reset must create the instance before LoadAll or LoadOne is called.
 */
using UnityEngine;
using System.Collections;
using GameSparks.Core;
using System.Collections.Generic;
using System;

public class ItemManager 
{
	private static ItemManager instance;
	private Dictionary<string, Item.BaseItem>	allItems;
	
	#region Initialization

	/// <summary>
	/// Please only use that in development ENV! 
	/// </summary>
	public static void Reset()
	{
		instance = new ItemManager();
	}
	
	private ItemManager()
	{
		allItems = new Dictionary<string, Item.BaseItem>();
	}

	public static void LoadAll(IDictionary<string, object> json)
	{
		instance.allItems.Clear();
        //Loop through all items
        foreach(KeyValuePair<string, object> itemID in json)
			LoadOne (itemID.Key, (IDictionary<string, object>)((GSData)itemID.Value).BaseData);
	}

    /// <summary>
    /// Only the GEM type creates an object, and any other type is logged and skipped. Because
    /// Dictionary.Add is used, a duplicate itemID throws.
    /// </summary>
    public static void LoadOne(string itemID, IDictionary<string, object> json)
    {
        //Determine what type the item has
        Item.ItemType itemType = json["Type"].ToEnum<Item.ItemType>();
        Item.BaseItem item = null;
        switch (itemType)
        {
            case Item.ItemType.GEM:
                item = new Item.Gem();
                break;
        }
        if (item == null)
        {
            Log.Error("ItemManager: Failed to load item " + itemID);
            return;
        }
        item.Load(itemID, itemType, json);
        instance.allItems.Add(itemID, item);
    }
    #endregion

}
