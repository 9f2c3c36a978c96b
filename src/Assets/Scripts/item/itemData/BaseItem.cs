/*
 * Load records the id and type, then calls ItemSpecificLoad, which subclasses override to read
 * their own fields; the base version reads nothing.
 */
using System.Collections.Generic;

namespace Item
{
    public class BaseItem
	{

		public string ItemID { get; private set; }
		public ItemType ItemType { get; private set; }
		

        public BaseItem()
        {
			
        }
		
		
		public void Load(string itemID, ItemType itemType, IDictionary<string, object> json)
        {
            ItemID = itemID;
            this.ItemType = itemType;
            ItemSpecificLoad(json);
        }

        protected virtual void ItemSpecificLoad(IDictionary<string, object> json) { }

    }
}
