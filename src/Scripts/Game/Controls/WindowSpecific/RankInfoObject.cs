using UnityEngine;

/// <summary>
/// Script used to keep static ranking data
/// </summary>
public class RankInfoObject : MonoBehaviour
{
    public TextBoxWidthScript gp, dmg, hp, rankName, silverCount;
    public SpriteRenderer icon, iconBG;

    public void SetColor(string style)
    {
        gp.SetTextStyle(style);
        dmg.SetTextStyle(style);
        hp.SetTextStyle(style);
        rankName.SetTextStyle(style);
        silverCount.SetTextStyle(style);
    }
}
