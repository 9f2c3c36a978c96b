/*
 * Describes one reward line of a special offer: a count, a text clip type and a background flag.
 * Subclasses add which bottle or which resource category is granted.
 */
using UnityEngine;

[System.Serializable]
public abstract class SpecialOfferReward
{
    #region Properties

    public int Count { get; set; }

    [System.Obsolete("Użyj ClipType")]
    public string TextsStyle { get; set; }

    public en_ClipTypes ClipType { get; set; }

    #endregion

    public bool DisplayBackground { get; set; }

    /// <summary>
    /// The background is shown unless a caller turns it off after construction.
    /// </summary>
    public SpecialOfferReward()
    {
        this.DisplayBackground = true;
    }
}

[System.Serializable]
public class SpecialOfferReward_Bottle : SpecialOfferReward
{
    public Bottle Type { get; set; }
}

[System.Serializable]
public class SpecialOfferReward_Resource : SpecialOfferReward
{
    /// <summary>
    /// The explicit numbers keep stored values stable if the list is reordered, with zero as the
    /// unset case.
    /// </summary>
    public enum en_ResourcesTypes
    {
        Unknown = 0,
        Premium = 1,
        Primary = 2,
        Secondary = 3,
        Knowledge = 4,
        Trophies = 5,
        Workers = 6,
        Crafters = 7,
    }

    public en_ResourcesTypes Type { get; set; }
}
