/*
 * Represents one world in the defense world list. A click stores the world on the DEFENSE window
 * before opening it. A locked state desaturates the button and removes its click handling.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class DefenseWorldButton : MonoBehaviour {
	
	public TextBoxWidthScript label;
	public TextBox stars;
	
	public TextBoxWidthScript entryCounterTxt;
	public ButtonScript buttonScript;
	
	public GameObject entryCounter;
	public GameObject lockIcon;
	public SpriteRenderer icon;
	public SpriteRenderer bg;
	
	[HideInInspector]
	public DefenseWindow.DEFENSE_WORLD defenseWorld;

	private void Start()
	{
		buttonScript.OnClickMethod = OnClick;
	}
	
	private void OnClick()
	{
		DefenseWindow window = ElementManager.Get<DefenseWindow>("WindowType." + WindowType.DEFENSE);
		// The world is set first so the setter refreshes stars before the window is shown.
		window.SelectedWorld = defenseWorld;
		
		WindowManager.OpenWindow(WindowType.DEFENSE);
	}
	
	public void SetWorldActive(bool worldActive)
	{
		if(worldActive)
		{
			entryCounter.SetActive(true);
			lockIcon.SetActive(false);
		} else
		{
			bg.sharedMaterial = icon.sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X);
			bg.color = Color.black;
			entryCounter.SetActive(false);
			lockIcon.SetActive(true);
			
			// This removes click handling for good, and the true branch does not put it back.
			buttonScript.DestroyScriptAndCollider();
		}

		// The star total covers the world's eight 1-based levels. WORLD_2 sums levels 9 to 16, and
		// the total is shown against a fixed 24.
		int worldStart = ((int)defenseWorld) * 8 + 1;
		int worldEnd = worldStart + 8;
		int starsCount = 0;

		for (int i = worldStart; i < worldEnd; i++)
		{
			starsCount += GameData.GetDefenseStars(i);
		}

		stars.SetTextWithRender("<clipX>" + starsCount + "/24</><symbolsx>&</>");
	}

}
