/*
 * Raises movement speed, either permanently or for a set duration depending on which constructor
 * is used.
 */
using UnityEngine;

namespace Conditions
{
    public class Bravery : Condition
    {
        private float movementMultiplier;
        /// <summary>
        /// Whichever constructor runs overwrites this initial value.
        /// </summary>
        private bool canExpire = true;

        public Bravery(float movementMultiplier)
            : base(ConditionType.BRAVERY, 0, 1)
        {
            this.movementMultiplier = movementMultiplier;
            IsPositive = true;
            canExpire = false;
        }

        public Bravery(float movementMultiplier, float duration)
            : base(ConditionType.BRAVERY, duration, 1)
        {
            this.movementMultiplier = movementMultiplier;
            IsPositive = true;
            canExpire = true;
        }

        public override bool Expired
        {
            // The permanent form never expires however low TimeLeft falls, and only the timed form
            // checks it.
            get { return canExpire && TimeLeft <= 0; }
        }

        public override float GetMovementSpeedMultiplier()
        {
            return movementMultiplier;
        }

        public override void MergeWith(Condition similarCondition)
        {
            // The faster multiplier is kept. canExpire stays as it was on this instance, so
            // merging a timed Bravery into a permanent one does not make it expire.
            movementMultiplier = Mathf.Max(movementMultiplier, (similarCondition as Bravery).movementMultiplier);
            base.MergeWith(similarCondition);
        }
    }
}
