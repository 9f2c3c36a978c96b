/*
 * QuestManager keeps one shared instance holding quest definitions keyed by quest name, the board
 * of offered quests, and the quests heroes are currently on. Server data comes in through
 * LoadQuestMetadata, LoadQuestsData (board plus active list) and SetQuest, and the UI is refreshed
 * after each change. Update runs every frame. It counts down the board's reset timer and rolls new
 * quests when the timer runs out, ticks each active quest, and drops quests marked collected.
 * CreateInstance must run before any other static member, and the board list only exists after
 * LoadQuestOnBoard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GameSparks.Core;
using UnityEngine;

public class QuestManager
{
	/// <summary>
	/// Server "N" fields are converted into this enum, so its numeric values must match the
	/// server's quest numbers.
	/// </summary>
	public enum QuestName
	{
		QUEST1 = 1,
		QUEST2 = 2,
		QUEST3 = 3,
		QUEST4 = 4,
		QUEST5 = 5,
		QUEST6 = 6,
		QUEST7 = 7,
		QUEST8 = 8,
		QUEST9 = 9,
		QUEST10 = 10,
		QUEST11 = 11,
		QUEST12 = 12,
		QUEST13 = 13,
		QUEST14 = 14,
		QUEST15 = 15,
		QUEST16 = 16,
		QUEST17 = 17,
		QUEST18 = 18,
		QUEST19 = 19,
		QUEST20 = 20,
		QUEST21 = 21,
		QUEST22 = 22,
		QUEST23 = 23,
		QUEST24 = 24,
		QUEST25 = 25,
		QUEST26 = 26,
		QUEST27 = 27,
		QUEST28 = 28,
		QUEST29 = 29,
		QUEST30 = 30,
		QUEST31 = 31,
		QUEST32 = 32,
		QUEST33 = 33,
		QUEST34 = 34,
		QUEST35 = 35,
		QUEST36 = 36,
		QUEST37 = 37,
		QUEST38 = 38,
		QUEST39 = 39,
		QUEST40 = 40,
		QUEST41 = 41,
		QUEST42 = 42,
		QUEST43 = 43,
		QUEST44 = 44
	}

	/// <summary>
	/// Each kind is interpreted by CheckRequirement and displayed by GetTranslatedRequirementValue;
	/// both throw on any other value.
	/// </summary>
	public enum QuestRequirement
	{
		Level = 0,
		Skill = 1,
		Talent = 2,
		Class = 3,
		Rarity = 4
	}

	public class QuestMetadata
	{
		/// <summary>
		/// Reads every short key with the indexer, so each of N, M, P, T, XP, R, REQ and L must be
		/// present.
		/// </summary>
		public QuestMetadata(IDictionary<string, object> questData)
		{
			QuestName = SpecialMath.ToEnum<QuestManager.QuestName>(questData["N"]);
			RequiredMight = SpecialMath.ToInt(questData["M"]);
			RewardPremiumValue = SpecialMath.ToInt(questData["P"]);
			RewardTrophiesPercent = SpecialMath.ToFloat(questData["T"]);
			RewardExperiencePercent = SpecialMath.ToFloat(questData["XP"]);
			// "R" and "REQ" must be sequences of entries that carry "K" (the enum) and "V" (its
			// value).
			RewardBottles = SpecialMath.ToEnumWithValueArray<Bottle>((IEnumerable<object>)questData["R"], "K", "V");
			Requirements = SpecialMath.ToEnumWithValueArray<QuestRequirement>((IEnumerable<object>)questData["REQ"], "K", "V");
			Duration = SpecialMath.ToLong(questData["L"]);
		}

		public QuestManager.QuestName QuestName { get; private set; }

		public int RequiredMight { get; private set; }

		public int RewardPremiumValue { get; private set; }

		public float RewardTrophiesPercent { get; private set; }

		public float RewardExperiencePercent { get; private set; }

		public EnumWithValue<Bottle>[] RewardBottles { get; private set; }

		public EnumWithValue<QuestRequirement>[] Requirements { get; private set; }

		/// <summary>
		/// Copied straight into ActiveQuest.TimeRemaining, which counts down in seconds.
		/// </summary>
		public long Duration { get; private set; }

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(QuestName);
			builder.Append(": { ");
			builder.Append("RequiredMight: ");
			builder.Append(RequiredMight);
			builder.Append(", RewardPremiumValue: ");
			builder.Append(RewardPremiumValue);
			builder.Append(", RewardTrophiesPercent: ");
			builder.Append(RewardTrophiesPercent);
			builder.Append(", RewardExperiencePercent: ");
			builder.Append(RewardExperiencePercent);
			builder.Append(", RewardBottles: [ ");
			foreach (EnumWithValue<Bottle> bottle in RewardBottles)
			{
				builder.Append(bottle.Enum);
				builder.Append(": ");
				builder.Append(bottle.Value);
				builder.Append(", ");
			}
			// Deletes the comma of the last ", " and leaves its space, giving "[ A: 1, B: 2 ], ";
			// an empty list gives "[ ], ".
			if (RewardBottles.Length > 0)
			{
				builder.Remove(builder.Length - 2, 1);
			}
			builder.Append("], ");
			builder.Append("Requirements: [ ");
			foreach (EnumWithValue<QuestRequirement> requirement in Requirements)
			{
				builder.Append(requirement.Enum);
				builder.Append(": ");
				builder.Append(requirement.Value);
				builder.Append(", ");
			}
			if (Requirements.Length > 0)
			{
				builder.Remove(builder.Length - 2, 1);
			}
			builder.Append("], ");
			builder.Append("Duration: ");
			builder.Append(Duration);
			builder.Append(" }");
			return builder.ToString();
		}
	}

	public class QuestOnBoard
	{
		/// <summary>
		/// The id holds the server key of this board slot; SetQuest builds it as "Q" plus the slot
		/// number.
		/// </summary>
		public QuestName name;

		public int trophiesReward;

		public int xpReward;

		public string id;
	}

	public class ActiveQuest
	{
		/// <summary>
		/// "T" is an end time in milliseconds. For example, T = 1,090,000 with serverTime =
		/// 1,000,000 gives 90 seconds left. A past end time gives a negative value, so CanCollect
		/// is immediately true.
		/// </summary>
		public ActiveQuest(string key, IDictionary<string, object> json, long serverTime)
		{
			IsCollected = false;
			QuestID = key;
			QuestName = SpecialMath.ToEnum<QuestManager.QuestName>(json["N"]);
			RewardTrophies = SpecialMath.ToInt(json["TR"]);
			RewardExperience = SpecialMath.ToInt(json["XPR"]);
			HeroID = SpecialMath.ToInt(json["H"]);
			TimeRemaining = (SpecialMath.ToLong(json["T"]) - serverTime) / 1000f;
			// "P" is optional; without it ReturnToPlatform stays null and ReturnHero does nothing.
			if (json.ContainsKey("P"))
			{
				ReturnToPlatform = SpecialMath.ToInt(json["P"]);
			}
		}

		/// <summary>
		/// Starts a quest locally with its full Duration, so metadata for quest.name must already
		/// be loaded or GetQuestMetadata throws.
		/// </summary>
		public ActiveQuest(string key, QuestOnBoard quest, int heroID, int? platformID)
		{
			IsCollected = false;
			QuestID = key;
			QuestName = quest.name;
			RewardTrophies = quest.trophiesReward;
			RewardExperience = quest.xpReward;
			HeroID = heroID;
			TimeRemaining = GetQuestMetadata(QuestName).Duration;
			ReturnToPlatform = platformID;
		}

		public string QuestID { get; private set; }

		public QuestManager.QuestName QuestName { get; private set; }

		public int RewardTrophies { get; private set; }

		public int RewardExperience { get; private set; }

		public int HeroID { get; private set; }

		public float TimeRemaining { get; private set; }

		public int? ReturnToPlatform { get; private set; }

		/// <summary>
		/// Setting this makes QuestManager.Update remove the quest from the active list on its next
		/// pass.
		/// </summary>
		public bool IsCollected { get; set; }

		public bool CanCollect
		{
			get
			{
				return TimeRemaining <= 0f;
			}
		}

		public bool IsInvalid()
		{
			// A null QuestID marks the quest as unusable; Update skips such quests so their timer
			// never moves.
			return QuestID == null;
		}

		public void SetQuestID(string key)
		{
			QuestID = key;
		}

		public void Update()
		{
			if (IsInvalid())
			{
				return;
			}
			// Clamped at zero so CanCollect stays true and the displayed time never goes negative.
			TimeRemaining -= CoreScript.DynamicDelta;
			if (TimeRemaining <= 0f)
			{
				TimeRemaining = 0f;
			}
		}

		/// <summary>
		/// Puts the hero back on its recorded platform only if that platform is empty (HeroId -1)
		/// and no platform holds another hero of the same HeroType.
		/// </summary>
		public void ReturnHero()
		{
			if (ReturnToPlatform.HasValue)
			{
				HeroPlatform platform = Map.FindBuildingByID(ReturnToPlatform.Value) as HeroPlatform;
				if (platform.HeroId == -1)
				{
					Hero hero = HeroManager.DictionaryOfHeroes[HeroID];
					bool canReturn = true;
					// Does not stop at the first match; any same-type hero on any platform blocks
					// the return.
					foreach (HeroPlatform otherPlatform in BarracksManager.HeroPlatforms)
					{
						if (otherPlatform.HeroId != -1 && HeroManager.DictionaryOfHeroes[otherPlatform.HeroId].HeroType == hero.HeroType)
						{
							canReturn = false;
						}
					}
					if (canReturn)
					{
						platform.AssignHero(HeroID);
						HeroManager.AddToHeroesSelectedOnPlatforms(HeroID);
					}
				}
			}
		}

		public void GrantExperienceToHero()
		{
			Hero hero = HeroManager.DictionaryOfHeroes[HeroID];
			// The cast truncates. For example, 100 XP with a 1.5 multiplier gives 150.
			int experience = (int)(RewardExperience * hero.Talent.GetExperienceMultiplier());
			if (experience > 0)
			{
				int levelsGained = 0;
				experience += hero.Experience;
				// Adds the hero's current experience and spends it one level at a time. For
				// example, a total of 200 against a 120 cost leaves 80 and one level gained; if
				// the next level costs 150, the loop stops there.
				while (experience >= hero.ExperienceToSpecificLevel(levelsGained + hero.Level))
				{
					experience -= hero.ExperienceToSpecificLevel(levelsGained + hero.Level);
					levelsGained++;
					if (hero.Level + levelsGained >= hero.MaxLevel)
					{
						break;
					}
				}
				// At max level, leftover experience goes to the shared pool at one unit per 5000,
				// rounded up (7000 gives 2), and the hero keeps 0.
				if (hero.Level + levelsGained >= hero.MaxLevel)
				{
					GameData.AddToExperiencePool(Mathf.CeilToInt(experience / 5000f));
					experience = 0;
				}
				hero.SetHeroLevelAndExperience(levelsGained + hero.Level, experience);
			}
		}

		/// <summary>
		/// Looks up the hero by HeroID, so that hero must exist in HeroManager. The remaining time
		/// is truncated to whole seconds.
		/// </summary>
		public override string ToString()
		{
			return string.Concat(new object[]
			{
				QuestID,
				" : ",
				QuestName,
				" : ",
				HeroManager.DictionaryOfHeroes[HeroID].HeroType.ToString(),
				" : ",
				ReturnToPlatform.HasValue ? "Return to ID_" + ReturnToPlatform.Value : "Do not return",
				" : ",
				CanCollect ? "Collect Reward" : SpecialMath.FormatNoZeros((int)TimeRemaining)
			});
		}
	}

	/// <summary>
	/// GetCurrentResetCost and GetCurrentSingleResetCost use these base prices as literals and
	/// scale them by the roll counters.
	/// </summary>
	public const int RESET_COST = 20;

	public const int SINGLE_RESET_COST = 10;

	/// <summary>
	/// JustCompareRequirement compares MaxMight against the same 1500.
	/// </summary>
	public const int REQUIRED_MIGHT = 1500;

	private static QuestManager instance;

	private Dictionary<QuestName, QuestMetadata> allQuestMetadata;

	private List<ActiveQuest> allActiveQuests;

	/// <summary>
	/// Seconds until the board rerolls; Update counts it down only while ResetSync is false.
	/// </summary>
	private float resetTime;

	private List<QuestOnBoard> questsOnBoard;

	/// <summary>
	/// True from the moment RollQuests sends its request, which stops Update from rolling again.
	/// Only CreateInstance or an outside call to the setter clears it.
	/// </summary>
	private bool resetSync;

	/// <summary>
	/// qRoll and qsRoll count paid resets and drive the rising reset prices.
	/// </summary>
	private int qRoll;

	private int qsRoll;

	/// <summary>
	/// Static, so it outlives instance data. While it is above zero, AreQuestsLocked is true.
	/// </summary>
	private static float initialCooldown = 0.5f;

	private QuestManager()
	{
		allQuestMetadata = new Dictionary<QuestName, QuestMetadata>();
		allActiveQuests = new List<ActiveQuest>();
	}

	/// <summary>
	/// An existing instance keeps its loaded data; only the sync flag and the cooldown are reset.
	/// </summary>
	public static void CreateInstance()
	{
		if (instance == null)
		{
			instance = new QuestManager();
		}
		instance.resetSync = false;
		RestartInitialCooldown();
	}

	public static List<ActiveQuest> GetActiveQuests
	{
		get
		{
			return instance.allActiveQuests;
		}
	}

	public static float ResetTime
	{
		get
		{
			return instance.resetTime;
		}
	}

	public static List<QuestOnBoard> QuestsOnBoard
	{
		get
		{
			return instance.questsOnBoard;
		}
	}

	public static bool ResetSync
	{
		get
		{
			return instance.resetSync;
		}
		set
		{
			instance.resetSync = value;
		}
	}

	public static int QRoll
	{
		get
		{
			return QuestManager.instance.qRoll;
		}
		set
		{
			QuestManager.instance.qRoll = value;
		}
	}

	public static int QSRoll
	{
		get
		{
			return QuestManager.instance.qsRoll;
		}
		set
		{
			QuestManager.instance.qsRoll = value;
		}
	}

	public static int GetCurrentResetCost()
	{
		// For example, QRoll 0 costs 20 and QRoll 2 costs 60; single resets scale the same way
		// from 10.
		return 20 * (QRoll + 1);
	}

	public static int GetCurrentSingleResetCost()
	{
		return 10 * (QSRoll + 1);
	}

	public static void RestartInitialCooldown()
	{
		initialCooldown = 0.5f;
	}

	public static bool AreQuestsLocked()
	{
		// Quests are also locked while any window is open.
		return initialCooldown > 0f || !(WindowManager.CurrentWindow == WindowType.NONE);
	}

	public static bool JustCompareRequirement()
	{
		return GameData.MaxMight >= 1500;
	}

	public static void Update()
	{
		// Does nothing outside the village or while loading, so timers freeze there.
		if (Main.gameplayType != GameplayType.Village || Main.Loading)
		{
			return;
		}
		// The cooldown starts counting only once the player reaches the might threshold, and it
		// uses Time.deltaTime rather than CoreScript.DynamicDelta.
		if (JustCompareRequirement() && initialCooldown > 0f)
		{
			initialCooldown -= Time.deltaTime;
		}
		if (!ResetSync)
		{
			if (instance.resetTime > 0f)
			{
				instance.resetTime -= CoreScript.DynamicDelta;
			}
			else
			{
				instance.resetTime = 0f;
				// If the board is locked when the timer expires, the roll is retried every frame
				// until it unlocks; after that, ResetSync stops any repeat.
				if (!AreQuestsLocked())
				{
					RollQuests(false);
				}
			}
		}
		// Iterates backwards so RemoveAt does not skip the next quest.
		for (int i = instance.allActiveQuests.Count - 1; i >= 0; i--)
		{
			instance.allActiveQuests[i].Update();
			if (instance.allActiveQuests[i].IsCollected)
			{
				instance.allActiveQuests.RemoveAt(i);
			}
		}
	}

	public static void RollQuests(bool usePremium)
	{
		ResetSync = true;
		// Clears the board before the server replies, so an open quest window shows it empty in
		// the meantime. This needs questsOnBoard to have been created by LoadQuestOnBoard.
		instance.questsOnBoard.Clear();
		if (ElementManager.IsLoaded("WindowType." + WindowType.QUESTS))
		{
			ElementManager.Get<QuestWindow>("WindowType." + WindowType.QUESTS).RefreshQuests();
		}
		GS_Events.RequestEvent(GS_Events.QuestRoll, new object[1] { usePremium });
		ElementManager.Get<QuestGiverScript>("QuestGiver").OnQuestRoll();
	}

	public static QuestMetadata GetQuestMetadata(QuestName questName)
	{
		return instance.allQuestMetadata[questName];
	}

	public static void LoadQuestMetadata(IDictionary<string, object> rawJson)
	{
		// A later definition for the same quest name replaces the earlier one.
		QuestMetadata questMetadata = new QuestMetadata(rawJson);
		if (instance.allQuestMetadata.ContainsKey(questMetadata.QuestName))
		{
			instance.allQuestMetadata[questMetadata.QuestName] = questMetadata;
		}
		else
		{
			instance.allQuestMetadata.Add(questMetadata.QuestName, questMetadata);
		}
	}

	public static void LoadActiveQuests(IDictionary<string, object> activeJson, long serverTime)
	{
		// Rebuilds the list from scratch; each value must be GSData.
		instance.allActiveQuests.Clear();
		foreach (KeyValuePair<string, object> item in activeJson)
		{
			ActiveQuest item2 = new ActiveQuest(item.Key, ((GSData)item.Value).BaseData, serverTime);
			instance.allActiveQuests.Add(item2);
		}
	}

	public static bool IsHeroQuesting(int heroID)
	{
		foreach (ActiveQuest allActiveQuest in instance.allActiveQuests)
		{
			if (allActiveQuest.HeroID == heroID)
			{
				return true;
			}
		}
		return false;
	}

	public static bool CanCollectAny()
	{
		foreach (ActiveQuest allActiveQuest in instance.allActiveQuests)
		{
			if (allActiveQuest.CanCollect)
			{
				return true;
			}
		}
		return false;
	}

	public static int CountCollectableQuests()
	{
		int count = 0;
		foreach (ActiveQuest allActiveQuest in instance.allActiveQuests)
		{
			if (allActiveQuest.CanCollect)
			{
				count++;
			}
		}
		return count;
	}

	public static bool CheckRequirements(Hero hero, QuestName questName)
	{
		return CheckRequirements(hero, GetQuestMetadata(questName).Requirements);
	}

	/// <summary>
	/// An empty requirement array passes, and the first failing requirement ends the check.
	/// </summary>
	public static bool CheckRequirements(Hero hero, EnumWithValue<QuestRequirement>[] requirements)
	{
		foreach (EnumWithValue<QuestRequirement> requirement in requirements)
		{
			if (!CheckRequirement(hero, requirement))
			{
				return false;
			}
		}
		return true;
	}

	public static bool CheckRequirement(Hero hero, EnumWithValue<QuestRequirement> requirement)
	{
		switch (requirement.Enum)
		{
		case QuestRequirement.Level:
			return hero.Level >= requirement.Value;
		case QuestRequirement.Skill:
			// Skill and Talent levels are compared after adding one, so a stored level of 2 meets
			// a requirement of 3.
			return hero.Skill.Level + 1 >= requirement.Value;
		case QuestRequirement.Talent:
			return hero.Talent.Level + 1 >= requirement.Value;
		case QuestRequirement.Class:
			return (int)HeroConfig.Get(hero.HeroType).Class == requirement.Value;
		case QuestRequirement.Rarity:
			// Rarity is a ceiling: the hero passes only if its rarity value is at or below the
			// required one.
			return (int)hero.Rarity <= requirement.Value;
		default:
			throw new UnityException("Unknown Quest Requirement: " + requirement.Enum);
		}
	}

	public static string GetTranslatedRequirementValue(EnumWithValue<QuestRequirement> requirement)
	{
		switch (requirement.Enum)
		{
		case QuestRequirement.Level:
		case QuestRequirement.Skill:
		case QuestRequirement.Talent:
			return requirement.Value.ToString();
		case QuestRequirement.Class:
			return SpecialIcons.ClassSymbol((Class)requirement.Value);
		case QuestRequirement.Rarity:
			// Wraps the translated rarity text in a tag named after the lowercase rarity.
			return "<" + ((Rarity)requirement.Value).ToString().ToLower() + ">" + Translate.Simple("QuestRarity." + ((Rarity)requirement.Value).ToString(), false) + "</>";
		default:
			throw new UnityException("Unknown Quest Requirement: " + requirement.Enum);
		}
	}

	public static void LoadQuestsData(IDictionary<string, object> quests, long serverTime)
	{
		// "TIME" is in milliseconds and becomes the reset timer in seconds. Unlike active quest
		// end times, it is used as a remaining duration without subtracting serverTime.
		LoadQuestOnBoard((float)SpecialMath.ToLong(quests["TIME"]) / 1000f, ((GSData)quests["AVAILABLE"]).BaseData);
		LoadActiveQuests(((GSData)quests["ACTIVE"]).BaseData, serverTime);
	}

	public static void LoadQuestOnBoard(float time, IDictionary<string, object> availableQuests)
	{
		instance.resetTime = time;
		// Replaces the list object, so any reference taken earlier through QuestsOnBoard no longer
		// sees updates. Null slots are skipped.
		instance.questsOnBoard = new List<QuestOnBoard>();
		foreach (KeyValuePair<string, object> availableQuest in availableQuests)
		{
			if (availableQuest.Value != null)
			{
				IDictionary<string, object> baseData = ((GSData)availableQuest.Value).BaseData;
				QuestOnBoard questOnBoard = new QuestOnBoard();
				questOnBoard.name = SpecialMath.ToEnum<QuestName>(baseData["N"]);
				questOnBoard.trophiesReward = SpecialMath.ToInt(baseData["TR"]);
				questOnBoard.xpReward = SpecialMath.ToInt(baseData["XPR"]);
				questOnBoard.id = availableQuest.Key;
				instance.questsOnBoard.Add(questOnBoard);
			}
		}
		if (ElementManager.IsLoaded("WindowType." + WindowType.QUESTS))
		{
			ElementManager.Get<QuestWindow>("WindowType." + WindowType.QUESTS).RefreshQuests();
		}
	}

	public static void SetQuest(int k, IDictionary<string, object> data, bool analytics = true)
	{
		QuestOnBoard questOnBoard = new QuestOnBoard();
		questOnBoard.name = SpecialMath.ToEnum<QuestName>(data["N"]);
		questOnBoard.trophiesReward = SpecialMath.ToInt(data["TR"]);
		questOnBoard.xpReward = SpecialMath.ToInt(data["XPR"]);
		// Slot k maps to id "Q" + k (k = 3 gives "Q3"). If no board entry has that id, nothing is
		// added, and the window is still refreshed.
		questOnBoard.id = "Q" + k;
		for (int i = 0; i < instance.questsOnBoard.Count; i++)
		{
			if (instance.questsOnBoard[i].id == questOnBoard.id)
			{
				if (analytics)
				{
					// Logs the name of the quest being replaced, not the new one.
					AnalyticsManager.LogQuestChange(instance.questsOnBoard[i].name.ToString());
				}
				instance.questsOnBoard[i] = questOnBoard;
			}
		}
		if (ElementManager.IsLoaded("WindowType." + WindowType.QUESTS))
		{
			ElementManager.Get<QuestWindow>("WindowType." + WindowType.QUESTS).RefreshQuests();
		}
	}
}
