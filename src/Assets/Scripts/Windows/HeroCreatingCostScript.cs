/*
 * Shows one creation cost as a progress bar, a shortened "has/cost" text and a symbol, with an ok
 * or a no icon depending on whether the player has enough.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class HeroCreatingCostScript : MonoBehaviour {
	
	public ProgressBarShaderScript costProgressBar;
	public TextBoxWidthScript costBarValue;
	public TextBox costSymbol;
	public GameObject iconOk;
	public GameObject iconNo;

	public void Initialize(Hero.HeroCreationSharedData.CostBarData data){
		
		// Clamped to 0..1: 150 of 200 gives 0.75 and the no icon, while 300 of 200 caps at 1 and
		// shows ok.
		float percent = Mathf.Clamp01((float)data.PlayerHas / (float)data.Cost);
		
		costProgressBar.Percent = percent;
		costBarValue.SetText(SpecialMath.ShortenedNumberNotation(data.PlayerHas) + "/" + SpecialMath.ShortenedNumberNotation(data.Cost));
		costSymbol.SetTextWithRender(data.Symbol);
		
		if(percent >= 1){
			iconOk.SetActive(true);
			iconNo.SetActive(false);
		}else{
			iconOk.SetActive(false);
			iconNo.SetActive(true);
		}

	}
}
