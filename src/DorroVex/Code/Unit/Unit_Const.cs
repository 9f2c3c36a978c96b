/*
 * Builds a unit from its type and upgrade levels. The full constructor reads stats from
 * UnitConfig, spawns the prefab, hooks the animation's attack callbacks to this class's attack
 * methods and files the object under a shared per-type folder. It then applies difficulty scaling
 * and a small random position offset. The short constructor sets only the type, the conditions and
 * Master. Both apply moat resistance when that skill value is present.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public abstract partial class Unit: BetterObjectForUnit {

    public UnitSoundPlayer unitSoundPlayer;

    protected int dmg;
    protected float attackRange;

    protected Vector2 finalPositionOffset;
    private Vector2 jumpOffset;
    private readonly Vector2 JUMP_OFFSET_MAX = new Vector2(0, 0.75f);

    private float attackTimer = 0;
    protected float attackCooldown;

    public Unit(UnitType type, int[] levels, int dataPosX, int dataPosY, bool isFriendly) {
        this.type = type;
        currentLevels = levels;
        UnitConfig uConfig = UnitConfig.Get(type);
        isRanged = uConfig.IsRanged;
        MovementSpeed = uConfig.GetFinalMovement(currentLevels);
        dmg = uConfig.GetFinalDamage(currentLevels);
        requiredSpaceInBarracks = uConfig.Slots;
        attackRange = uConfig.GetFinalRange(currentLevels);
        attackType = uConfig.AttackType;

        CreateFromPrefab(Type.ToString(), "Unit/" + Type.ToString().ToLower());
        unitSoundPlayer = gameObject.GetComponent<UnitSoundPlayer>();
        unitSoundPlayer.TypedKey = "UNIT_" + type.ToString();

        unitsAnimation = animationGameObject.GetComponent<AUnitsAnimation>();
        unitsAnimation.LocalStart();
        if (type != UnitType.HERO) unitsAnimation.UnitSkin = GameData.GetUnitSkin(type, isFriendly);
        // The animation drives combat timing: BeginAttack runs when an attack animation starts,
        // and PerformAttack runs when it completes.
        unitsAnimation.OnAttackComplete = PerformAttack;
        unitsAnimation.OnAttackBegin = BeginAttack;

        // Attack speed is in attacks per second, so its reciprocal gives seconds between attacks;
        // a speed of 2 gives a 0.5 s cooldown.
        attackCooldown = 1f / uConfig.GetFinalAtkSpeed(currentLevels);
        unitsAnimation.SetAttackDelay(attackCooldown);

        // The folder is created once per type name, the name plus "S", so every later unit of that
        // type joins the existing folder.
        if (!folders.ContainsKey(Type.ToString())) {
            GameObject folder = new GameObject(Type.ToString() + "S");
            folder.transform.parent = root.transform;
            folders.Add(Type.ToString(), folder);
        }
        transform.parent = folders[Type.ToString()].transform;

        position = new Vector2(0, 0);
        IsFriendlySetter = isFriendly;

        healthBar = new SimpleHealthBar(transform, unitsAnimation.BarOffsetY, false, !isFriendly, -2f);
        MaxHealth = uConfig.GetFinalHealth(currentLevels);
        CurrentHealth = MaxHealth;

        this.dataPosX = dataPosX;
        this.dataPosY = dataPosY;
        DataPosX = dataPosX;
        DataPosY = dataPosY;

        directionalSlow = 1f;
        path = null;

        ResetWaitInBarracks();
        conditions = new Dictionary<ConditionType, Condition>();

        // Scaling applies on top of the level-based stats, and CurrentHealth is reset so the unit
        // starts at its scaled full health.
        MaxHealth = ScalingManager.GetScaledUnitLife(MaxHealth, isFriendly);
        CurrentHealth = MaxHealth;
        dmg = ScalingManager.GetScaledUnitDamage(dmg, isFriendly);

        // Next(0, 300) returns 0 to 299, so each axis gets 0 to 0.299; a roll of 150 gives 0.15.
        float finalOffsetX = UnitManager.Instance.GetRandUnitPush.Next(0, 300) / 1000f;
        float finalOffsetY = UnitManager.Instance.GetRandUnitPush.Next(0, 300) / 1000f;

        finalPositionOffset = new Vector2(finalOffsetX, finalOffsetY);
        Push(finalPositionOffset.x, finalOffsetY);

        unitCreated = true;
        UpdateShadowPosition();

        Master = this;

        // The spawn sound plays only for friendly units in PVE.
        if (Main.gameplayType == GameplayType.PVE && isFriendly) {
            unitSoundPlayer.PlayOnSpawn();
        }

		if (Skills.Forseti.AutoApplyMoatResistance != null) {
			ApplyCondition(new Conditions.MoatResistance(Skills.Forseti.AutoApplyMoatResistance.Value));
		}
    }

    /// <summary>
    /// Skips the prefab, stats and health bar, leaving those fields unset.
    /// </summary>
    public Unit(UnitType type) {
		this.type = type;
		conditions = new Dictionary<ConditionType, Condition>();
        Master = this;

		if (Skills.Forseti.AutoApplyMoatResistance != null)
		{
			ApplyCondition(new Conditions.MoatResistance(Skills.Forseti.AutoApplyMoatResistance.Value));
		}
	}
}
