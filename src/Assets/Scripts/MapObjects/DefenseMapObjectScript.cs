/*
 * Map marker for a defense level: a click opens the defense map window only for unlocked levels,
 * the stars come from GameData.GetDefenseStars, and the marker registers itself with
 * WorldMapScript.
 */
using UnityEngine;

public class DefenseMapObjectScript : CampaignMapObjectScript
{
	public DefenseManager.DEFENSE_LEVEL level;
	public DefenseMapObjectScript prevDef;
	public DefenseMapObjectScript nextDef;
	
	public override void OnClick()
	{
		// The level's int value is compared to the unlocked count, so with 3 unlocked, levels with
		// values up to 3 open.
		if((int)level<=GameData.UnlockedDefenseLevels)
		{
			DefenseMapWindow window=ElementManager.Get<DefenseMapWindow>("WindowType."+WindowType.MAP_DEFENSE);
			
			window.SetLevel(this);
			WindowManager.OpenWindow(WindowType.MAP_DEFENSE);
		}
	}
	
	public override void LoadStars()
	{
		int score=GameData.GetDefenseStars((int)level);
		for(int i=0;i<stars.Length;i++)
		{
			stars[i].SetActive(i<score);
		}
	}
	
	protected override void Register()
	{
		WorldMapScript.RegisterDefenseObj(this);
	}
}
