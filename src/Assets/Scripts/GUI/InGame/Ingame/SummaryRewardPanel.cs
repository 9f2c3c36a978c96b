/*
 * Shows one reward line on the battle summary. SetValue picks the icon from rewardType and writes
 * the value with an optional coloured bonus, and SetTotalValue fills and reveals a separate total
 * label.
 */
using CatlikeCoding.TextBox;
using SmartLocalization;
using UnityEngine;

public class SummaryRewardPanel : MonoBehaviour
{
	public enum RewardType
	{
		TROPHIES,
		PRIMARY,
		SECONDARY,
		XP,
		ELO,
		RANKING,
		OTHER,
		WISDOM_POINTS,
		PREMIUM
	}

	public SummaryRewardPanel.RewardType rewardType;

	public SpriteRenderer icon;

	public TextBoxWidthScript totalValue;

	public TextBoxWidthScript currValue;

	public void SetValue(int value, int? bonusValue = null, string prefix = "")
	{
		switch (rewardType)
		{
		// OTHER has no case here, so it keeps whatever sprite the icon already has.
		case RewardType.TROPHIES:
			icon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.ICON_TROPHIES);
			break;
		case RewardType.PRIMARY:
			icon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.ICON_PRIMARY);
			break;
		case RewardType.SECONDARY:
			icon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.ICON_SECONDARY);
			break;
		case RewardType.XP:
			icon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.ICON_XP);
			break;
		case RewardType.ELO:
			icon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.ICON_ELO);
			break;
		case RewardType.RANKING:
			icon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.ICON_RANKING);
			break;
		case RewardType.WISDOM_POINTS:
			icon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.ICON_KNOWLEDGE_POINTS);
			break;
		case RewardType.PREMIUM:
			icon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.ICON_PREMIUM);
			break;
		}
		string text = string.Empty;
		// A bonus of null or 0 adds no suffix. A positive bonus is wrapped as "(+N)" in statGain
		// style, and a negative one is wrapped in error style with no plus added. For example,
		// value 120 with bonus 30 shows 120 followed by (+30).
		if (bonusValue.HasValue)
		{
			if (bonusValue.HasValue && bonusValue.Value > 0)
			{
				text = " <statGain>(+" + SpecialMath.FormatNumber(bonusValue.Value) + ")</>";
			}
			else if (bonusValue.HasValue && bonusValue.Value < 0)
			{
				text = " <error>(" + SpecialMath.FormatNumber(bonusValue.Value) + ")</>";
			}
		}
		// The prefix goes between the clip tag and the number.
		currValue.SetText("<clipY>" + prefix + SpecialMath.FormatNumber(value) + text);
	}

	public void SetTotalValue(int total, string style)
	{
		// style is prepended as raw markup before the translated "Total" label.
		totalValue.SetText(style + Translate.Simple("WildHunt.Total") + ": " + SpecialMath.FormatNumber(total));
		// The total label is activated only when a total is set.
		totalValue.gameObject.SetActive(true);
	}
}
