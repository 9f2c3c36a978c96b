/*
 * Base for unit animation components. It holds the facing direction, animation state, ghost flag,
 * time scale, skin and attack callbacks. Playing the animation, the attack delay and the attack
 * spawn point are left to subclasses, and pause and unpause do nothing unless overridden.
 */
using UnityEngine;

public abstract class AUnitsAnimation : MonoBehaviour
{
    #region public delegates

    [HideInInspector]
    public System.Action OnAttackComplete;
    [HideInInspector]
    public System.Action OnAttackBegin;

    #endregion public delegates

    #region enums

    /// <summary>
    /// Directions use spaced values from 1000 to 8000; states use 1 to 3.
    /// </summary>
    public enum Direction
    {
        FrontLeft = 1000,
        FrontRight = 2000,
        Front = 3000,
        Left = 4000,
        Right = 5000,
        TopLeft = 6000,
        TopRight = 7000,
        Top = 8000,
    }

    public enum State
    {
        Idle = 1,
        Attack = 2,
        Move = 3,
    }

    #endregion

    #region properties

    public bool CanSwapAnimation
    {
        get { return canSwapAnimation; }
    }

    public virtual Material UnitSkin {
        get;
        set;
    }

    public virtual float TimeScale {
        get {
            return timeScale;
        }
        // The base only stores the value, and timeScale is 0 until something sets it.
        set {
            timeScale = value;
        }
    }

    public abstract Direction CurrentAnimationDirection { get; set; }
    public abstract State CurrentAnimationState { get; set; }
    public abstract bool IsGhost { get; set; }

    #endregion properties

    #region extra properties

    public float BarOffsetY;

    #endregion extra properties

    #region protected vars

    protected Direction currentAnimationDirection;
    protected State currentAnimationState;
    /// <summary>
    /// Starts true; CanSwapAnimation exposes it read-only.
    /// </summary>
    protected bool canSwapAnimation = true;
    protected State? pendingAnimationState = null;
    protected bool isGhost;
    protected float timeScale;

    #endregion protected vars

    #region abstract functions

    public abstract void SetAttackDelay( float attackDelay );

    public abstract void LocalStart();
    public abstract Vector2 GetAttackSpawnPosition( Vector2 defaultValue );
    public abstract void Animate();

    #endregion abstract functions

    #region virtual functions

    public virtual void PauseAnimation()
    {
    }

    public virtual void UnpauseAnimation()
    {
    }

    #endregion
}
