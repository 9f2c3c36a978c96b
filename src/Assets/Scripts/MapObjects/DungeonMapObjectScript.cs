/*
 * Map marker for a dungeon: a click opens the dungeon map window only when there is no previous
 * dungeon or the previous one is completed, the stars show the dungeon score, and the marker
 * registers itself with WorldMapScript.
 */
using UnityEngine;

public class DungeonMapObjectScript : CampaignMapObjectScript
{
	public DungeonHelper.MapName level;
	public DungeonMapObjectScript prevDungeon;
	public DungeonMapObjectScript nextDungeon;
	
	public override void OnClick()
	{
		if(prevDungeon == null || DungeonHelper.WasDungeonCompleted(prevDungeon.level.ToString()))
		{
			DungeonMapWindow window=ElementManager.Get<DungeonMapWindow>("WindowType."+WindowType.MAP_DUNGEON);
			
			// The window receives the marker itself, not just its level.
			window.SetLevel(this);
			WindowManager.OpenWindow(WindowType.MAP_DUNGEON);
		}
	}
	
	public override void LoadStars()
	{
		int score=DungeonHelper.GetDungeonScore(level.ToString());
		for(int i=0;i<stars.Length;i++)
		{
			stars[i].SetActive(i<score);
		}
	}
	
	protected override void Register()
	{
		WorldMapScript.RegisterDungeonObj(this);
	}
}
