/*
 * Drives a card's animations by clip name and shows the premium cost of its next reveal. Create
 * must run before PlayAnimation, because it fetches the Animation component that PlayAnimation
 * plays on. LastAnimation records the name of each clip played.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class CardScript : MonoBehaviour {

	public const int REVEAL1_COST = 10;
	public const int REVEAL2_COST = 20;

	[HideInInspector]
	public Animation anim;
	
	public ButtonScript button;
	
	public GameObject[] rewards;
	
	public string idle;
	public string rotate;
	public string rotateLeft;
	public string rotateRight;
	public string disappear;
	public string jackpot;
	public string jackpotEnd;
	public string end;
	public string endLeft;
	public string endRight;
    
	public TextBox revealCost;
	public GameObject revealCostGO;

	public string LastAnimation {
		get;
		private set;
	}
	
	public void Create() {
		anim = GetComponent<Animation>();
	}
	
	public void PlayAnimation(string animationName) {
		LastAnimation = animationName;
		
		anim.Play(animationName);
	}

	public void HideCost() {
		revealCostGO.SetActive(false);
	}

	public void ShowCost(int revealItr) {
		revealCostGO.SetActive(true);
		// The cost shown is for revealItr + 1: 0 shows 10, 1 shows 20, and any other value maps to
		// 0.
		revealCost.SetTextWithRender(SpecialIcons.GetPremium(GetRevealCost(revealItr + 1)));
	}
    
	public static int GetRevealCost(int revealItr) {
		switch(revealItr) {
		    case 1: return REVEAL1_COST;
		    case 2: return REVEAL2_COST;
		    default: return 0;
		}
	}
}
