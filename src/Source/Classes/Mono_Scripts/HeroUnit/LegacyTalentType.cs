/// <summary>
/// Talents that are no longer given out. Talent.Create(int) turns a stored legacy talent into another one.
/// </summary>
public enum LegacyTalentType
{
    SHIELD = (int)TalentType.SHIELD,
    ENERGY = (int)TalentType.ENERGY,
    DODGE = (int)TalentType.DODGE,
    DRAGON_SKIN = (int)TalentType.DRAGON_SKIN,
    EXECUTIONER = (int)TalentType.EXECUTIONER,
    EXPLOSION = (int)TalentType.EXPLOSION,
    SOULWARDEN = (int)TalentType.SOULWARDEN,
    WEAKNESS = (int)TalentType.WEAKNESS
}
