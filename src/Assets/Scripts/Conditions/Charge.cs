/*
 * A permanent condition that makes a unit charge at its target, moving five times faster until it
 * gets close, then going on cooldown. Each Update runs one of four phases in priority order:
 * counting down the cooldown, charging, picking up a new target, or checking whether the stored
 * target is in range to start a charge. currentDuration and currentCooldown hold the phase between
 * frames. GetMovementSpeedMultiplier reads currentDuration, so the speed boost lasts exactly as
 * long as the charge does.
 */
using System;
using UnityEngine;

namespace Conditions
{
    //Skill: Hagbard Tier 1
    public class Charge : Condition
    {
        private float maxChargeDuration;
        private float cooldown;
        /// <summary>
        /// Ranges are stored squared so they compare directly with DistanceSquared; for example, a
        /// minUseRange of 2 is stored as 4.
        /// </summary>
        private float minUseRangeSQ;
        private float maxUseRangeSQ;
        private float stunDurationOnConnect;

        private float currentCooldown;
        private float currentDuration;
        private Unit currentTarget;

        /// <summary>
        /// Set only when the rare alternate shout starts a charge, so the matching connect text
        /// appears for that charge alone.
        /// </summary>
        private bool requireShoutOnConnect = false;

        public Charge(float maxChargeDuration, float cooldown, float minUseRange, float maxUseRange, float stunDurationOnConnect)
            : base(ConditionType.CHARGE, 0, 1)
        {
            CannotBeDispelled = true;
            IsPositive = true;
            this.maxChargeDuration = maxChargeDuration;
            this.cooldown = cooldown;
            this.minUseRangeSQ = minUseRange * minUseRange;
            this.maxUseRangeSQ = maxUseRange * maxUseRange;
            this.stunDurationOnConnect = stunDurationOnConnect;
        }

        /// <summary>
        /// The condition never expires on its own and is not dispellable, so it stays on the unit.
        /// </summary>
        public override bool Expired
        {
            get { return false; }
        }

        public override void Update(Unit affected)
        {
            base.Update(affected);
            if (affected == null || affected.IsDead)
                return;

            // A positive cooldown blocks every other phase, including target checks.
            if (currentCooldown > 0)
                currentCooldown -= Time.deltaTime;
            else if (currentDuration > 0)
            {
                currentDuration -= Time.deltaTime;
                if (currentDuration <= 0)
                    currentCooldown = cooldown;
                // If the target dies or is lost mid-charge, the charge ends and the cooldown
                // starts.
                if (currentTarget == null || currentTarget.IsDead)
                {
                    currentDuration = 0;
                    currentCooldown = cooldown;
                }
                else
                {
                    float distanceSQ = SpecialMath.DistanceSquared(affected.position, currentTarget.position);
                    // Coming within minimum range counts as connecting, which ends the charge
                    // early.
                    if (distanceSQ <= minUseRangeSQ) //reached the target
                    {
                        currentDuration = 0;
                        currentCooldown = cooldown;
                        if (stunDurationOnConnect > 0)
                        {
                            currentTarget.ApplyCondition(new Stun(stunDurationOnConnect));
                        }
                        if (requireShoutOnConnect)
                        {
                            SpecialMath.SpawnFloatingCombatText(Translate.Simple("FloatingCombatText.ChargeAltConnect"), affected.position, affected.unitsAnimation.BarOffsetY, 1.0f, -8.0f, 1.25f, 0.45f, 2.5f);
                            requireShoutOnConnect = false;
                        }
                    }
                }
            }
            else if (currentTarget == null || currentTarget.IsDead)
            {
                // A living stored target is kept even if affected.Target changes; it is replaced
                // only once it is null or dead.
                if (affected.Target != currentTarget)
                    currentTarget = affected.Target;
            }
            else
            {
                float distanceSQ = SpecialMath.DistanceSquared(affected.position, currentTarget.position);
                // With ranges 2 and 10, a distance of 5 gives 25, which lies within 4..100, so the
                // charge starts.
                if (distanceSQ <= maxUseRangeSQ && distanceSQ >= minUseRangeSQ)
                {
                    currentDuration = maxChargeDuration;
                    if (affected.IsFriendly == true)
                    {
                        // Random.value lies in [0,1], so the alternate shout shows about 2% of the
                        // time.
                        if (UnityEngine.Random.value >= 0.98f)
                        {
                            SpecialMath.SpawnFloatingCombatText(Translate.Simple("FloatingCombatText.ChargeAlt"), affected.position, affected.unitsAnimation.BarOffsetY, 1.0f, -8.0f, 1.25f, 0.45f, 2.5f);
                            requireShoutOnConnect = true;
                        }
                        else
                        {
                            SpecialMath.SpawnFloatingCombatText(Translate.Simple("FloatingCombatText.Charge"), affected.position, affected.unitsAnimation.BarOffsetY, 1.0f, -8.0f, 1.25f, 0.45f, 2.5f);
                            requireShoutOnConnect = false;
                        }
                    }
                }
            }
        }

        public override float GetMovementSpeedMultiplier()
        {
            return currentDuration <= 0 ? 1 : 5;
        }
    }
}
