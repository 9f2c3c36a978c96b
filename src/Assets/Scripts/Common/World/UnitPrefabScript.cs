/*
 * Plays one unit animation using the state and direction set on the component.
 */
using UnityEngine;

class UnitPrefabScript : MonoBehaviour
{
    public UnitsAnimation UnitAnimation;
    public AUnitsAnimation.Direction AnimationDirection = AUnitsAnimation.Direction.FrontRight;
    public AUnitsAnimation.State AnimationState = AUnitsAnimation.State.Idle;

    public void Start()
    {
        // The animation is started before its state and direction are set, and Update advances it
        // every frame after that.
        UnitAnimation.LocalStart();
        UnitAnimation.CurrentAnimationState = AnimationState;
        UnitAnimation.CurrentAnimationDirection = AnimationDirection;
    }

    public void Update()
    {
        UnitAnimation.Animate();
    }
}
