/*
 * Turns its bearer into a pulsing damage source. Every TICK_TIME seconds it slows and damages
 * nearby enemies, and if the bearer can attack buildings it also damages buildings around it.
 * Expiry follows the ticksLeft counter rather than the base timer, and the base duration is set to
 * ticks × TICK_TIME so the two agree at the start. Merging keeps the larger of each stat and the
 * longer remaining pulse count. The bearer also gets a flat attack-speed multiplier and a visual
 * effect that lasts from OnActivate until OnExpire.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Conditions
{
    //Skill: Kvasir1B
    public class Bladestorm : Condition
    {
        private int ticksLeft;
        private float currentTickTime;
        private int damagePerTick;
        private float debuff;

        private HeroUnit caster;
        private float TICK_TIME;
        private float attackSpeedMultiplier;

        /// <summary>
        /// Example: ticks 5 and TICK_TIME 0.5 give a base duration of 2.5 seconds and five pulses.
        /// The first pulse comes after 0.5 seconds because currentTickTime starts at a full
        /// interval.
        /// </summary>
        public Bladestorm(int ticks, int damagePerTick, float debuff, float TICK_TIME, HeroUnit caster, float attackSpeedMultiplier)
            : base(ConditionType.BLADESTORM, ticks * TICK_TIME, 1)
        {
            this.TICK_TIME = TICK_TIME;
            ticksLeft = ticks;
            currentTickTime = TICK_TIME;
            this.damagePerTick = damagePerTick;
            this.debuff = debuff;
            this.caster = caster;
            this.attackSpeedMultiplier = attackSpeedMultiplier;

            IsPositive = true;
        }

        public override void Update(Unit affected)
        {
            base.Update(affected);
            currentTickTime -= Time.deltaTime;
            if (currentTickTime <= 0)
            {
                // The count drops before the damage is dealt, so the last pulse still fires and
                // Expired turns true right after it.
                ticksLeft--;
                currentTickTime = TICK_TIME;

                // Units are gathered within radius 2 of the bearer, while the building sweep below
                // uses the larger radius 3.
                List<Unit> enemies = Skill.GetUnitsInRadius(affected.position, !affected.IsFriendly, 2, int.MaxValue);

                foreach (Unit enemy in enemies)
                {
                    if (enemy.IsAlive)
                    {
                        // A fresh one-second Slowness is applied on every pulse, so the slow
                        // lingers about a second past the last pulse.
                        enemy.ApplyCondition(new Slowness(debuff, 1));
                        enemy.Hit(damagePerTick, affected, Unit.DAMAGE_SOURCE_FLAG.SPELL | Unit.DAMAGE_SOURCE_FLAG.MAGICAL);
                        enemy.SpawnDamageCombatText(enemy.LastDamageTakenValue);
                        Skill.OnUnitAffectedBySkill(caster, enemy);
                    }
                }
                if (affected.CanAttackBuildings == true)
                {
                    List<Building> BuildingsInRange = Map.ListBuildingsInRadius(affected.position, 3f, true);
                    // Building damage is derived from damagePerTick by
                    // Skill.GetDamageVersusBuildings, computed once per pulse and applied to every
                    // building in range that is not destroyed.
                    int damage = Skill.GetDamageVersusBuildings(damagePerTick);
                    for (int i = 0; i < BuildingsInRange.Count; i++)
                    {
                        if(!BuildingsInRange[i].IsDestroyed)
                            BuildingsInRange[i].CurrentHealth -= damage;
                    }
                }
            }
        }

        public override float GetAttackSpeedMultiplier()
        {
            return attackSpeedMultiplier;
        }

        public override bool Expired
        {
            get { return ticksLeft <= 0; }
        }

        public override void MergeWith(Condition similarCondition)
        {
            base.MergeWith(similarCondition);

            // Each field takes the larger of the two values on its own, so the merged storm can
            // combine the ticks of one cast with the damage of another.
            ticksLeft = Mathf.Max(ticksLeft, (similarCondition as Bladestorm).ticksLeft);
            damagePerTick = Mathf.Max(damagePerTick, (similarCondition as Bladestorm).damagePerTick);
            debuff = Mathf.Max(debuff, (similarCondition as Bladestorm).debuff);
        }

        public override void OnActivate(Unit affected)
        {
            SpawnEffect("FxPrefabs/xKvasirSkill", XffectManager.XffectType.KVASIR_SKILL, affected, 5.0f);
        }

        public override void OnExpire(Unit affected)
        {
            ClearEffect();
        }
    }
}
