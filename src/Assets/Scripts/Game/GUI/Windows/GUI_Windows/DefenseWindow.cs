/*
 * Shows the eight level buttons of one defense world, locks the ones beyond the player's unlocked
 * level, and opens a details pop-up for an unlocked level. OnWindowManagerStart must run before
 * anything touches the button array: it builds the 4×2 grid from one template button.
 * SelectedWorld is set from outside before the window opens. BeforeWindowIsShown then turns the
 * world into a start level (world ordinal × 8) for the title and the lock states. SelectDefense
 * adds that same start level to a button's level before comparing with
 * GameData.UnlockedDefenseLevels.
 */
using UnityEngine;

public class DefenseWindow : GenericWindow 
{
	/// <summary>
	/// The ordinal of each member (0 to 5) is the world index that GetWorldStartLevel multiplies by
	/// 8.
	/// </summary>
	public enum DEFENSE_WORLD { WORLD_1, WORLD_2, WORLD_3, WORLD_4, WORLD_5, WORLD_6 };
	
	public DEFENSE_WORLD selectedWorld;
	public DefenseButtonScript firstButton;
	public Sprite spriteLock;

	public Vector2 buttonSpread;
	public Vector3 lockScale;
	public Vector3 shieldScale;

	public ButtonScript detailsWindowCloseBtn;

	public DefenseDetailsWindow popUpDetailsWindow;
	/// <summary>
	/// Eight buttons, stored at index row * 4 + column.
	/// </summary>
	private DefenseButtonScript[] buttons;

	public string styleUnlock = "main";
	public string styleLock = "priceBad";
	
	public DEFENSE_WORLD SelectedWorld
	{
		get { return selectedWorld; }
		// The buttons array must already exist, so this should not be set before
		// OnWindowManagerStart has run. RefreshStars receives the enum ordinal, not the start
		// level.
		set
		{
			selectedWorld = value;
			int worldStart = (int)selectedWorld;
			
			foreach(DefenseButtonScript button in buttons)
			{
				button.RefreshStars(worldStart);
			}
		}
	}

	public override void OnWindowManagerStart()
	{
		buttons = new DefenseButtonScript[8];
		for(int i = 0; i < 4; ++i)
		{
			for(int j = 0; j < 2; ++j)
			{
				// For column i = 2 and row j = 1 the index is 6. That clone gets level 7 and sits
				// two x-spreads right of and one y-spread below the first button.
				int arrayIndex = j * 4 + i;
				if(arrayIndex == 0)
				{
					// Slot 0 reuses the template itself. It is only renamed, so its level stays
					// whatever it already had.
					buttons[arrayIndex] = firstButton;
					buttons[arrayIndex].name = "Button #" + arrayIndex;
				} else
				{
					buttons[arrayIndex] = Object.Instantiate(firstButton.gameObject).GetComponent<DefenseButtonScript>();
					buttons[arrayIndex].name = "Button #" + arrayIndex;
					buttons[arrayIndex].transform.parent = firstButton.transform.parent;
					buttons[arrayIndex].transform.localPosition = new Vector3(
						firstButton.transform.localPosition.x + buttonSpread.x * i,
						firstButton.transform.localPosition.y - buttonSpread.y * j, 
						firstButton.transform.localPosition.z);
					buttons[arrayIndex].SetLevel(arrayIndex + 1);
				}
			}
       }

       // Closing the details pop-up puts the task-75 tutorial arrow back on the first button.
       detailsWindowCloseBtn.OnClickMethod = delegate 
                                            {
                                                popUpDetailsWindow.gameObject.SetActive(false);
												if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK75)
												{
													ArrowManager.ShowArrow(buttons[0].gameObject, ArrowManager.ParentType.WINDOW, scale: 2f, posOffsetY: -0.5f);
												}
                                            };

	}

	public void SetWorldTitle()
	{
		// Reads the world from the DEFENSE window registered in ElementManager rather than from
		// this instance.
		DefenseWindow window = ElementManager.Get<DefenseWindow>("WindowType." + WindowType.DEFENSE);
		int worldNum = window.GetWorldNum();
		
		Title = Translate.Simple("Defense.World" + worldNum);
	}
	
	public void SelectDefense(int level)
	{
		// The level is relative to the world. For example, level 3 in WORLD_2 needs 3 + 8 = 11
		// unlocked levels, and a locked level does nothing.
		if(level + GetWorldStartLevel() <= GameData.UnlockedDefenseLevels)
		{
			popUpDetailsWindow.SetLevel(level, SelectedWorld);
			popUpDetailsWindow.UpdateWindow();
			
			popUpDetailsWindow.gameObject.SetActive(true);
		}
	}

	public override void BeforeWindowIsShown() 
	{
		SetWorldTitle();
		SetShieldButtons();
		
		EntryLimiter.Show("DEFENSE", true);
		
		// Hides any pop-up left open from an earlier visit.
		popUpDetailsWindow.gameObject.SetActive(false);
		if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK75)
		{
			ArrowManager.ShowArrow(buttons[0].gameObject, ArrowManager.ParentType.WINDOW, scale: 2f, posOffsetY: -0.5f);
		}
	}

	public override void OnGameLoadCompleted()
	{
		popUpDetailsWindow.Initialize();
	}

	public override void OnWindowClose()
	{
		EntryLimiter.Hide();

		if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK75)
		{
			ArrowManager.ShowArrow(ElementManager.Get("AttackButton").GetGameObject, ArrowManager.ParentType.NONE, 0.94f, 0.05f);
		}
	}
	
	private void SetShieldButtons()
	{
		foreach(DefenseButtonScript defense in buttons)
		{
			// Uses the same test as SelectDefense: a button is locked when its level plus the
			// world start exceeds the unlocked count.
			defense.SetLock(!(defense.level + GetWorldStartLevel() <= GameData.UnlockedDefenseLevels));
		}
	}
	
	/// <summary>
	/// Gets the world number.
	/// </summary>
	/// <returns>The world number.</returns>
	public int GetWorldNum()
	{
		// The start level is always a multiple of 8, so this is the ordinal plus one. For example,
		// WORLD_3 gives 16, CeilToInt(2) + 1 = 3.
		return Mathf.CeilToInt((float)GetWorldStartLevel() / (float)8) + 1;
	}
	
	/// <summary>
	/// Gets the start level of current selected world
	/// </summary>
	/// <returns>The world start level.</returns>
	public int GetWorldStartLevel()
	{
		return GetWorldStartLevel(SelectedWorld);
	}
	
	/// <summary>
	/// Gets the start level of requested world
	/// </summary>
	/// <returns>The world start level.</returns>
	/// <param name="defenseWorld">Defense world.</param>
	public static int GetWorldStartLevel(DEFENSE_WORLD defenseWorld)
	{
		// WORLD_1 starts at 0 and WORLD_4 at 24.
		return (int) defenseWorld * 8;
	}
}
