/*
 * Moves a body segment toward the unit it follows each frame, copying type, levels, position and
 * side from the head that owns it. The constructor registers the segment with UnitManager, and
 * movement speed and jumping are read from the head (Master).
 */
using UnityEngine;

public class MultipartUnitSegment : Unit
{
    #region Stored Parameters
    Unit unitToFollow;
    #endregion

    #region Default Parameters
    private float followDistance = 1f;
    #endregion


    public MultipartUnitSegment(Unit parent, Unit unitToFollow)
        : base(parent.Type, parent.CurrentLevels, parent.DataPosX, parent.DataPosY, parent.IsFriendly)
    {
        Master = parent;

        this.unitToFollow = unitToFollow;
        UnitManager.Instance.Add(this);
    }

    public override void Update()
    {
        cwp = new Vector2(unitToFollow.DataPosX, unitToFollow.DataPosY);
        UpdateFacingDirection(cwp);


        //If the segments are further apart than the follow distance they should move, otherwise stand still.
        isWalking = SpecialMath.DistanceSquared(position, unitToFollow.position) > followDistance;
        unitsAnimation.CurrentAnimationState = isWalking ? AUnitsAnimation.State.Move : AUnitsAnimation.State.Idle;
        if(isWalking)
        {
            cwpScreenView = Isometric.MapToScreen(cwp);

            // variables to smooth cwpScreenView
            float moveDelta = Time.deltaTime * Master.MovementSpeed * directionalSlow * Master.MovementSpeedSlow * (Master.IsJumping ? 4f : 1f);
            float rateX = Mathf.Abs(cwpScreenView.x - x);
            float rateY = Mathf.Abs(cwpScreenView.y - y);
            float totalRate = rateX + rateY;
            // The step is split in proportion to the remaining screen gap: a gap of 3 in x and 1
            // in y gives rateX 0.75 and rateY 0.25, so the segment heads straight at the target.
            // If both gaps are 0, no branch below runs, so the 0/0 rates go unused.
            rateX /= totalRate;
            rateY /= totalRate;

            if(cwpScreenView.x < x)
            {
                x -= moveDelta * rateX;
                // Clamps to the target so a large step cannot overshoot it.
                if(cwpScreenView.x > x)
                {
                    x = cwpScreenView.x;
                }
            }
            else if(cwpScreenView.x > x)
            {
                x += moveDelta * rateX;
                if(cwpScreenView.x < x)
                {
                    x = cwpScreenView.x;
                }
            }

            if(cwpScreenView.y < y)
            {
                y -= moveDelta * rateY;
                if(cwpScreenView.y > y)
                {
                    y = cwpScreenView.y;
                }
            }
            else if(cwpScreenView.y > y)
            {
                y += moveDelta * rateY;
                if(cwpScreenView.y < y)
                {
                    y = cwpScreenView.y;
                }
            }

            position = unityPosition;
        }

        unitsAnimation.Animate();
    }
}
