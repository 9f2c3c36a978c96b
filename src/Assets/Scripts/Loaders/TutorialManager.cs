/*
 * Keeps per-tutorial progress integers in one static instance, filled from server data and sent
 * back through a GameSparks event when changed. CreatePermanentInstance must run first, since
 * every other method dereferences the instance. Progress may be a plain stage number or a bit set
 * built with AddFlagToProgress.
 */
using UnityEngine;
using System.Collections.Generic;
using GameSparks.Core;

public class TutorialManager {

	private Dictionary<TutorialType,int> progress;

	private static TutorialManager instance;
	
	private TutorialManager(){ this.progress = new Dictionary<TutorialType, int>(); }
	
	public static void CreatePermanentInstance()
	{
		if(instance!=null) instance = null;
		instance = new TutorialManager();
	}

	public static void LoadData(GSData gsData)
	{
		// Only enum names present as keys in the data are copied; the others keep their current
		// value.
		TutorialType[] names = (TutorialType[])System.Enum.GetValues(typeof(TutorialType));
		
		foreach(var val in names)
		{
			if(gsData.ContainsKey(val.ToString()))
			{
				if(instance.progress.ContainsKey(val))
					instance.progress[val] = gsData.GetInt(val.ToString()).Value;
				else
					instance.progress.Add(val,(gsData.GetInt(val.ToString()).Value));
			}
		}
	}

	public static int GetProgress(TutorialType tutorialType)
	{
		if(instance.progress.ContainsKey(tutorialType))
			return instance.progress[tutorialType];
		return 0;
	}
	
	public static void SetProgress(TutorialType tutorialType, int value, bool setOnServer = true)
	{
		bool different = false;
		if(instance.progress.ContainsKey(tutorialType))
		{
			if(instance.progress[tutorialType] != value)
			{
				different = true;
				instance.progress[tutorialType] = value;
			}
		}
		else
		{
			instance.progress.Add(tutorialType,value);
			different = true;
		}
		
		// The server is told only when the value changed or was new.
		if(setOnServer && different)
			GS_Events.RequestEvent(GS_Events.TutorialSetProgress, tutorialType, value);
	}

	/// <summary>
	/// ORs the flag into current progress: progress 5 with flag 2 becomes 7, while flag 4 leaves 5
	/// unchanged and sends nothing.
	/// </summary>
	public static void AddFlagToProgress(TutorialType tutorialType, int binaryFlag, bool setOnServer = true)
	{
		// pobranie progresu
		int oldProgress = GetProgress(tutorialType);
		// dodanie flagi
		int newProgress = oldProgress | binaryFlag;
		// ustawienie progresu na nowo
		SetProgress(tutorialType, newProgress, setOnServer);
	}
}
