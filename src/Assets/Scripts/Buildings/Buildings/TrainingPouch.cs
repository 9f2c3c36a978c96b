/*
 * Building loaded from the TRAINING_POUCH config whose health bar is reset to maximum health after
 * every health change, so it always appears full.
 */
using UnityEngine;

public class TrainingPouch : Building
{
    public TrainingPouch()
        : base()
    {
    }

    public TrainingPouch(int x, int y, int level)
        : base(x, y, level)
    {
    }

    protected override void Initialize()
    {
        buildingConfig = BuildingConfig.Load(BUILDING_TYPE.TRAINING_POUCH);
        base.Initialize();
    }

    protected override void OnHealthChange(int diff)
    {
        base.OnHealthChange(diff);
        healthBar.CurrentValue = MaxHealth;
    }
}
