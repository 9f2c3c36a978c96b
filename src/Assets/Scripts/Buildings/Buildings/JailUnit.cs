/// <summary>
/// A unit or hero held in a Jail; it is released when the jail is destroyed.
/// </summary>
public class JailUnit {

    public bool isHeroic;

    // hero
    public HeroType hType;
    public int level;
    public TalentType talentType;
    public int talentLevel;
    public int skillLevel;

    // unit
    public Unit.UnitType type;
    public int[] levels;
}
