/*
 * Builds a shrunken copy of a hero on the same side, using a copied Hero, with its energy bar,
 * level label and aura hidden.
 */
using UnityEngine;

public class IllusionUnit : ESRUnit
{
    /// <summary>
    /// The scale is the parent's ESRUnit scale (or 1) divided by shrinkFactor, so 1.5 with a factor
    /// of 3 gives 0.5.
    /// </summary>
    private IllusionUnit(HeroUnit parent, int dataPosX, int dataPosY, int shrinkFactor)
        : base(
             dataPosX,
             dataPosY,
             parent.IsFriendly,
             parent.Hero.Copy(true, true),
             ((parent is ESRUnit) ? (parent as ESRUnit).Scale : 1) / shrinkFactor)
    {
        energyBar.Hide();
        heroLevelLabel.gameObject.SetActive(false);
        if (aura != null)
            aura.SetActive(false);

        healthBar.SetScale(2);
    }
    /// <summary>
    /// The constructor is private, so this is the only way to build one, and the skill's
    /// OnHeroSpawn runs on the finished unit.
    /// </summary>
    public static IllusionUnit Create(HeroUnit parent, int dataPosX, int dataPosY, int shrinkFactor)
    {
        var ministreetUnit = new IllusionUnit(parent, dataPosX, dataPosY, shrinkFactor);

        ministreetUnit.Hero.Skill.OnHeroSpawn(ministreetUnit);
        return ministreetUnit;
    }
}
