/*
 * Holds one achievement built from a raw dictionary: its condition, its reward kind, and an array
 * of levels that each pair a condition threshold with a reward amount. Progress comes in through
 * SetProgress, SetProgressIfBigger or AddProgress, and each of these recomputes canBeCollected and
 * asks AchievementManager to refresh the GUI. Collect pays the current level's reward into the
 * GameData premium total, advances currentLevel and checks again, so several stages can be
 * collected in turn when progress already passes later thresholds. Saved level and progress come
 * back in through SetLevel and SetProgress.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class AchievementCore
{
	private int id = -1;
	private AchievementStructures.AchievementCondition condition;
	private AchievementStructures.AchievementReward reward;
	private AchievementStructures.AchievementLevel[] levels;
	private int currentLevel;
	private int currentProgress;
	private bool canBeCollected;
	/// <summary>
	/// Decided once in the constructor from LockManager for this achievement's condition.
	/// </summary>
	private bool unimplemented;
	/// <summary>
	/// Set to true whenever the level changes, whether by Collect or by SetLevel; this class never
	/// clears it.
	/// </summary>
	private bool translationChanged;
	
	public AchievementCore(IDictionary<string,object> rawAchievement)
	{
		id = SpecialMath.ToInt(rawAchievement["ID"], 0);
			
		reward = SpecialMath.ToEnum<AchievementStructures.AchievementReward>(rawAchievement["RewardKey"]);
		condition = SpecialMath.ToEnum<AchievementStructures.AchievementCondition>(rawAchievement["ConditionKey"], AchievementStructures.AchievementCondition.UNKNOWN);
		
		IEnumerable<object> rawLevels = (IEnumerable<object>)rawAchievement["Levels"];
		// Levels keep the order they arrive in, so index i is stage i and currentLevel indexes
		// straight into this array.
		levels = new AchievementStructures.AchievementLevel[rawLevels.Count()];
		for(int i=0; i<levels.Length; i++)
		{
			IDictionary<string,object> rawLevel=(IDictionary<string,object>)rawLevels.ElementAt(i);
			AchievementStructures.AchievementLevel level = new AchievementStructures.AchievementLevel();
			level.rewardValue = SpecialMath.ToInt(rawLevel["RewardValue"], 0);
			level.conditionValue = SpecialMath.ToInt(rawLevel["ConditionValue"], 0);
			levels[i] = level;
		}
		
		unimplemented = LockManager.IsLocked(condition);
	}
	
	public int ID{get{return id;}}
	
	public string TitleTranslation {get{return Translate.Simple("Achievement."+id+".Title");}}
	/// <summary>
	/// The %var% placeholder becomes the formatted threshold of the current stage, so the text
	/// follows the level as it advances.
	/// </summary>
	public string DescriptionTranslation {get{return ParseVariables(Translate.Simple("Achievement."+id+".Description"));}}
	private string ParseVariables(string input)
	{
		return input.Replace("%var%", SpecialMath.FormatNumber(GetCurrentConditionValue));
	}
	
	public AchievementStructures.AchievementCondition Condition{get{return condition;}}
	public AchievementStructures.AchievementReward Reward{get{return reward;}}
	public int GetCurrentRewardValue{get{return levels[LimitedCurrentLevel].rewardValue;}}
	public int GetCurrentConditionValue{get{return levels[LimitedCurrentLevel].conditionValue;}}
	public int GetRewardValue(int level){return levels[level].rewardValue;}
	public int GetConditionValue(int level){return levels[level].conditionValue;}
	
	public int CurrentLevel{get{return currentLevel;}}
	/// <summary>
	/// currentLevel reaches levels.Length once maxed, so it is clamped for indexing; with 3 levels
	/// and currentLevel 3 this gives index 2, and a maxed achievement reports its last stage.
	/// </summary>
	public int LimitedCurrentLevel{get{return Mathf.Min(currentLevel,MaxLevel-1);}}
	public int MaxLevel{get{return levels.Length;}}
	/// <summary>
	/// Clamped to the current threshold so the bar stops at full: progress 150 against threshold
	/// 100 gives 100 and a percent of 1.0.
	/// </summary>
	public int GetCurrentProgress{get{return Mathf.Min(currentProgress,GetCurrentConditionValue);}}
	public float GetCurrentProgressPercent{get{return GetCurrentProgress/(float)GetCurrentConditionValue;}}
	public	bool CanBeCollected{get{return canBeCollected;}}
	public bool IsUnimplemented{get{return unimplemented;}}
	public	bool IsMaxed{get{return currentLevel==levels.Length;}}
	public	bool TranslationChanged{get{return translationChanged;}}
	/// <summary>
	/// Counts the stages from currentLevel onward whose threshold progress already meets; with
	/// thresholds 10, 50 and 100, currentLevel 0 and progress 60, the result is 2.
	/// </summary>
	public	int CountCollectableStages
	{
		get
		{
			int counter=0;
			for(int i=currentLevel;i<levels.Length;i++)
			{
				if(currentProgress>=levels[i].conditionValue)
				{
					counter++;
				}
			}
			return counter;
		}
	}
	
	public	void Collect(int arrayIndex)
	{
		if(canBeCollected)
		{
			// If adding the reward would wrap the int premium total to a negative value, a cap
			// dialog is shown instead and nothing changes.
			if(GameData.Premium+GetCurrentRewardValue<0)
			{
				DialogWindow.AddMessage(Translate.Simple("Dialog.RunesMaxTitle"), Translate.VarMultiline("Dialog.RunesMaxBody", "<symbols>$</>"));
			}
			else
			{
				// Analytics, the event and the payout all read the reward before currentLevel is
				// incremented, so they describe the stage being collected; the level is sent as a
				// 1-based stage number.
				AnalyticsManager.LogCollectAchievement((AchievementStructures.AchievementCondition)ID, currentLevel+1, GetCurrentRewardValue);
				GS_Events.RequestEvent(GS_Events.CollectAchi,ID);
				GameData.AddPremium(GetCurrentRewardValue);
				currentLevel++;
				translationChanged=true;
				// Checking again after the increment keeps the next stage collectable when
				// progress already covers its threshold.
				CheckIfCanBeCollected();		
				SoundManager.PlaySound(SoundName.ACHIEVEMENT_COLLECT);
			}
			
			// The GUI is refreshed for this entry even when the collection was refused.
			AchievementManager.RefreshGUI(arrayIndex);
		}
	}
	
	public	void CheckIfCanBeCollected()
	{
		// An achievement is collectable only while it is not maxed and progress reaches the
		// current stage's threshold.
		canBeCollected = !IsMaxed && currentProgress >= GetCurrentConditionValue;
		
		if(canBeCollected)
		{
			AchievementManager.UpdateSocialAchievements();
		}
	}
	
	public	void SetProgress(int progress)
	{
		currentProgress=progress;
		CheckIfCanBeCollected();		
		AchievementManager.RefreshGUI();
	}
	
	public	void SetProgressIfBigger(int progress)
	{
		// Progress only ever rises through this path; a lower value is ignored.
		if(progress>currentProgress)
			SetProgress(progress);
	}
	
	public	void AddProgress(int value)
	{
		currentProgress+=value;
		CheckIfCanBeCollected();				
		AchievementManager.RefreshGUI();
	}
	
	public	void SetLevel(int level)
	{
		// canBeCollected is not recomputed here, so callers that need it must follow with a
		// progress update.
		currentLevel=level;
		translationChanged=true;
		AchievementManager.RefreshGUI();
	}
}
