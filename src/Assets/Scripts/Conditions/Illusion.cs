/*
 * Gives its bearer a damage multiplier, half attack speed and 10% faster movement, and never
 * expires. When the bearer dies it explodes, dealing true damage to enemies within RADIUS. While
 * the parent hero lives, it may also respawn a weaker copy through Skills.Delling.SpawnIllusion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Conditions
{
    //Skill: Siv Tier 1B
    public class Illusion : Condition
    {
        public const float RADIUS = 3.5f;

        private float damageMultiplier;
        private int explosionDamage;
        private HeroUnit parent;
        private float ressurectChance;

        /// <summary>
        /// A duration of float.MaxValue together with Expired always returning false keeps the
        /// condition on for the unit's whole life.
        /// </summary>
        public Illusion(HeroUnit parent, float damageMultiplier, int explosionDamage, float ressurectChance) :
            base(ConditionType.ILLUSION, float.MaxValue, 1) 
        {
            IsPositive = true;

            this.damageMultiplier = damageMultiplier;
            this.explosionDamage = explosionDamage;
            this.parent = parent;
            this.ressurectChance = ressurectChance;
        }

        public override bool Expired
        {
            get { return false; }
        }

        public override float GetDamageDealtMultiplier()
        {
            return damageMultiplier;
        }

        public override float GetAttackSpeedMultiplier()
        {
            return 0.5f;
        }

        public override float GetMovementSpeedMultiplier()
        {
            return 1.1f;
        }

        public override void OnDeath(Unit affected)
        {
            XffectElementScript effectObj = XffectManager.GetXffect("FxPrefabs/DellingMinionExplosion", XffectManager.XffectType.DELLING_MINION_EXPLODE);
            effectObj.gameObject.transform.localPosition = new Vector3(affected.position.x, affected.position.y,-5);

            // Each victim is credited to the parent hero as affected by a skill, since the hits
            // themselves have no owner.
            List<Unit> victims = Skill.GetUnitsInRadius(affected.position, !affected.IsFriendly, RADIUS, int.MaxValue);
            foreach (Unit unit in victims)
            {
                unit.Hit(explosionDamage, null, Unit.DAMAGE_SOURCE_FLAG.SPELL | Unit.DAMAGE_SOURCE_FLAG.TRUE_DAMAGE);
                unit.SpawnDamageCombatText(unit.LastDamageTakenValue);
                Skill.OnUnitAffectedBySkill(parent, unit);
            }

            // The respawn happens with probability ressurectChance, and a null or dead parent
            // prevents it.
            if (parent != null && parent.IsAlive && ressurectChance > UnityEngine.Random.value)
            {
                // The copy gets half of this unit's max health and half the explosion damage, both
                // rounded up, plus half the damage multiplier. For example, 301 health and 25
                // damage become 151 and 13, so each generation is weaker than the last.
                Skills.Delling.SpawnIllusion(parent, Mathf.CeilToInt(affected.MaxHealth / 2f), damageMultiplier / 2f, Mathf.CeilToInt(explosionDamage / 2f), true);
            }
        }
    }
}
