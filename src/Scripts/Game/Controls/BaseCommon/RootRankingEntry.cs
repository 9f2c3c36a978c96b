/// <summary>
/// It's a scrollbale panel which keeps one sinlge player data on the ranking
/// </summary>
public abstract class RootRankingEntry : GUIClickableControl
{
    [UnityEngine.HideInInspector]
    public RankingWindow parent;
}
