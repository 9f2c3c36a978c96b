/*
 * A permanent, dispellable buff that cancels an incoming hit entirely with probability chance.
 */
using System;
using UnityEngine;

namespace Conditions
{
    /// <summary>
    /// Skill: Jarl tier 2A
    /// </summary>
    public class Evasion : Condition
    {
        private float chance;

        public Evasion(float chance) :
            base(ConditionType.EVASION, 0, 1)
        {
            IsPositive = true;
            CannotBeDispelled = false;

            this.chance = chance;
        }

        public override bool Expired
        {
            get { return false; }
        }

        public override int BeforeDamageIsTaken(int damage, Unit affected, Unit damageOwner, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag)
        {
            // On success the whole hit is dropped, so a chance of 0.1 dodges about one hit in ten.
            // The floating text appears only for friendly units.
            if (UnityEngine.Random.value < chance)
            {
                if (affected.IsFriendly == true)
                {
                    SpecialMath.SpawnFloatingCombatText(Translate.Simple("FloatingCombatText.Evade"), affected.position, affected.unitsAnimation.BarOffsetY, 1.0f, -8.0f, 1.25f, 0.45f, 2.5f);
                }
                return 0;
            }
            return damage;
        }
    }
}
