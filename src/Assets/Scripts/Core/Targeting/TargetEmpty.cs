/*
 * Shared placeholder target with no body. It reports itself destroyed, sits at the origin, has
 * zero health, matches nothing, returns no body and ignores hits and conditions. The private
 * constructor makes Get the only instance, so it can be compared by reference.
 */
using UnityEngine;



public class TargetEmpty : ATarget
{
    private TargetEmpty() { }

    private static TargetEmpty instance = new TargetEmpty();
    public static TargetEmpty Get {
        get {
            return instance;
        }
    }

    #region implementation of ATarget

    /// <summary>
    /// Being destroyed, it fails any IsDestroyed check that a living real target would pass.
    /// </summary>
    public override bool IsDestroyed {
        get {
            return true;
        }
    }

    public override Vector3 GetPosition {
        get {
            return StaticDefinition.Vector3Zero;
        }
    }

    public override Vector3 GetCenterPosition {
        get {
            return StaticDefinition.Vector3Zero;
        }
    }

    public override void Hit( int damageValue, Unit damageSource, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag )
    {
    }

    public override int GetCurrentHealth() {
        return 0;
    }

    public override void ApplyCondition( Condition condition )
    {
    }

    public override bool IsUnit {
        get {
            return false;
        }
    }

    public override bool IsBuilding {
        get {
            return false;
        }
    }

    public override bool IsFriendly {
        get {
            return false;
        }
    }


    public override bool CompareTo( object target )
    {
        return false;
    }


    public override T GetBody<T>()
    {
        return null;
    }

    #endregion

}
