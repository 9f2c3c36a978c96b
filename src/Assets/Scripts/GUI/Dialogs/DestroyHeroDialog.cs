/*
 * Holds the button and label references of a hero-destroy dialog and the paid-option price for
 * each rarity. The GetPaidCost overloads narrow a hero ID to its Hero, and then to its Rarity,
 * before the switch.
 */
using UnityEngine;

public class DestroyHeroDialog : MonoBehaviour
{
	//scene
    public ButtonScript closeButton;
	public ButtonScript freeButton;
	public ButtonScript paidButton;

	public TextBoxWidthScript titleLabel;
	public TextBoxWidthScript freeLabel;
	public TextBoxWidthScript paidLabel;

	public TextBoxWidthScript lineTop;
	public CatlikeCoding.TextBox.TextBox lineLeft;
	public CatlikeCoding.TextBox.TextBox lineRight;

	public const int PAID_COST_COMMON = 50;
	public const int PAID_COST_RARE = 150;
	public const int PAID_COST_EPIC = 400;
	public const int PAID_COST_LEGEND = 1000;

	/// <summary>
	/// Looks up the hero by ID and forwards its type, rarity and stars to the other overload.
	/// </summary>
	public void Initialise(int heroID, BoolDelegate onClickConfirm)
	{
		var hero = HeroManager.DictionaryOfHeroes[heroID];
		Initialise(hero.HeroType, hero.Rarity, hero.Stars, onClickConfirm);
	}

	public void Initialise(HeroType heroType, Rarity? currentRarity, int heroStars, BoolDelegate onClickConfirm)
	{

	}

	void OnClickClose()
	{
		Destroy(gameObject);
	}
	
	public static int GetPaidCost(int heroID)
	{
		return GetPaidCost(HeroManager.DictionaryOfHeroes[heroID]);
	}
	
	public static int GetPaidCost(Hero hero)
	{
		return GetPaidCost(hero.Rarity);
	}
	
	public static int GetPaidCost(Rarity rarity)
	{
		switch(rarity)
		{
		case Rarity.COMMON: return PAID_COST_COMMON;
		case Rarity.RARE:	return PAID_COST_RARE;
		case Rarity.EPIC:	return PAID_COST_EPIC;
		case Rarity.LEGEND:	return PAID_COST_LEGEND;
		// Any rarity outside the four listed gets int.MaxValue as its cost.
		default:			return int.MaxValue;
		}
	}
}
