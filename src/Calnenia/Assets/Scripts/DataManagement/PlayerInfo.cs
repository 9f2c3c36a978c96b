/*
 * Holds one player's state: two resource counters with their limits and generator counts, guild
 * points, a nickname, per-unit level arrays and guild upgrade levels. Values are set through Load
 * and Set methods, and Add and Spend then change the resource counters. Guild upgrade levels are
 * loaded one key at a time, and GetGuildMod turns a level into a multiplier through
 * GuildUpgradeConfig.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerInfo {

	int primary;
    int primaryGenerators;
	int secondary;
    int secondaryGenerators;
	int primaryLimit;
	int secondaryLimit;
    long guildPoints;

    bool isUpgradesCleared;

    string nick;


	/// <summary>
	/// Each unit starts with four zero levels until LoadUnitsLevels swaps in whatever array the
	/// package supplies.
	/// </summary>
	int[] vikingLevels = new int[4];
	int[] shieldmaidenLevels = new int[4];
	int[] thiefLevels = new int[4];
	int[] destroyerLevels = new int[4];
	int[] dragonLevels = new int[4];
	int[] witchLevels = new int[4];
	int[] berserkerLevels = new int[4];
	int[] valkyrieLevels = new int[4];

    /// <summary>
    /// A key that has not been loaded reads as -1 through GetGuildUpgradesLevels.
    /// </summary>
    Dictionary<GuildUpgradeConfig.GUILD_UPGRADE, int> guildUpgradesLevels = new Dictionary<GuildUpgradeConfig.GUILD_UPGRADE, int>();

	public PlayerInfo() { }

    /// <summary>
    /// Returns the stored array itself, so writing into it changes this player's levels.
    /// </summary>
    public int[] VikingLevels
    {
        get { return vikingLevels; }
    }

    public int[] ShieldmaidenLevels
    {
        get { return shieldmaidenLevels; }
    }

    public int[] ThiefLevels
    {
        get { return thiefLevels; }
    }

    public int[] DestroyerLevels
    {
        get { return destroyerLevels; }
    }

    public int[] DragonLevels
    {
        get { return dragonLevels; }
    }

    public int[] WitchLevels
    {
        get { return witchLevels; }
    }

    public int[] BerserkerLevels
    {
        get { return berserkerLevels; }
    }

    public int[] ValkyrieLevels
    {
        get { return valkyrieLevels; }
    }

    public int Primary
    {
        get { return primary; }
    }

    public int Secondary
    {
        get { return secondary; }
    }

    public int PrimaryLimit
    {
        get { return primaryLimit; }
    }

    public int SecondaryLimit
    {
        get { return secondaryLimit; }
    }

    public int PrimaryGenerators
    {
        get { return primaryGenerators; }
    }

    public int SecondaryGenerators
    {
        get { return secondaryGenerators; }
    }

    public bool IsUpgradesCleared
    {
        get { return isUpgradesCleared; }
    }

    public long GuildPoints
    {
        get { return guildPoints; }
        set { guildPoints = value; }
    }

    public string Nick
    {
        get
        {
            // A null or empty nick falls back to an anonymous name built from Main.PlayerID.
            if (nick != null && nick.Length > 0)
                return nick;
            else
                return SpecialMath.GenerateAnonymousName(Main.PlayerID);
        }
        set
        {
            nick = value;
            // Only village gameplay redraws the on-screen nick; other modes just store the value.
            if (Main.gameplayType == GameplayType.Village)
            {
                CatlikeCoding.TextBox.TextBox textBox = ElementManager.Get<CatlikeCoding.TextBox.TextBox>("Village.PlayerNick");
                // Here only null triggers the fallback, and it is built from
                // GlobalController.Instance.UserID, so an empty nick is shown empty.
                textBox.SetText("<nickName>"
                    + (nick == null ? SpecialMath.GenerateAnonymousName(GlobalController.Instance.UserID) : nick) +
                    "</>");
                textBox.RenderText();
            }
        }
    }

    public bool IsNickSet
    {
        // True for any non-null nick, even an empty one that Nick would still replace.
        get { return nick != null; }
    }

	// assigns level values for each unit, from data package
	// data package is organized as a key-value pair
	public void LoadUnitsLevels(IDictionary<string, object> gsdata) {
		// Every key must exist in gsdata, or the dictionary indexer throws; keys are
		// case-sensitive, as in "ShieldMaiden".
		vikingLevels = SpecialMath.ToIntArray(gsdata["Viking"]);
		shieldmaidenLevels = SpecialMath.ToIntArray(gsdata["ShieldMaiden"]);
		thiefLevels = SpecialMath.ToIntArray(gsdata["Thief"]);
		destroyerLevels = SpecialMath.ToIntArray(gsdata["Destroyer"]);
		dragonLevels = SpecialMath.ToIntArray(gsdata["Dragon"]);
		witchLevels = SpecialMath.ToIntArray(gsdata["Witch"]);
		berserkerLevels = SpecialMath.ToIntArray(gsdata["Berserker"]);
		valkyrieLevels = SpecialMath.ToIntArray(gsdata["Valkyrie"]);
	}

	public void LoadPrimary(int primary) {
		this.primary = primary;
	}

	public void LoadSecondary(int secondary) {
		this.secondary = secondary;
	}

	public void SetPrimaryLimit(int primary) {
		primaryLimit = primary;
	}

    public void SetPrimaryGenerators(int primaryGenerators)
    {
        this.primaryGenerators = primaryGenerators;
    }

	public void SetSecondaryLimit(int secondary) {
		secondaryLimit = secondary;
	}

    public void SetSecondaryGenerators(int secondaryGenerators)
    {
        this.secondaryGenerators = secondaryGenerators;
    }

	public void SpendPrimary(int value) {
		// Nothing bounds the result, so spending 80 from 50 leaves -30.
		primary -= value;
	}

	public void SpendSecondary(int value) {
		secondary -= value;
	}
    public void AddPrimary(int value)
    {
        primary += value;
    }

    public void AddSecondary(int value)
    {
        secondary += value;
    }

	// returns the assigned levels of a particular unit
	public int[] GetUnitLevels(Unit.UnitType uType) {
		switch (uType) {
		case Unit.UnitType.VIKING:
			return vikingLevels;
		case Unit.UnitType.SHIELDMAIDEN:
			return shieldmaidenLevels;
		case Unit.UnitType.THIEF:
			return thiefLevels;
		case Unit.UnitType.DESTROYER:
			return destroyerLevels;
		case Unit.UnitType.DRAGON:
			return dragonLevels;
		case Unit.UnitType.WITCH:
			return witchLevels;
		case Unit.UnitType.BERSERKER:
			return berserkerLevels;
		case Unit.UnitType.VALKYRIE:
			return valkyrieLevels;
		}

		throw new UnityException("Add unit type here");
	}

	public bool IsUnitUnlocked (Unit.UnitType uType, int? campLevel = null)
	{
		// Stays 0 when no campLevel is given and the map has no training camp.
		int campUpgradeLevel = 0;

        Building building = null;

        if (!campLevel.HasValue)
        {
            building = Map.FindFirstBuildingByType(Building.BUILDING_TYPE.TRAINING_CAMP);

            if (building != null)
                campUpgradeLevel = building.UpgradeLevel;
        }
        else
            campUpgradeLevel = campLevel.Value;		

		// Minimum camp levels are Viking 0, Shieldmaiden 2, Thief 3, Destroyer 4, Witch 5, Dragon
		// 6, Valkyrie 7 and Berserker 8, so a level-5 camp unlocks Viking through Witch but not
		// Dragon.
		switch (uType) {
		case Unit.UnitType.VIKING:
			return campUpgradeLevel >= 0;
		case Unit.UnitType.SHIELDMAIDEN:
			return campUpgradeLevel >= 2;
		case Unit.UnitType.THIEF:
			return campUpgradeLevel >= 3;
		case Unit.UnitType.DESTROYER:
			return campUpgradeLevel >= 4;
		case Unit.UnitType.WITCH:
			return campUpgradeLevel >= 5;
		case Unit.UnitType.DRAGON:
			return campUpgradeLevel >= 6;
        	case Unit.UnitType.VALKYRIE:
			return campUpgradeLevel >= 7;
        	case Unit.UnitType.BERSERKER:
            		return campUpgradeLevel >= 8;
		default:
            		throw new UnityException("Add unit type here");
		}

	}

    public void ClearGuildUpgrades()
    {
        // After this, every lookup returns -1 until levels are loaded again.
        isUpgradesCleared = true;
        guildUpgradesLevels.Clear();
    }

    public void LoadGuildUpgradesLevels(GuildUpgradeConfig.GUILD_UPGRADE key, int level)
    {
        // Any load resets the cleared flag, and an existing key is overwritten rather than added
        // twice.
        isUpgradesCleared = false;
        if (guildUpgradesLevels.ContainsKey(key))
        {
            guildUpgradesLevels[key] = level;
        }
        else
            guildUpgradesLevels.Add(key, level);
    }

    public int GetGuildUpgradesLevels(GuildUpgradeConfig.GUILD_UPGRADE key)
    {
        if (guildUpgradesLevels.ContainsKey(key))
            return guildUpgradesLevels[key];
        else
            return -1;
    }

    public float GetGuildMod(GuildUpgradeConfig.GUILD_UPGRADE type)
    {
        int level = GetGuildUpgradesLevels(type);
        // Level 0 or below, including -1 for an unknown key, gives a neutral 1.0.
        if (level > 0)
        {
            GuildUpgradeConfig config = GuildUpgradeConfig.Load(type);
            GuildUpgradeConfig.GuildUpgrade upgrade;
            
            // The level is used directly as an index into the config's upgrades.
            upgrade = config.upgrades[level];

            // upgrade.value is a percentage, so 15 yields 1.0 + 15/100 = 1.15.
            return 1.0f + (upgrade.value / 100.0f);
        }

        return 1.0f;
    }
}
