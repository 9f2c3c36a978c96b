/// <summary>
/// Indexes of a hero's attributes (Hero.Attributes), as HeroUnit.GetCurrentAttributeValue takes them.
/// </summary>
public static class AttributeType
{
    public const int Attribute1 = 0;
    public const int Attribute2 = 1;
}
