/*
 * A permanent buff that, on each call to ModifyDamageDealtFlag, rolls against critChance and adds
 * the TRUE_DAMAGE flag on success. A critChance of 0.2 adds it about one time in five.
 */
using System;
using UnityEngine;

namespace Conditions
{
    //Skill: Lars Tier 1A
    public class CriticalDamageDealer : Condition
    {
        private float critChance;

        public CriticalDamageDealer(float critChance)
            : base(ConditionType.CRITICAL_DAMAGE_DEALER, 0, 1)
        {
            IsPositive = true;
            CannotBeDispelled = false;

            this.critChance = critChance;
        }

        public override bool Expired
        {
            get { return false; }
        }

        public override void ModifyDamageDealtFlag(ref Unit.DAMAGE_SOURCE_FLAG flag)
        {
            if (UnityEngine.Random.value < critChance)
            {
                flag = flag | Unit.DAMAGE_SOURCE_FLAG.TRUE_DAMAGE;
            }
        }
    }
}
