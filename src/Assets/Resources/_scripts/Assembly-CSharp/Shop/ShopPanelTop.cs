/*
 * Each frame fills three shop labels with the player's primary and secondary amounts and the
 * premium amount, formatted by SpecialIcons, and re-renders them.
 */
using CatlikeCoding.TextBox;
using UnityEngine;

public class ShopPanelTop : MonoBehaviour
{

  public TextBox primaryLabel;
  public TextBox secondaryLabel;
  public TextBox premiumLabel;

  private void Update()
  {
    primaryLabel.SetText(SpecialIcons.GetPrimary(GameData.Player.Primary));
    primaryLabel.RenderText();

    secondaryLabel.SetText(SpecialIcons.GetSecondary(GameData.Player.Secondary));
    secondaryLabel.RenderText();

    premiumLabel.SetText(SpecialIcons.GetPremium(GameData.Premium));
    premiumLabel.RenderText();
  }

}
