/*
 * Lets the player choose normal defense, which opens the worlds window, or hardcore, which opens
 * the Valhalla window. After the game loads, it fills both cost counters and keeps hardcore dimmed
 * and unclickable until more than 32 defense levels are unlocked. Each show sets the texts, shows
 * the entry limiter and, for task 75, a tutorial arrow; closing hides the limiter and moves that
 * arrow to the attack button.
 */
using System;
using UnityEngine;

public class DefenseSelectWindow : GenericWindow
{
	public ButtonScript normalButton;
	public ButtonScript hardcoreButton;
	public TextBoxWidthScript normalName;
	public TextBoxWidthScript hardcoreName;
	public CatlikeCoding.TextBox.TextBox normalCounter;
	public CatlikeCoding.TextBox.TextBox hardcoreCounter;
	public CatlikeCoding.TextBox.TextBox normalDescription;
	public CatlikeCoding.TextBox.TextBox hardcoreDescription;
	public GameObject hardcoreChains, hardcoreEnergyIcon, hardcoreRunesIcon;
	public SpriteRenderer hardcoreIcon;

	public override void OnWindowManagerStart()
	{
		normalButton.OnClickMethod = delegate
                                     	{
                                     		WindowManager.OpenWindow(WindowType.DEFENSE_WORLDS, true);
                                     	};
		hardcoreButton.OnClickMethod = delegate 
		{ 
			WindowManager.OpenWindow(WindowType.VALHALLA, true);
		};
	}

	public override void OnGameLoadCompleted()
	{
		// Shows world 1's entry cost followed by "+".
		normalCounter.SetTextWithRender(LimitManager.entryCost["DEFENSE_W1"] + "+");
		
		Int32 hardcoreEntries = SpecialMath.ToInt(GameData.miscData["VH"]);
		// At 2 or fewer, the energy icon and entryCost*count are shown. From 3 to 6 it shows runes
		// at (count-2)*50, so 4 gives 100; above 6 it shows the max label.
		if (hardcoreEntries <= 2)
		{
			hardcoreEnergyIcon.SetActive(true);
			hardcoreRunesIcon.SetActive(false);
			hardcoreCounter.SetTextWithRender((LimitManager.entryCost["VALHALLA"] * hardcoreEntries).ToString());
		}
		else
		{
			hardcoreEnergyIcon.SetActive(false);
			hardcoreRunesIcon.SetActive(true);
			if (hardcoreEntries <= 6)
				hardcoreCounter.SetTextWithRender(((hardcoreEntries - 2) * 50).ToString());
			else
				hardcoreCounter.SetTextWithRender(Translate.Simple("Info.Max"));
		}

		// Above 32 unlocked levels the chains are removed. Otherwise the icon is greyed and the
		// button's script and collider are destroyed so it cannot be clicked.
		if(GameData.UnlockedDefenseLevels > 32)
		{
			hardcoreChains.SetActive(false);
		}
		else
		{
			hardcoreIcon.color = new Color(0.4f, 0.4f, 0.4f);
			hardcoreButton.DestroyScriptAndCollider();
		}
	}

	public override void BeforeWindowIsShown()
	{
		Title = Translate.Simple("Name.Defense");

		normalName.SetText(Translate.Simple("Defense.Normal.Name"));
		hardcoreName.SetText(Translate.Simple("Defense.Hardcore.Name"));

		normalDescription.SetTextWithRender(Translate.Multiline("Defense.Normal.Description", "\n"));
		hardcoreDescription.SetTextWithRender(Translate.Multiline("Defense.Hardcore.Description", "\n"));
		EntryLimiter.Show("DEFENSE", true);

		if(TasksManager.LastSelectedTask == TasksManager.TaskID.TASK75)
		{
			ArrowManager.ShowArrow(normalButton.gameObject, ArrowManager.ParentType.WINDOW, 0f, 1.55f, 0f, 1.4f, -1.1f);
		}
	}

	public override void OnWindowClose()
	{
		EntryLimiter.Hide();

		// For task 75, the tutorial arrow moves from this window to the attack button.
		if(TasksManager.LastSelectedTask == TasksManager.TaskID.TASK75)
		{
			ArrowManager.ShowArrow(ElementManager.Get("AttackButton").GetGameObject, ArrowManager.ParentType.NONE, 0.94f, 0.05f, -45f, 1.25f, -0.5f);
		}
	}
}
