namespace Item
{
    /// <summary>
    /// Kind of an item, as the item data names it ("Type").
    /// </summary>
    public enum ItemType
    {
        GEM = 0
    }
}
