/*
 * Adapts a Building to ATarget. Damage goes straight into its health, conditions are ignored, and
 * friendliness comes from the game mode rather than the building.
 */
using UnityEngine;



public class TargetBuilding : ATarget
{
    private Building building;

    public TargetBuilding( Building building )
    {
        this.building = building;
    }



    #region implementation of ATarget

    public override bool IsDestroyed {
        get {
            // A null building counts as destroyed; the other members read the building without
            // this check.
            return building == null || building.IsDestroyed;
        }
    }

    public override Vector3 GetPosition {
        get {
            return building.Position;
        }
    }

    public override Vector3 GetCenterPosition {
        get {
            return building.BuildingVector();
        }
    }

    public override void Hit( int damageValue, Unit damageSource, Unit.DAMAGE_SOURCE_FLAG damageSourceFlag )
    {
        building.CurrentHealth -= damageValue;
    }

    public override int GetCurrentHealth() {
        return building.CurrentHealth;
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
            return true;
        }
    }

    public override bool IsFriendly
    {
        get {
            // Buildings are enemies in DEFENCE play and friendly in every other mode.
            if ( Main.gameplayType == GameplayType.DEFENCE ) return false;
            return true;
        }
    }


    public override bool CompareTo( object target )
    {
        // Matches only an object whose runtime type is exactly Building, then compares references;
        // TargetUnit uses is instead.
        if ( target.GetType() == typeof( Building ) ) return ( Building ) target == building;
        return false;
    }


    public override T GetBody<T>()
    {
        // GetBody likewise needs T to be exactly Building.
        if ( typeof( T ) == typeof( Building ) ) return ( T ) ( object ) building;
        return null;
    }

    #endregion

}
