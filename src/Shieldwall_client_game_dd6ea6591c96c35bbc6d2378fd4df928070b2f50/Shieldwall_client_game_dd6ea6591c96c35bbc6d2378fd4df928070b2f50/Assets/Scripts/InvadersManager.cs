/*
 * Tracks timed influence entries for the village: one set keyed by player ID string that also
 * carries a defense count, one keyed by hero ID. The static Update counts both down by frame time
 * in village mode, queues expired keys, then removes them and requests a server event for each.
 * The invader is stored in the player set under "Invader_" + InvaderID and under hero key -10000,
 * and RemoveInvader clears both. The class also runs the invade tutorials and sums bonus XP from
 * the cached slot table. CreateInstance must run before the static Update or RemoveInvader, which
 * go through Instance.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class InvadersManager
{
	/// <summary>
	/// Remaining seconds and remaining defenses for one player's influence.
	/// </summary>
	public class InfluenceData
	{
		public double time;
		public int defenses;
	}

	public class GuildInfluenceData
	{
		public double time;
	}

	/// <summary>
	/// Keyed by player ID; the invader's entry uses the key "Invader_" + InvaderID, which Update
	/// and RemoveInvader rebuild.
	/// </summary>
	private Dictionary<string, InfluenceData> influencesData = new Dictionary<string, InfluenceData>();
	private Dictionary<int, GuildInfluenceData> guildInfluencesData = new Dictionary<int, GuildInfluenceData>();
	/// <summary>
	/// Expired keys are gathered here during enumeration and removed afterwards, because removing
	/// from a Dictionary inside its foreach throws InvalidOperationException.
	/// </summary>
	private List<string> influencesToDelete = new List<string>();
	private List<int> guildInfluencesToDelete = new List<int>();
	public static InvadersManager Instance { get; private set; }
	public int InfluenceLimit { get; set; }
	public string InvaderNick { get; set; }
	public Hero InvaderHero { get; set; }
	public static bool Revenge { get; set; }

	private string invaderID;

	public string InvaderID
	{
		get { return invaderID; }
		// Setting null also clears the nick and hero; any assignment made in village mode resets
		// Revenge.
		set
		{
			invaderID = value;
			if (invaderID == null)
			{
				InvaderNick = null;
				InvaderHero = null;
			}
			if(Main.gameplayType == GameplayType.Village)
			{
				Revenge = false;
			}
		}
	}
	private InvadersManager()
	{
	}

	public static void CreateInstance()
	{
		Instance = new InvadersManager();
	}

	/// <summary>
	/// The first load wins: a duplicate ID is ignored, so a running countdown is not reset.
	/// Milliseconds become seconds through float division, e.g. 90000 -&gt; 90.0.
	/// </summary>
	public void LoadInfluenceData(string playerID, int timeInMS, int defenses)
	{
		if (!influencesData.ContainsKey(playerID))
		{
			InfluenceData data = new InfluenceData();
			data.time = timeInMS / 1000f;
			data.defenses = defenses;
			influencesData.Add(playerID, data);
		}
	}

	public void LoadGuildInfluenceData(int heroID, int timeInMS)
	{
		if (!guildInfluencesData.ContainsKey(heroID))
		{
			GuildInfluenceData data = new GuildInfluenceData();
			data.time = timeInMS / 1000f;
			guildInfluencesData.Add(heroID, data);
		}
	}

	/// <summary>
	/// Subtracts one defense; unknown IDs are ignored.
	/// </summary>
	public void InfluenceUseDefense(string playerID)
	{
		if (influencesData.ContainsKey(playerID))
		{
			influencesData[playerID].defenses--;
		}
	}

	public void RemoveGuildInfluenceData(int heroID)
	{
		if (guildInfluencesData.ContainsKey(heroID))
		{
			guildInfluencesData.Remove(heroID);
		}
	}

	public void RemoveInfluenceData(string playerID)
	{
		if (influencesData.ContainsKey(playerID))
		{
			influencesData.Remove(playerID);
		}
	}

	public bool ContainsGuildInfluenceData(int heroID)
	{
		return guildInfluencesData.ContainsKey(heroID);
	}

	public bool ContainsInfluenceData(string playerID)
	{
		return influencesData.ContainsKey(playerID);
	}

	/// <summary>
	/// The indexer throws KeyNotFoundException for a missing ID, so call ContainsGuildInfluenceData
	/// first.
	/// </summary>
	public GuildInfluenceData GetGuildInfluenceData(int heroID)
	{
		return guildInfluencesData[heroID];
	}

	public InfluenceData GetInfluenceData(string playerID)
	{
		return influencesData[playerID];
	}

	public static void Update()
	{
		// Outside village mode the timers are frozen, not advanced.
		if (Main.gameplayType != GameplayType.Village)
		{
			return;
		}
		foreach (var pair in Instance.influencesData)
		{
			var data = pair.Value;
			data.time -= Time.deltaTime;
			// Example: time 0.01 with deltaTime 0.016 gives -0.006, so the key is queued this
			// frame.
			if (data.time <= 0)
			{
				Instance.influencesToDelete.Add(pair.Key);
			}
		}

		foreach (var pair in Instance.guildInfluencesData)
		{
			var data = pair.Value;
			data.time -= Time.deltaTime;
			if (data.time <= 0)
			{
				Instance.guildInfluencesToDelete.Add(pair.Key);
			}
		}

		if (Instance.influencesToDelete.Count > 0 || Instance.guildInfluencesToDelete.Count > 0)
		{
			// When the influences window is open, one global lock is shared by every request
			// below; otherwise the requests get null.
			LockItem l = null;
			if (WindowManager.CurrentWindow == WindowType.INFLUENCES)
			{
				l = GlobalLock.Create();
				l.text = Translate.Simple("OneMoment");
				l.minimalTime = 0;
			}
			string invader = "Invader_" + Instance.InvaderID;
			foreach (var id in Instance.influencesToDelete)
			{
				Instance.RemoveInfluenceData(id);
				// The invader's expiry sends InfluenceReject instead of InfluenceRemove.
				if (id != invader)
				{
					GS_Events.RequestEvent(GS_Events.InfluenceRemove, id, l, false);
				}
				else
				{
					GS_Events.RequestEvent(GS_Events.InfluenceReject, l);
				}
			}
			foreach (var id in Instance.guildInfluencesToDelete)
			{
				Instance.RemoveGuildInfluenceData(id);
				GS_Events.RequestEvent(GS_Events.InfluenceGuildRemove, id, l, false);
			}
			// Both lists are emptied so the next frame starts with no stale keys.
			Instance.guildInfluencesToDelete.Clear();
			Instance.influencesToDelete.Clear();
		}
	}

	public GameObject tutorialArrow;

	public void ShowInvadeTutorial(SimpleDelegate onClose = null)
	{
		SpeechBubble.ShowHelper();
		SpeechBubble.AddBubble(Translate.Simple("InvadeTutorial.Part1"));
		SpeechBubble.AddBubble(Translate.Simple("InvadeTutorial.Part2"));
		SpeechBubble.AddBubble(Translate.Simple("InvadeTutorial.Part3"));
		SpeechBubble.AddBubble(Translate.Simple("InvadeTutorial.Part4"), false, onClose);
		SpeechBubble.HideHelper();
	}

	public void ShowInvadeTutorialPart2()
	{
		SpeechBubble.ShowHelper(null, true);
		var iw = ElementManager.Get<InfluencesWindow>("WindowType." + WindowType.INFLUENCES);
		// The arrow is parented to collectAll only to take a local offset, then unparented so it
		// keeps that world position without following the button.
		Instance.tutorialArrow = new GameObject("TutorialArrow");
		Instance.tutorialArrow.transform.parent = iw.collectAll.gameObject.transform;
		Instance.tutorialArrow.transform.localPosition = new Vector3(0, 0.5f, -4);
		Instance.tutorialArrow.transform.localScale = new Vector3(1, 1, 1);
		Instance.tutorialArrow.transform.localRotation = Quaternion.Euler(0, 0, 0);
		Instance.tutorialArrow.transform.parent = null;
		SpeechBubble.AddBubble(Translate.Simple("InvadeTutorial.Part5"), true, () =>
		{
			// With an invader set, a single entry counts as no influences and the arrow targets
			// entry 1; without one it targets entry 0.
			if(iw.influencesEntries.Count == 0 || (iw.influencesEntries.Count == 1 && InvaderID != null)) // No influences
			{
				Instance.tutorialArrow.SetActive(false);
				return;
			}
			if (InvaderID != null) // An invader is present
			{
				Instance.tutorialArrow.transform.parent = iw.influencesEntries[1].button1.gameObject.transform;
				Instance.tutorialArrow.transform.localPosition = new Vector3(-0.3f, 0,-4);
			}
			else // No invader is present
			{
				Instance.tutorialArrow.transform.parent = iw.influencesEntries[0].button1.gameObject.transform;
				Instance.tutorialArrow.transform.localPosition = new Vector3(-0.3f, 0, -4);
			}
			Instance.tutorialArrow.transform.localRotation = Quaternion.Euler(0, 0, 90);
			Instance.tutorialArrow.transform.parent = null;
		});
		SpeechBubble.AddBubble(Translate.Simple("InvadeTutorial.Part4"), true, () =>
		{
			// Re-shows the arrow, which the previous callback may have hidden.
			Instance.tutorialArrow.gameObject.SetActive(true);
			Instance.tutorialArrow.transform.parent = iw.wisdomPoints.gameObject.transform;
			Instance.tutorialArrow.transform.localPosition = new Vector3(0, 0.15f, -4);
			Instance.tutorialArrow.transform.localRotation = Quaternion.Euler(0, 0, 0);
			Instance.tutorialArrow.transform.parent = null;
		});
		SpeechBubble.AddBubble(Translate.Simple("InvadeTutorial.Part7"), true, () =>
			{
				// The final bubble destroys the arrow and sets INVADE tutorial progress to 3.
				UnityEngine.Object.Destroy(Instance.tutorialArrow);
				TutorialManager.SetProgress(TutorialType.INVADE, 3);
			});
		SpeechBubble.HideHelper(true);
	}

	public void ShowInvadedTutorial()
	{
		SpeechBubble.ShowHelper();
		SpeechBubble.AddBubble(Translate.Simple("InvadedTutorial.Part1"));
		SpeechBubble.AddBubble(Translate.Simple("InvadedTutorial.Part2"));
		SpeechBubble.AddBubble(Translate.Simple("InvadedTutorial.Part3"));
		SpeechBubble.AddBubble(Translate.Simple("InvadedTutorial.Part4"));
		SpeechBubble.HideHelper();
	}

	public void ShowInfoButtonTutorial()
	{
		SpeechBubble.AllowSkip();
		SpeechBubble.ShowHelper();
		SpeechBubble.AddBubble(Translate.Simple("InvadeTutorial.Part1"));
		SpeechBubble.AddBubble(Translate.Simple("InvadeTutorial.Part2"));
		SpeechBubble.AddBubble(Translate.Simple("InvadeTutorial.Part8"));
		SpeechBubble.AddBubble(Translate.Simple("InvadeTutorial.Part5"));
		SpeechBubble.AddBubble(Translate.Simple("InvadeTutorial.Part3"));
		SpeechBubble.AddBubble(Translate.Simple("InvadeTutorial.Part4"));
		SpeechBubble.AddBubble(Translate.Simple("InvadeTutorial.Part6"));
		SpeechBubble.AddBubble(Translate.Simple("InvadeTutorial.Part9"));
		SpeechBubble.HideHelper();
	}

	public float GetBonusExp()
	{
		return GetBonusExp(InfluenceLimit);
	}

	/// <summary>
	/// Sums the XP of slots S1 to S(influenceSlots-1); e.g. 3 slots gives S1 + S2, and 0 or 1 gives
	/// 0.
	/// </summary>
	public float GetBonusExp(int influenceSlots)
	{
		var xpList = CacheManager.ReadMisc(MiscCache.INFLUENCE_SLOTS);
		float xp = 0;
		for (int i = 1; i < influenceSlots; i++)
		{
			var item = xpList["S" + i] as IDictionary<string, object>;
			xp += SpecialMath.ToFloat(item["XP"]);
		}
		return xp;
	}

	public float GetSlotBonusXP(int slot)
	{
		var xpList = CacheManager.ReadMisc(MiscCache.INFLUENCE_SLOTS);
		return SpecialMath.ToFloat((xpList["S" + slot] as IDictionary<string, object>)["XP"]);
	}

	public static void RemoveInvader()
	{
		if(Instance.InvaderID != null)
		{
			// The influence key is built from InvaderID, so it is removed before the ID is
			// cleared. The setter then also clears the nick and hero.
			Instance.RemoveInfluenceData("Invader_" + Instance.InvaderID);
			HeroManager.DictionaryOfHeroes.Remove(-10000);
			Instance.InvaderID = null;
			ElementManager.Get<InfluencesWindow>("WindowType." + WindowType.INFLUENCES).RemoveInfluence(-10000);
			((MainBuilding)BarracksManager.GetOtherBuildingByID(0)).AssignHero(true, null);
		}
	}

	public void ShowInfluenceHeroArrivedInfo()
	{
		// Runs only while INFLUENCE_GET tutorial progress is exactly 1.
		if (TutorialManager.GetProgress(TutorialType.INFLUENCE_GET) != 1)
		{
			return;
		}
		// The delegate returns true only while an invader exists and the world is not visible.
		// Once the world is visible it sets progress to 2 and, if hero -10000 is present, scrolls
		// to building 0 and shows the arrival bubble.
		AutoUpdateByDelegate.Create(() => 
			{
				if(Instance.InvaderID == null)
				{
					return false;
				}
				if(Main.IsWorldVisible)
				{
					TutorialManager.SetProgress(TutorialType.INFLUENCE_GET, 2);
					if (HeroManager.DictionaryOfHeroes.ContainsKey(-10000))
					{
						var b = Map.FindBuildingByID(0);
						DraggableCamera.ScrollCameraToTile((int)b.SavedPosition.x, (int)b.SavedPosition.y, true);
						var infl = HeroManager.DictionaryOfHeroes[-10000];
						SpeechBubble.ShowHelper(infl.HeroType.ToString(), false, 0.5f, BottleManager.DetectMaterial(infl.SkinMetaData));
						SpeechBubble.AddBubble(Translate.WithParams("AllyArriveInfo", InvaderNick));
						SpeechBubble.HideHelper();
					}
					return false;
				}
				return true;
			}, 1);
	}
}
