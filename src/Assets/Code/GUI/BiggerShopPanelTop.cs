/*
 * Shows the player's primary, secondary, premium, trophy and experience-pool amounts, each with a
 * symbol suffix. Every frame it checks the amounts, and it re-renders a label only when its value
 * has changed.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class BiggerShopPanelTop : MonoBehaviour {
	public TextBox primaryLabel;
	public TextBox secondaryLabel;
	public TextBox premiumLabel;
	public TextBox trophiesLabel;
	public TextBox knowledgeLabel;

	/// <summary>
	/// Starting at -1 makes the first Update draw each label, unless an amount is itself -1.
	/// </summary>
	int lastPrimary = -1;
	int lastSecondary = -1;
	int lastPremium = -1;
	int lastKnowledge = -1;
	int lastTrophies = -1;

	void Update() {
		Refresh(primaryLabel, GameData.Player.Primary, ref lastPrimary, "<symbols>P</>");
		Refresh(secondaryLabel, GameData.Player.Secondary, ref lastSecondary, "<symbols>S</>");
		Refresh(premiumLabel, GameData.Premium, ref lastPremium, "<symbols>$</>");
		Refresh(trophiesLabel, GameData.Trophies, ref lastTrophies, "<symbols>C</>");
		Refresh(knowledgeLabel, GameData.ExperiencePool, ref lastKnowledge, "<symbols>K</>");
	}

	void Refresh(TextBox label, int value, ref int oldValue, string symbol) {
		if (value != oldValue) {
			oldValue = value;
			label.SetText(SpecialMath.ShortenedNumberNotation(value) + symbol);
			label.RenderText();
		}
	}
}
