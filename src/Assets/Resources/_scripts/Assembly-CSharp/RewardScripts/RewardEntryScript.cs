/*
 * Turns one reward entry's dictionary into a sized UI row. The window calls either BindRewards for
 * a rank range or BindProgressRewards for a points goal. Each sets the heading label, then calls
 * DisplayRewards. DisplayRewards fills the rewards panel and resizes the row from the panel's
 * height.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RewardEntryScript : MonoBehaviour
{
  public GUIWrapPanel rewardsPanel;
  public AutoPanel autoPanel;
  public TextBoxWidthScript positions;
  public GameObject positionsGO;
  public GameObject completedIcon;

  /// <summary>
  /// prevPosLimit is the first rank this entry covers and "End" is the last. If the two are equal
  /// the label shows one rank, such as "#5". Otherwise it shows a range, such as prevPosLimit 4 and
  /// End 10 giving "#4 - #10".
  /// </summary>
  public void BindRewards(IDictionary<string, object> entry, GameObject source, int prevPosLimit)
  {
    completedIcon.SetActive(false);
    int posLimit = SpecialMath.ToInt(entry["End"]);
    positions.SetText(posLimit == prevPosLimit ? "<clipY>#" + SpecialMath.FormatNumber(posLimit) : "<clipY>#" + SpecialMath.FormatNumber(prevPosLimit) + " - #" + SpecialMath.FormatNumber(posLimit));
    DisplayRewards(entry, source);
  }

  /// <summary>
  /// levelID is a zero-based index, so the label shows levelID + 1. The reached points are capped
  /// at "Req", so 1500 points against a goal of 1000 shows 1000 of 1000.
  /// </summary>
  public void BindProgressRewards(IDictionary<string, object> entry, GameObject source, int levelID)
  {
    int requiredPoints = SpecialMath.ToInt(entry["Req"]);
    bool completed = EventInfoWindow.lastKnownMaxUserPoints >= requiredPoints;
    int reachedPoints = Mathf.Min(requiredPoints, EventInfoWindow.lastKnownMaxUserPoints);
    string text = "<clipY>" + Translate.WithParams("RewardsWindow.ProgressLabel", levelID + 1, SpecialMath.FormatNumber(reachedPoints), SpecialMath.FormatNumber(requiredPoints), Translate.Simple("EventPoints"));
    // The icon is only switched on here. The window reads its activeInHierarchy right after this
    // call to find completed rows.
    if (completed)
      completedIcon.SetActive(true);
    positions.SetText(text);
    DisplayRewards(entry, source);
  }

  /// <summary>
  /// Keys not matched by the switch are skipped. "Bottles" maps each bottle name to a count.
  /// </summary>
  private void DisplayRewards(IDictionary<string, object> entry, GameObject source)
  {
    RewardsUtil.Rewards model = new RewardsUtil.Rewards();
    foreach (var keyValuePair in (IDictionary<string, object>) entry["Rewards"])
    {
      switch (keyValuePair.Key)
      {
        case "Bottles":
          IDictionary<string, object> dictionary = (IDictionary<string, object>) keyValuePair.Value;
          model.RewardBottle = new EnumWithValue<Bottle>[dictionary.Count];
          int index = 0;
          foreach (KeyValuePair<string, object> keyValuePair2 in dictionary)
          {
            model.RewardBottle[index] = new EnumWithValue<Bottle>(SpecialMath.ToEnum<Bottle>(keyValuePair2.Key), SpecialMath.ToInt(keyValuePair2.Value));
            ++index;
          }
          break;
        case "Premium":
          model.RewardPremium = SpecialMath.ToInt(keyValuePair.Value);
          break;
        case "Trophies":
          model.RewardTrophies = SpecialMath.ToInt(keyValuePair.Value);
          break;
        case "Knowledge":
          model.RewardKnowledge = SpecialMath.ToInt(keyValuePair.Value);
          break;
        case "Primary":
          model.RewardPrimary = SpecialMath.ToInt(keyValuePair.Value);
          break;
        case "Secondary":
          model.RewardSecondary = SpecialMath.ToInt(keyValuePair.Value);
          break;
      }
      // The slots are rebuilt after every key, so the last pass shows the full model.
      IEnumerable<object> objects = SpecialOfferRewardSlot.GetRewards(model, en_ClipTypes.Vertical).Cast<object>();
      rewardsPanel.ItemsSource.ReplaceWithBinding<SpecialOfferRewardSlot>(objects, source);
      // With an ElementsSize.y of 2.3, the height is 3.0. The row is then 12 by 3.0, and the
      // heading sits at y 1.5, the top edge of the row.
      float panelHeight = 0.7f + rewardsPanel.ElementsSize.y;
      autoPanel.panelSize.y = panelHeight;
      GetComponent<GUIConstSize>().Size = new Vector2(12f, panelHeight);
      positionsGO.transform.localPosition = new Vector3(0.0f, panelHeight / 2f, -0.03f);
    }
  }
}
