using System;
using System.Collections.Generic;
using System.Text;

namespace Item
{
    /// <summary>
    /// Gem class defining a GEM item object
    /// </summary>
    public class Gem : BaseItem
    {

        /// <summary>
        /// Sets or Gets the gem rarity. Use this to determine gem slots and color.
        /// </summary>
        public ERarity Rarity { get; private set; }
        /// <summary>
        /// Shows the gems current experience points. Necessary for level-ups.
        /// </summary>
        public int CurrentXP { get; private set; }
        /// <summary>
        /// Shows the gems max experience points. Necessary for level-ups.
        /// </summary>
        public int MaxXP { get; private set; }
        /// <summary>
        /// Array containing all attributes of this gem.
        /// </summary>
        public AttributeData[] Attributes { get; private set; }

        /// <summary>
        /// Load GEM item
        /// </summary>
        protected override void ItemSpecificLoad(IDictionary<string, object> json)
        {
            Rarity = (ERarity)json["Rarity"].ToInt();
            CurrentXP = json["CurrentXP"].ToInt();
            MaxXP = json["MaxXP"].ToInt();
            List <object> tmpAttributes = (List<object>)json["Attributes"];
            Attributes = new AttributeData[tmpAttributes.Count];
            for (int a = 0; a < Attributes.Length; a++)
            {
                IDictionary<string, object> attr = (IDictionary<string, object>)tmpAttributes[a];
                Attributes[a] = new AttributeData() { Attribute = attr["Type"].ToEnum<EAttribute>(), Level = attr["Level"].ToInt() };
            }
        }

        public override string ToString()
        {
            StringBuilder output = new StringBuilder();
            output.Append("Item: ");
            output.Append(ItemType);
            output.Append(", ID: ");
            output.Append(ItemID);
            output.Append(", Rarity: ");
            output.Append(Rarity);
            output.Append(", Experience: ");
            output.Append(CurrentXP);
            output.Append("/");
            output.Append(MaxXP);
            output.Append(", Attributes: ");
            if (Attributes.Length == 0)
                output.Append("None");
            else
            {
                bool hadPrevious = false;
                for (int a = 0; a < Attributes.Length; a++)
                {
                    if(hadPrevious)
                        output.Append(", ");
                    output.Append(Attributes[a].Attribute);
                    output.Append(": ");
                    output.Append(Attributes[a].Level);
                    hadPrevious = true;
                }
            }
            return output.ToString();
        }

        #region Enums and Structs
        public enum ERarity
        {
            GREY = 1,
            GREEN,
            BLUE,
            VIOLET,
            RED,
            GOLD,
            CRYSTAL
        }

        /// <summary>
        /// Attribute struct containing attribute and level.
        /// </summary>
        public struct AttributeData
        {
            /// <summary>
            /// Attribute - Type
            /// </summary>
            public EAttribute Attribute;
            /// <summary>
            /// Attribute - Level
            /// </summary>
            public int Level;
        }
        /// <summary>
        /// Enum Attribute defining the possible attributes for a gem.
        /// </summary>
        public enum EAttribute
        {
            /// <summary>
            /// Attribute CRIT_CH(ance)
            /// </summary>
            CRIT_CH = 1,
            /// <summary>
            /// Attribute CRIT_DMG
            /// </summary>
            CRIT_DMG,
            /// <summary>
            /// Attribute CRIT_DEF(ance)
            /// </summary>
            CRIT_DEF,
            /// <summary>
            /// Attribute HEAL_RCV (HP Regen)
            /// </summary>
            HEAL_RCV,
            /// <summary>
            /// Attribute ELE_DMG (Elementar Damage)
            /// </summary>
            ELE_DMG,
            /// <summary>
            /// Attribute PHYS_DMG (Physical Damage)
            /// </summary>
            PHYS_DMG,
            /// <summary>
            /// Attribute MAGIC_DMG (Magic Damage)
            /// </summary>
            MAGIC_DMG,
            /// <summary>
            /// Attribute ELE_DEF (Elementar Defense)
            /// </summary>
            ELE_DEF,
            /// <summary>
            /// Attribute PHYS_DEF (Physical Defense)
            /// </summary>
            PHYS_DEF,
            /// <summary>
            /// Attribute MAGIC_DEF (Magic Defense)
            /// </summary>
            MAGIC_DEF,
            /// <summary>
            /// Attribute DODGE (Dodge Chance)
            /// </summary>
            DODGE,
            /// <summary>
            /// Attribute PRECISION (Precision Chance)
            /// </summary>
            PRECISION,
            /// <summary>
            /// Attribute TOTAL_DMG (Total Damage)
            /// </summary>
            TOTAL_DMG,
            /// <summary>
            /// Attribute TOTAL_DEF (Total Defense)
            /// </summary>
            TOTAL_DEF,
            /// <summary>
            /// Attribute ANCIENT_MAGIC (Ancient Magic)
            /// </summary>
            ANCIENT_MAGIC
        }
        #endregion
    }
}
