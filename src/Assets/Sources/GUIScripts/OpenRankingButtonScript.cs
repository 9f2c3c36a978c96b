/*
 * On start, assigns OnClickMethod a handler that opens the ranking window with the player-might
 * ranking type.
 */
using UnityEngine;

public class OpenRankingButtonScript : ButtonScript
{
	// Use this for initialization
	public override void Start ()
	{
		OnClickMethod = () => {
			RankingWindow.Open(RankingWindow.RankingType.PLAYER_MIGHT);
		};
	}
}
