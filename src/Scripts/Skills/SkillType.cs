/// <summary>
/// Kind of a hero skill, as the skill configs name it ("Type").
/// </summary>
public enum SkillType
{
	DISABLED = 0,
	SINGLE,
	AOE,
	DEFENSE,
	MISC
}
