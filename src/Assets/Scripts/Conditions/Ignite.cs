/*
 * Burns its bearer for damagePerTick once per second, with the number of ticks taken from the
 * rounded base Duration and expiry driven by that count. Reapplying refreshes the count from the
 * merged Duration and keeps the higher damage. Heroes gain no energy from these hits, and the
 * caster is credited for each tick because the hit itself has no owner. A fire effect runs from
 * activation until expiry.
 */
using System;
using UnityEngine;

namespace Conditions
{
    /// <summary>
    /// Skill: Jarl tier 2B
    /// </summary>
    public class Ignite : Condition
    {
        private int ticksLeft;
        private float currentTickTime;
        private int damagePerTick;
        private HeroUnit caster;

        public Ignite(float duration, int damagePerTick, HeroUnit caster) :
            base(ConditionType.IGNITE, duration, 1) 
        {
            // There is one tick per second, so a 3.4-second duration gives 3 ticks, the first
            // coming after a full second.
            ticksLeft = Mathf.RoundToInt(Duration);
            currentTickTime = 1f;
            this.damagePerTick = damagePerTick;
            this.caster = caster;
        }

        public override void Update(Unit affected)
        {
            base.Update(affected);
            currentTickTime -= Time.deltaTime;
            if (currentTickTime <= 0)
            {
                ticksLeft--;
                currentTickTime = 1f;
                // ignite is unaffected by energy, so disable energy gain while taking damage
                if (affected.Type == Unit.UnitType.HERO)
                {
                    var hu = (HeroUnit)affected;
                    // Energy gain is switched off only around this Hit and restored right after
                    // it.
                    hu.CanGainEnergyOnDamageTaken = false;
                    hu.Hit(damagePerTick, null, Unit.DAMAGE_SOURCE_FLAG.DOT | Unit.DAMAGE_SOURCE_FLAG.SPELL);
                    hu.CanGainEnergyOnDamageTaken = true;
                }
                else
                {
                    affected.Hit(damagePerTick, null, Unit.DAMAGE_SOURCE_FLAG.DOT | Unit.DAMAGE_SOURCE_FLAG.SPELL);
                }
                Skill.OnUnitAffectedBySkill(caster, affected);
                affected.SpawnDamageCombatText(affected.LastDamageTakenValue);
            }
        }

        public override bool Expired
        {
            get { return ticksLeft <= 0; }
        }

        public override void MergeWith(Condition similarCondition)
        {
            base.MergeWith(similarCondition);
            // The count is recomputed from Duration after base.MergeWith has updated it, so a
            // reapplication resets the remaining ticks rather than adding to them.
            ticksLeft = Mathf.RoundToInt(Duration);
            damagePerTick = Mathf.Max(damagePerTick, (similarCondition as Ignite).damagePerTick);
        }

        public override void OnActivate(Unit affected)
        {
            SpawnEffect("FxPrefabs/xFireEffect", XffectManager.XffectType.FIRE_EFFECT, affected, 0.0f);
        }

        public override void OnExpire(Unit affected)
        {
            ClearEffect();
        }

        public override void ModifyDuration(float multiplier)
        {
            // Expired reads ticksLeft, so it is scaled together with the base timer: 4 ticks at
            // 1.5 become 6.
            ticksLeft = Mathf.RoundToInt(ticksLeft * multiplier);
            base.ModifyDuration(multiplier);
        }
    }
}
