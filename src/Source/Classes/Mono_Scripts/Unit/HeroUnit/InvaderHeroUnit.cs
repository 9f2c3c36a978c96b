public class InvaderHeroUnit : ESRUnit
{
    private InvaderHeroUnit(int dataPosX, int dataPosY, bool friendly, Hero heroArg)
        : base(dataPosX, dataPosY, friendly, heroArg, 1.5f)
    {
    }
    /// <summary>
    /// Creates an InvaderHeroUnit for Invasion, caution, this constructor is meant for invasion only
    /// </summary>
    public static InvaderHeroUnit Create(int dataPosX, int dataPosY, bool friendly, Hero heroArg)
    {
        var invaderHeroUnit = new InvaderHeroUnit(dataPosX, dataPosY, friendly, heroArg);

        invaderHeroUnit.Hero.Skill.OnHeroSpawn(invaderHeroUnit);
        return invaderHeroUnit;
    }
}
