/*
 * Holds the arena team of six hero slots and three platform positions in a static singleton, and
 * sends both to the server as a save event. CreateInstance keeps the existing instance during an
 * arena, builds a fresh one in the village and clears it in any other mode. Every other method
 * expects an instance to exist.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArenaSettings
{
	public const int ARENA_HEROES = 6;
	private int?[] arenaTeam;
	private int[] platformPositions;
	private static ArenaSettings instance;

	private ArenaSettings()
    {
		arenaTeam = new int?[ARENA_HEROES];
		platformPositions = new int[3];
	}

	public static void CreateInstance()
	{
		if (Main.gameplayType == GameplayType.Arena)
		{
			return;
		}
		if (Main.gameplayType == GameplayType.Village)
		{
			instance = new ArenaSettings();
		}
		else
		{
			instance = null;
		}
	}

	public static bool ContainsHeroInArenaTeam(int heroID)
	{
		for (int i = 0; i < instance.arenaTeam.Length; i++)
		{
			int? current = instance.arenaTeam[i];
			if (current == heroID && current.HasValue)
				return true;
		}
		return false;
	}

	public static void RemoveHeroFromArenaTeam(int heroID)
	{
		for (int i = 0; i < instance.arenaTeam.Length; i++)
		{
			int? current = instance.arenaTeam[i];
			// Clears every slot holding this hero, not just the first one found.
			if (current == heroID && current.HasValue)
				instance.arenaTeam[i] = null;
		}
	}

	public static void AddHeroToArenaTeam(int slot, int? heroID)
	{
		instance.arenaTeam[slot] = heroID;
	}

	public static int? GetHeroInArenaTeam(int slot)
	{
		return instance.arenaTeam[slot];
	}

	public static void SetPlatformPosition(int slot, int position)
	{
		// Positions are clamped to -1, 0 or 1; for example, 5 becomes 1 and -3 becomes -1.
		instance.platformPositions[slot] = Mathf.Clamp(position, -1, 1);
	}

	public static int GetPlatformPosition(int slot)
	{
		return instance.platformPositions[slot];
	}

	public static void SaveSettingsOnGS()
	{
		List<int> platformPositions = new List<int>();
		List<int> arenaTeam = new List<int>();

		foreach (int position in instance.platformPositions)
		{
			platformPositions.Add(position);
		}
		foreach (int? hero in instance.arenaTeam)
		{
			// Empty slots are sent as -1 because the outgoing list holds plain ints.
			arenaTeam.Add(hero.HasValue ? hero.Value : -1);
		}

		GS_Events.RequestEvent(GS_Events.ArenaSaveSettings, platformPositions, arenaTeam);
	}
}
