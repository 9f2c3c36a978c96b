/*
 * Adapts a Unit to ATarget by forwarding position, health, hits, conditions and side to the unit
 * itself.
 */
using UnityEngine;



public class TargetUnit : ATarget
{
    private Unit unit;

    public TargetUnit( Unit unit )
    {
        this.unit = unit;
    }



    #region implementation of ATarget

    public override bool IsDestroyed {
        get {
            // A null unit or a dead one counts as destroyed.
            return unit == null || unit.IsDead;
        }
    }

    public override Vector3 GetPosition {
        get {
            return unit.position;
        }
    }

    public override Vector3 GetCenterPosition {
        get {
            return unit.CenterPosition;
        }
    }

    public override void Hit( int damageValue, Unit damageSource, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag )
    {
        // Going through Unit.Hit lets subclass overrides apply, such as Berserker's reduction of
        // hero damage.
        unit.Hit( damageValue, damageSource, damageSourceFlag );
    }

    public override int GetCurrentHealth() {
        return unit.CurrentHealth;
    }

    public override void ApplyCondition( Condition condition )
    {
        unit.ApplyCondition( condition );
    }

    public override bool IsUnit {
        get {
            return true;
        }
    }

    public override bool IsBuilding {
        get {
            return false;
        }
    }

    public override bool IsFriendly {
        get {
            return unit.IsFriendly;
        }
    }


    public override bool CompareTo( object target )
    {
        // The is check also matches subclasses of Unit, such as Berserker.
        if ( target is Unit ) return ( Unit ) target == unit;
        return false;
    }


    public override T GetBody<T>()
    {
        // GetBody succeeds only when T is exactly Unit, even though CompareTo accepts subclasses.
        if ( typeof( T ) == typeof( Unit ) ) return ( T ) ( object ) unit;
        return null;
    }

    #endregion

}
