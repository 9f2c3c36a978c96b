/// <summary>
/// Talent of a hero. Heroes keep their talent as this value; DISABLED (0) is no talent.
/// The talents after SUPPRESSING_BLOW are the legacy ones (see LegacyTalentType).
/// </summary>
public enum TalentType
{
    DISABLED = 0,
    SCHOLAR,
    FIGHTER,
    TOUGHIE,
    RESURRECTION,
    SPRINT,
    SPEED,
    ADRENALINE,
    HYPERACTIVITY,
    TRAUMA,
    WIDE_STRIKE,
    SUPPRESSING_BLOW,
    SHIELD,
    ENERGY,
    DODGE,
    DRAGON_SKIN,
    EXECUTIONER,
    EXPLOSION,
    SOULWARDEN,
    WEAKNESS
}
