/*
 * Plays a delayed strike. setNuke stores the targets and damage values and sets the projectile
 * visuals to the same delay, and Update counts down to it. When time runs out, the projectile
 * hides and units inside the collider take damage once, and the object destroys itself five
 * seconds later.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpellNuke : MonoBehaviour
{
    public GameObject       projectileGO;

    public EasingComponent[]    projectilesEasingComponents;
    public ParticleSystem[]     projectileParticles;


    private List<Unit>          units;
    private float               percentDamage;
    private float               flatDamage;

    private float               timeleft;
    private bool                damageDone;

    private void Update()
    {
        timeleft -= Time.deltaTime;

        // damageDone keeps the strike from repeating during the wait before destruction.
        if(timeleft < 0.0f && !damageDone)
        {
            projectileGO.SetActive(false);
            AffectUnits();
            damageDone = true;
        }
        if(timeleft < -5)
        {
            Destroy(gameObject);
        }
    }
    
    private void OnDestroy()
    {
        
    }

    private void AffectUnits()
    {
        Bounds spellBounds = GetComponent<Collider2D>().bounds;
        if (units != null)
        {
            foreach (Unit unit in units)
            {
                
                if (spellBounds.Contains(unit.position))
                {
                    // Max health 300, 0.2 and 10 give 70 before scaling; health is lowered
                    // directly rather than through HitBySpell.
                    int dmg = ScalingManager.GetUltraSpellDamageScaling(Mathf.RoundToInt(unit.MaxHealth * percentDamage + flatDamage));
                    unit.CurrentHealth -= dmg;

                    SpecialMath.SpawnFloatingCombatText(-dmg, unit.position, 0f, null, 1.5f);
                }
            }
        }
    }


    public void setNuke(List<Unit> units, float percentDamage, float flatDamage, float delay)
    {
        this.units = units;
        this.percentDamage = percentDamage;
        this.flatDamage = flatDamage;

        timeleft = delay;

        // Matching easing durations and particle start delays to the delay makes the visuals
        // arrive when the damage lands.
        foreach(var komponent in projectilesEasingComponents)
        {
            foreach (var komp in komponent.actionData)
            {
                komp.duration = delay;
            }
        }

        foreach(var particle in projectileParticles)
        {
            particle.startDelay = delay;
        }
    }
}
