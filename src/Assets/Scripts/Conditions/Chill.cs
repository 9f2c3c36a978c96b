/*
 * A timed, undispellable debuff that scales movement and attack speed by two multipliers and plays
 * an ice-hit effect where the unit stands when it starts. Merging keeps the smaller of each
 * multiplier, so reapplying Chill can only slow the unit further and never restores speed.
 */
using UnityEngine;

namespace Conditions
{
    //Skill: Morgrim Tier 1
    /// <summary>
    /// Unit moves and attack some amount slower.
    /// </summary>
    public class Chill : Condition
    {
        private float movementSpeedMultiplier;
        private float attackSpeedMultiplier;

        public Chill(float duration, float movementSpeedMultiplier, float attackSpeedMultiplier)
            : base(ConditionType.CHILL, duration, 1)
        {
            IsPositive = false;
            CannotBeDispelled = true;

            this.movementSpeedMultiplier = movementSpeedMultiplier;
            this.attackSpeedMultiplier = attackSpeedMultiplier;
        }

        public override float GetMovementSpeedMultiplier()
        {
            return movementSpeedMultiplier;
        }

        public override float GetAttackSpeedMultiplier()
        {
            return attackSpeedMultiplier;
        }

        public override void MergeWith(Condition similarCondition)
        {
            base.MergeWith(similarCondition);

            // Each multiplier is merged on its own: merging 0.8/0.9 with 0.9/0.7 yields 0.8
            // movement and 0.7 attack.
            movementSpeedMultiplier = Mathf.Min(movementSpeedMultiplier, (similarCondition as Chill).movementSpeedMultiplier);
            attackSpeedMultiplier = Mathf.Min(attackSpeedMultiplier, (similarCondition as Chill).attackSpeedMultiplier);
        }

        public override void OnActivate(Unit affected)
        {
            XffectElementScript xs = XffectManager.GetXffect("FxPrefabs/xIceBallHit", XffectManager.XffectType.ICEBALL_HIT, null);
            // The effect is placed at the unit's position at depth -5 and is not parented, so it
            // stays where the unit was when chilled.
            xs.transform.position = new Vector3(affected.x, affected.y, -5f);
        }
    }
}
