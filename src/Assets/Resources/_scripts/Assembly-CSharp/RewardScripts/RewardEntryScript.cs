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

  public void BindRewards(IDictionary<string, object> entry, GameObject source, int prevPosLimit)
  {
    completedIcon.SetActive(false);
    int num = SpecialMath.ToInt(entry["End"]);
    positions.SetText(num == prevPosLimit ? "<clipY>#" + SpecialMath.FormatNumber(num) : "<clipY>#" + SpecialMath.FormatNumber(prevPosLimit) + " - #" + SpecialMath.FormatNumber(num));
    DisplayRewards(entry, source);
  }

  public void BindProgressRewards(IDictionary<string, object> entry, GameObject source, int levelID)
  {
    int num1 = SpecialMath.ToInt(entry["Req"]);
    bool flag = EventInfoWindow.lastKnownMaxUserPoints >= num1;
    int num2 = Mathf.Min(num1, EventInfoWindow.lastKnownMaxUserPoints);
    string text = "<clipY>" + Translate.WithParams("RewardsWindow.ProgressLabel", (object) (levelID + 1), (object) SpecialMath.FormatNumber(num2), (object) SpecialMath.FormatNumber(num1), (object) Translate.Simple("EventPoints"));
    if (flag)
      completedIcon.SetActive(true);
    positions.SetText(text);
    DisplayRewards(entry, source);
  }

  private void DisplayRewards(IDictionary<string, object> entry, GameObject source)
  {
    RewardsUtil.Rewards model = new RewardsUtil.Rewards();
    foreach (var keyValuePair in (IEnumerable<KeyValuePair<string, object>>) (IDictionary<string, object>) entry["Rewards"])
    {
      switch (keyValuePair.Key)
      {
        case "Bottles":
          IDictionary<string, object> dictionary = (IDictionary<string, object>) keyValuePair.Value;
          model.RewardBottle = new EnumWithValue<Bottle>[((ICollection<KeyValuePair<string, object>>) dictionary).Count];
          int index = 0;
          foreach (KeyValuePair<string, object> keyValuePair2 in (IEnumerable<KeyValuePair<string, object>>) dictionary)
          {
            model.RewardBottle[index] = new EnumWithValue<Bottle>(SpecialMath.ToEnum<Bottle>((object) keyValuePair2.Key), SpecialMath.ToInt(keyValuePair2.Value));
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
      IEnumerable<object> objects = SpecialOfferRewardSlot.GetRewards(model, en_ClipTypes.Vertical).Cast<object>();
      rewardsPanel.ItemsSource.ReplaceWithBinding<SpecialOfferRewardSlot>((IEnumerable) objects, source);
      float f = 0.7f + rewardsPanel.ElementsSize.y;
      autoPanel.panelSize.y = f;
      GetComponent<GUIConstSize>().Size = new Vector2(12f, f);
      positionsGO.transform.localPosition = new Vector3(0.0f, f / 2f, -0.03f);
    }
  }
}
