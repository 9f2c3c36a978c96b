/*
 * Keeps a static array of every AchievementCore, plus a singleton that holds the achievement
 * window, a refresh lock and a count of collectable stages. CreateInstance has to run before Load,
 * RequestWindowData or WipeProgress, because these use the instance without a null check. Load
 * builds the array, and FillProgress then restores level and progress from GameSparks data.
 * RefreshGUI receives every change made by AchievementCore: it does nothing while lockRefresh is
 * set, and otherwise updates the window and recounts the collectable stages that GetCounter
 * returns.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Api.Requests;
using GameSparks.Core;

public class AchievementManager
{
	private static AchievementManager instance;
	
	private AchievementManager() { }
	
	private AchievementWindow windowReference;
	
	private static AchievementCore[] allAchievements = new AchievementCore[0];
	
	private int collectableAchiCounter;
	
	/// <summary>
	/// Starts locked, so refreshes are ignored until Load or RequestWindowData clears the lock.
	/// </summary>
	private bool lockRefresh=true;
	
	public static void CreateInstance()
	{
		if(instance==null)
		{
			instance=new AchievementManager();
		}
	}
		
	public static void Load(IEnumerable<object> rawAchievements)
	{
		// Locked while the array is rebuilt, followed by one refresh once every entry exists.
		instance.lockRefresh = true;
		
		allAchievements = new AchievementCore[rawAchievements.Count()];
		for(int i=0; i < rawAchievements.Count(); i++)
		{
			allAchievements[i] = new AchievementCore((IDictionary<string,object>)rawAchievements.ElementAt(i));
		}
		
		instance.lockRefresh = false;
		RefreshGUI();
	}
	
	public static void RequestWindowData()
	{
		// The window lookup waits until all windows are ready; the lock is cleared even if no
		// achievement window is found.
		WindowManager.ExecuteWhenAllWindowsAreReady(()=>{
			instance.windowReference=ElementManager.GetIfContains<AchievementWindow>("WindowType."+WindowType.ACHIEVEMENT.ToString());
			if(instance.windowReference!=null)
			{
				instance.windowReference.RebuildAchievementList(allAchievements);
			}
			instance.lockRefresh = false;
			RefreshGUI();
		});
	}

	public static void WipeProgress()
	{
		// Locking stops each SetProgress and SetLevel call from refreshing on its own; one refresh
		// runs at the end.
		instance.lockRefresh = true;

		foreach (var achievement in allAchievements)
		{
			achievement.SetProgress(0);
			achievement.SetLevel(0);
		}

		instance.lockRefresh = false;
		RefreshGUI();
	}

	public static void FillProgress(GSData rawAchiData)
	{
		foreach(var achievement in allAchievements)
		{
			// Server entries are keyed as "ID_" plus the id, so ID 7 becomes "ID_7"; achievements
			// without an entry are left untouched.
			string key = "ID_" + achievement.ID;
			if (rawAchiData.ContainsKey(key))
			{
				GSData achiAttrs = rawAchiData.GetObject(key);
				achievement.SetLevel((int)achiAttrs.GetInt("Level"));

				int progress = (int)achiAttrs.GetInt("Progress");
				// A progress of zero or less is skipped, so only the level is restored and
				// canBeCollected is not recomputed for that entry.
				if (progress > 0)
				{
					achievement.SetProgress(progress);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the first achievement with a matching ID, or null when none matches.
	/// </summary>
	public static AchievementCore Find(int achievementID)
	{
		foreach(var achiever in allAchievements)
		{
			if(achiever.ID == achievementID)
			{
				return achiever;
			}
		}
		
		return null;
	}
	
	public static AchievementCore Find(AchievementStructures.AchievementCondition achievementCondition)
	{
		foreach(var achiever in allAchievements)
		{
			if(achiever.Condition == achievementCondition)
			{
				return achiever;
			}
		}
		
		return null;
	}
	
	public static void RefreshGUI(int? arrayIndex=null)
	{
		if(instance==null||instance.lockRefresh)
		{
			return;
		}
		
		if(instance.windowReference!=null)
		{
			instance.windowReference.UpdateAchievements(arrayIndex);
		}
		
		instance.collectableAchiCounter=0;
		// Sums the reachable stages of every collectable achievement: two achievements with 2
		// reachable stages each give a counter of 4.
		for(var i=0;i<allAchievements.Length;i++)
		{
			if(allAchievements[i].CanBeCollected)
			{
				instance.collectableAchiCounter += allAchievements[i].CountCollectableStages;
			}
		}
	}
	
	public static void UpdateSocialAchievements()
	{
		int achievementCount=0;
		// The reported value is the sum of levels reached across all achievements, and it is sent
		// only when positive.
		for(int i=0;i<allAchievements.Length;i++)
		{
			achievementCount+=allAchievements[i].CurrentLevel;
		}
		
		if(achievementCount > 0)
		{
			AchievementController.ReportAchievements(achievementCount);
		}
	}

	public static int GetCounter{get{return instance.collectableAchiCounter;}}
}
