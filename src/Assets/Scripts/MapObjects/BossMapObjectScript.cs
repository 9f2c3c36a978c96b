/*
 * Map marker for a boss: a click opens the boss window only when there is no previous boss or the
 * previous boss's dungeon is completed, and the stars show that dungeon's score. It registers
 * itself with WorldMapScript through the base class's Awake.
 */
using UnityEngine;

public class BossMapObjectScript : CampaignMapObjectScript
{
	public DungeonHelper.MapName level;
	public BossMapObjectScript prevBoss;
	public BossMapObjectScript nextBoss;
	
	public override void OnClick()
	{
		if(prevBoss == null || DungeonHelper.WasDungeonCompleted(prevBoss.level.ToString()))
		{
			BossWindow window=ElementManager.Get<BossWindow>("WindowType."+WindowType.BOSS);
			
			window.SelectBoss(level,this);
			WindowManager.OpenWindow(WindowType.BOSS);
		}
	}
	
	public override void LoadStars()
	{
		int score=DungeonHelper.GetDungeonScore(level.ToString());
		for(int i=0;i<stars.Length;i++)
		{
			// Stars below the score are lit, so a score of 2 with 3 stars shows the first two.
			stars[i].SetActive(i<score);
		}
	}
	
	protected override void Register()
	{
		WorldMapScript.RegisterBossObj(this);
	}
}
