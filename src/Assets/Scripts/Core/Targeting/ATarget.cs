/*
 * Common interface that lets combat code aim at, damage and inspect units and buildings alike.
 * TargetUnit, TargetBuilding and the TargetEmpty placeholder implement it.
 */
using UnityEngine;



public abstract class ATarget
{
    public abstract bool IsDestroyed { get; }
    public abstract Vector3 GetPosition { get; }
    public abstract Vector3 GetCenterPosition { get; }

    public abstract void Hit( int damageValue, Unit damageSource, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag );
    public abstract void ApplyCondition( Condition condition );
    public abstract bool	IsUnit { get; }
    public abstract bool	IsBuilding { get; }
    public abstract bool	IsFriendly { get; }

    public abstract bool CompareTo( object target );
    /// <summary>
    /// In the shown implementations, GetBody returns the wrapped object when T matches its type,
    /// and null otherwise.
    /// </summary>
    public abstract T GetBody<T>() where T : class;
    public abstract int GetCurrentHealth();
}
