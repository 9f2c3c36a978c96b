/*
 * Wall built on Connectable with automatic connection turned off. When its health reaches zero, it
 * applies the current linked condition's destroyer effect after the base handling.
 */
using UnityEngine;

public class Wall : Connectable
{
    public Wall()
        : base(false) // do not connect automatically (without anim)
    {
    }

    public Wall(int x, int y, int level)
        : base(false, x, y, level)
    {        
    }

    protected override void Initialize()
    {
        buildingConfig = BuildingConfig.Load(BUILDING_TYPE.WALL);
        base.Initialize();
    }

    protected override void HealthZero()
    {
        base.HealthZero();
        LinkedConditions.LinkedCondition.ApplyDestroyerEffect();
    }
}
