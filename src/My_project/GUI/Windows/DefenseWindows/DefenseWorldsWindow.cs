/*
 * Builds a horizontally scrolling row with one DefenseWorldButton per entry in worldIcons, each
 * placed ITEM_WIDTH further along x. The row is clipped through ScrollingManagerX. After the game
 * loads, each world is marked active or locked from GameData.UnlockedDefenseLevels. Each time the
 * window opens, the row scrolls toward the world holding the latest unlocked level. Update then
 * copies scroll changes to the container and click permission to every button.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefenseWorldsWindow : GenericWindow
{
	/// <summary>
	/// The spacing between neighbouring buttons. It is also used for the container width and the
	/// scroll limits.
	/// </summary>
	private const float ITEM_WIDTH = 3.85f;
	public CatlikeCoding.TextBox.TextBox description;
	public Sprite[] worldIcons;
	
	public GameObject scrollableContainer;
	public GameObject shaderClippingArea;
	
	private List<DefenseWorldButton> allButtons;
	
	private ScrollingManagerX scrollManagerX;
	
	public override void OnWindowManagerStart()
	{
		description.SetText(Translate.Simple("Defense.Description"));
		description.RenderText();
		allButtons = new List<DefenseWorldButton>();
		
		GameObject prefab = Resources.Load<GameObject>("GUI/Prefabs/DefenseWorldButton");
		
		for(int x = 0; x < worldIcons.Length; x++)
		{
			GameObject scrollableBtn = Object.Instantiate(prefab);
			scrollableBtn.transform.parent = scrollableContainer.transform;
			scrollableBtn.transform.localPosition = new Vector3(ITEM_WIDTH * x, 0f, 0f);
			DefenseWorldButton script = scrollableBtn.GetComponent<DefenseWorldButton>();
			
			
			int iterator = x + 1;
			// Button x maps to the name "WORLD_" + (x + 1), so worldIcons must not have more
			// entries than DEFENSE_WORLD has members.
			DefenseWindow.DEFENSE_WORLD world = SpecialMath.ToEnum<DefenseWindow.DEFENSE_WORLD>("WORLD_" + iterator);
			
			//SetTitle
			script.label.SetText("<clipX>" + Translate.Simple("Defense.World" + iterator));
			script.defenseWorld = world;
			// The entry cost is looked up under "DEFENSE_W" plus the same 1-based number.
			script.entryCounterTxt.SetText("<clipX>" + LimitManager.entryCost["DEFENSE_W" + iterator]);
			script.icon.sprite = worldIcons[x];
			
			allButtons.Add(script);
		}

		scrollManagerX = new ScrollingManagerX(shaderClippingArea, gameObject);

		float containerWidth = worldIcons.Length *	ITEM_WIDTH;
		// For six icons the container is 23.1 wide. With a clipping area of width W, the left
		// limit is -23.1 + W/2 + 1.925 and the right limit is -W/2 + 1.925.
		scrollManagerX.SetSoftScrollLimitLeft = -containerWidth + scrollManagerX.GetShaderAreaWidth / 2f + ITEM_WIDTH / 2f;
		scrollManagerX.SetSoftScrollLimitRight = -scrollManagerX.GetShaderAreaWidth / 2f + ITEM_WIDTH / 2f;
	}
	
	public override void OnGameLoadCompleted()
	{
		for(int i = 0; i < allButtons.Count; i++)
		{
			// The check is strict, so a world is active once its first level is unlocked. WORLD_2
			// starts at 8 and becomes active at 9 unlocked levels.
			if(DefenseWindow.GetWorldStartLevel(allButtons[i].defenseWorld) < GameData.UnlockedDefenseLevels)
			{
				allButtons[i].SetWorldActive(true);
			} else
			{
				allButtons[i].SetWorldActive(false);
			}
			
		}
	}
	
	public override void BeforeWindowIsShown() 
	{

		Title = Translate.Simple("Defense");
		
		EntryLimiter.Show("DEFENSE", true);
		// Refreshes clipping on each of the four clip materials the buttons can use, including the
		// desaturation material of locked worlds.
		scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.CLIP_X);
		scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_X);
		scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X);
		scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_SYMBOL_CLIP_X);
		
		// (Unlocked - 1) / 8 is the zero-based world of the newest unlocked level, and each world
		// past the third shifts the row one ITEM_WIDTH left. With 30 unlocked, 29 / 8 = 3, giving
		// right limit - 3.85. With 9 unlocked the shift would be positive, so Min keeps the right
		// limit. Max stops at the left limit.
		scrollManagerX.Scroll = Mathf.Min(scrollManagerX.GetSoftScrollLimitRight, 
			Mathf.Max(scrollManagerX.GetSoftScrollLimitRight - ITEM_WIDTH * (((GameData.UnlockedDefenseLevels - 1) / 8) - 2), scrollManagerX.GetSoftScrollLimitLeft));
		
		
		if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK75)
		{
			ArrowManager.ShowArrow(allButtons[0].gameObject, ArrowManager.ParentType.ELEMENT, posOffsetX: -0.2f, posOffsetY: -0.5f, scale: 2f, material: ReferenceDictionary.MATERIAL_KEY.CLIP_X);
		}
	}

	private void Update()
	{
		if(scrollManagerX.IsScrollChanged)
		{
			scrollableContainer.transform.localPosition = new Vector3(scrollManagerX.Scroll, scrollableContainer.transform.localPosition.y, 0f);
		}

		// Passes the scroll manager's click permission to every button only when that permission
		// changes.
		if(scrollManagerX.IsClickBanChanged)
		{
			foreach(DefenseWorldButton script in allButtons)
			{
				script.buttonScript.SetClickAllowed = scrollManagerX.IsClickAllowed;
			}
		}
	}

	public override void OnWindowClose()
	{
		EntryLimiter.Hide();

		if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK75)
		{
			ArrowManager.ShowArrow(ElementManager.Get("AttackButton").GetGameObject, ArrowManager.ParentType.NONE, 0.94f, 0.05f);
		}
	}
}
