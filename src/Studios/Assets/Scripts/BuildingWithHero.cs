/*
 * A building that hosts one hero unit, tracked by heroId, where -1 means none. Assigning an id
 * kills any current hero unit. For a real id it then spawns a new unit whose class depends on the
 * gameplay type, the dungeon mode and the hero's flags. That unit is homed to this building,
 * registered with UnitManager and kept at index 0 of myUnits. Initialize limits the building's
 * relative tiles to the walkable ones for its type.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic;
using UnityEngine;

public class BuildingWithHero : BuildingHoldingUnits
{
    int heroId = -1;

    public BuildingWithHero(int sizeX, int sizeY, int offsetX, int offsetY)
        : base(sizeX, sizeY, offsetX, offsetY)
    {
    }

    /// <summary>
    /// A loaded hero is spawned at once and recorded with HeroManager as selected on a platform.
    /// </summary>
    public BuildingWithHero(int x, int y, int sizeX, int sizeY, int offsetX, int offsetY, int level, int heroID)
        : base(x, y, sizeX, sizeY, offsetX, offsetY, level)
    {
        heroId = heroID;

        if (heroId != -1)
        {
            AddHeroToGame(heroId);
            HeroManager.AddToHeroesSelectedOnPlatforms(heroId);
        }
    }

    public int HeroId
    {
        get { return heroId; }
    }

    /// <summary>
    /// Builds relativeTiles once, before base.Initialize, reading the type's walkable array column
    /// by column. For a 2x2 size at offset (-1,-1), z 0..3 map to (-1,-1), (-1,0), (0,-1), (0,0),
    /// and only tiles flagged walkable are kept.
    /// </summary>
    protected override void Initialize()
    {
        bool[] walkableArray = WalkableManager.GetWalkableArray(Type);

        if (relativeTiles == null)
        {
            relativeTiles = new List<Point>();

            int maxX = OffsetX + SizeX;
            int maxY = OffsetY + SizeY;
            int z = 0;

            for (int x = OffsetX; x < maxX; x++)
            {
                for (int y = OffsetY; y < maxY; y++)
                {
                    if (walkableArray[z])
                    {
                        relativeTiles.Add(new Point(x, y));
                    }

                    z++;
                }
            }
        }

        base.Initialize();
    }

    /// <summary>
    /// heroId must be set before AddHeroToGame runs, because it looks the hero up by the field, not
    /// by its argument.
    /// </summary>
    public virtual void AssignHero(int id)
    {
        heroId = id;

        AddHeroToGame(id);
    }

    /// <summary>
    /// Clears the slot only when it holds that hero, and returns whether it did.
    /// </summary>
    public bool RemoveIfContains(int heroID)
    {
        if (heroId == heroID)
        {
            AssignHero(-1);

            return true;
        }
        else
        {
            return false;
        }
    }

    #region Hero Manipulation Because of Houseboat

    /// <summary>
    /// Kills the current unit by zeroing its health; an invader hero's skill is told first that it
    /// is leaving the platform.
    /// </summary>
    protected void HeroUnset()
    {
        if (myUnits.Count == 0)
            return;

        if (myUnits[0] is InvaderHeroUnit)
        {
            (myUnits[0] as InvaderHeroUnit).Hero.Skill.OnUnsetOnPlatform();
        }

        myUnits[0].CurrentHealth = 0;
        myUnits.Clear();
    }

    /// <summary>
    /// Replaces any current unit, then spawns the new one. The old unit keeps its texture on death
    /// only when the new hero has the same HeroType. Outside boss and uber mode the checks run in
    /// the order invader, boss, mercenary, so a hero that is both boss and mercenary becomes a
    /// BossUnit.
    /// </summary>
    protected void HeroSet(Hero heroToSet)
    {
        if (myUnits.Count != 0)
        {
            (myUnits[0] as HeroUnit).unloadTextureOnDeath = !((myUnits[0] as HeroUnit).HeroType == heroToSet.HeroType);

            if (myUnits[0] is InvaderHeroUnit)
            {
                (myUnits[0] as InvaderHeroUnit).Hero.Skill.OnUnsetOnPlatform();
            }

            myUnits[0].CurrentHealth = 0;
            myUnits.Clear();
        }

        Vector2 point = GetPositionOfRandomWalkableTile();
        Unit hero;


        if (Main.gameplayType == GameplayType.Campaign)
        {
            if (DungeonHelper.IsBossMode)
            {
                // Saved boss health is keyed as ID_ plus heroId; -1 is passed when none is saved.
                int currentHealth = -1;

                if (DungeonHelper.savedBossHP != null && DungeonHelper.savedBossHP.ContainsKey("ID_" + heroId))
                {
                    currentHealth = DungeonHelper.savedBossHP.GetInt("ID_" + heroId).Value;
                }

                hero = BossUnit.Create((int)point.x, (int)point.y, false, heroToSet, currentHealth);

                // Boss mode takes the building itself off the map and out of combat and leaves
                // only the boss unit, which is also added to DungeonHelper.bossUnits.
                range = float.MaxValue;
                buildingPrefab.HidePrefab();
                UnsetSpawnBorders((int)SavedPosition.x, (int)SavedPosition.y);
                UnsetOnMap();
                CombatLogic.removeItemFromList(this);

                DungeonHelper.bossUnits.Add((BossUnit)hero);
                
            }
            else if (DungeonHelper.IsUberMode)
            {
                int currentHealth = -1;

                if (DungeonHelper.savedBossHP != null && DungeonHelper.savedBossHP.ContainsKey("ID_" + heroId))
                {
                    currentHealth = DungeonHelper.savedBossHP.GetInt("ID_" + heroId).Value;
                }

                hero = BossUnit.Create((int)point.x, (int)point.y, false, heroToSet, currentHealth);
            }
            else if (InvadersManager.Instance.InvaderHero == heroToSet)
            {
                hero = InvaderHeroUnit.Create((int)point.x, (int)point.y, false, heroToSet);
            }
            else if (heroToSet.IsBoss)
            {
                hero = BossUnit.Create((int)point.x, (int)point.y, false, heroToSet, -1);
            }
            else if (heroToSet.IsMercenary)
            {
                hero = ESRUnit.Create((int)point.x, (int)point.y, false, heroToSet, 1.25f);
            }
            else
            {
                hero = HeroUnit.Create((int)point.x, (int)point.y, false, heroToSet);
            }
        }
        else if (Main.gameplayType == GameplayType.Arena)
        {
            // Arena spawns at the building's own position instead of a random walkable tile.
            // FriendlyActivated picks the facing and minion spot: TopRight with x-1, or FrontLeft
            // with x+1.
            hero = HeroUnit.Create((int)SavedPosition.x, (int)SavedPosition.y, ArenaConditionalScript.Instance.FriendlyActivated, heroToSet);

            if (ArenaConditionalScript.Instance.FriendlyActivated)
            {
                hero.unitsAnimation.CurrentAnimationDirection = AUnitsAnimation.Direction.TopRight;
                (hero as HeroUnit).Hero.Skill.OnArenaRepositionMinion(AUnitsAnimation.Direction.TopRight, (int)SavedPosition.x - 1, (int)SavedPosition.y);
            }
            else
            {
                hero.unitsAnimation.CurrentAnimationDirection = AUnitsAnimation.Direction.FrontLeft;
                (hero as HeroUnit).Hero.Skill.OnArenaRepositionMinion(AUnitsAnimation.Direction.FrontLeft, (int)SavedPosition.x + 1, (int)SavedPosition.y);
            }

            range = float.MaxValue;
        }
        else
        {
            if (InvadersManager.Instance.InvaderHero == heroToSet)
            {
                hero = InvaderHeroUnit.Create((int)point.x, (int)point.y, true, heroToSet);

                HeroUnit heroUnit = hero as HeroUnit;
                heroUnit.Hero.Skill.OnSetOnPlatform(heroUnit);
            }
            else if (heroToSet.IsBoss)
            {
                hero = BossUnit.Create((int)point.x, (int)point.y, true, heroToSet, -1);
            }
            else if (heroToSet.IsMercenary)
            {
                hero = ESRUnit.Create((int)point.x, (int)point.y, true, heroToSet, 1.25f);
            }
            else
            {
                hero = HeroUnit.Create((int)point.x, (int)point.y, true, heroToSet);
            }
        }

        // Afterwards myUnits holds exactly this hero, which HeroUnset and the next HeroSet read at
        // index 0.
        hero.SetHome(this);
        UnitManager.Instance.Add(hero);
        myUnits.Add(hero);
    }

    /// <summary>
    /// -1 clears the slot; any other id spawns HeroManager.DictionaryOfHeroes[heroId].
    /// </summary>
    private void AddHeroToGame(int id)
    {
        if (id == -1)
        {
            HeroUnset();
            return;
        }
        else
        {
            HeroSet(HeroManager.DictionaryOfHeroes[heroId]);
        }
    }

    #endregion
    /// <summary>
    /// Reports no unit data for this building.
    /// </summary>
    public override List<UnitData> GetUnitData()
    {
        return null;
    }
}
