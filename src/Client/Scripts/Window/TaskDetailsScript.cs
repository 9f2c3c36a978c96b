/*
 * Shows one task's details: its title, description, category stars and rewards, plus skip, go-to
 * and abandon buttons. OnWindowManagerStart wires the handlers and pre-creates five reward slots.
 * SetBindingSource stores the task and refreshes labels, button states, category and rewards.
 * BeforeWindowIsShown sets the title, a tutorial arrow and an effect on the go-to button. The
 * go-to handler splits the task's translated route string on dots and sends the player to a
 * window, the village, edit mode or name input. Many tasks override which window opens or preset
 * its state. Closing notifies the tasks window, closes the tutorial dialog and drops the effect.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class TaskDetailsScript : GenericWindow
{
	public ButtonScript SkipButton;
	
	public ButtonScript GoToButton;

	public ButtonScript abandonButton;
	
	public TextBoxWidthScript lbSkip;
	
	public TextBoxWidthScript lbGoTo;

	public TextBoxWidthScript lbAbandon;

	public CatlikeCoding.TextBox.TextBox Description;
	
	public TextBoxWidthScript lbRewardsTitle;

    public GUIItemsContainer listRewards;
	
	public TaskTutorialDialog dialTaskTutorial;
	
	public TaskCategory TaskCategory;
	
	public GameObject goTaskCategory;

	/// <summary>
	/// Effect under the go-to button; it is created only while null and destroyed and reset on
	/// close.
	/// </summary>
	private GameObject goToFx = null;

    /// <summary>
    /// Read by BeforeWindowIsShown and every handler, so it must be bound before the window is
    /// shown.
    /// </summary>
    public TasksManager.AbstractTask Task { get; set; }
	
	/// <summary>
	/// Dot-separated route from the task's ".GoTo" translation. The first part picks the
	/// destination family and later parts give its details. An empty value hides the go-to button.
	/// </summary>
	private string GoTo { get; set; }
	
	/// <summary>
	/// Loaded once at start; it is the template for the five initial slots and for later reward
	/// rebinding.
	/// </summary>
	private GameObject BottleSlotPrefab { get; set; }

	public override void OnWindowManagerStart()
	{		
		BottleSlotPrefab = ResourceManager.GetResource( "GUI/Prefabs/BindableBottleSlot" );
        SkipButton.OnClickMethod = SkipButton_Click;
        GoToButton.OnClickMethod = GoToButton_Click;
		abandonButton.OnClickMethod = AbandonButton_Click;
		
		lbGoTo.SetText(Translate.Simple("TasksWindow.GoTo"));
		
		dialTaskTutorial.Init();

        // Event-driven refresh is locked while placeholders are added, then a single explicit
        // Refresh runs.
        listRewards.LockRefreshFromEvents = true;
        for ( int i = 1; i <= 5; i++ )
        {
            GameObject Scrap = (GameObject)GameObject.Instantiate( BottleSlotPrefab );
            Scrap.transform.localPosition = StaticDefinition.Vector3Zero;
            // With worldPositionStays false, the zero local position set above is kept relative to
            // the rewards list.
            Scrap.transform.SetParent( listRewards.transform, false );
        }
        listRewards.Refresh();
		
		base.OnWindowManagerStart();
	}

	public override void BeforeWindowIsShown()
	{
		// Only an active tutorial task gets the arrow pointing at the close button.
		if( TasksManager.IsTutorialTask(Task.taskID) && Task.status == TasksManager.TaskState.ACTIVE) {
			ShowTutorialArrowOnCloseButton();
		}
		Title = Translate.Simple(Task.taskID.ToString() + ".Title");
        // Binds the tutorial dialog only if nothing bound it yet; RefershBindings always rebinds
        // it.
        if ( !dialTaskTutorial.IsTaskSet && Task != null )
            dialTaskTutorial.SetBindingSource( Task );

		// The effect is added only below 2000 might, and once per opening, because goToFx stays
		// set until close.
		if (GameData.MaxMight < 2000 && goToFx == null)
		{
			goToFx = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("FxPrefabs/SummaryButton"));
			goToFx.transform.parent = GoToButton.transform;
			// Offset slightly along z from the button so it does not sit exactly on the button's
			// plane.
			goToFx.transform.localPosition = new Vector3(0, 0, -0.01f);
		}
	}

	public void SetBindingSource( TasksManager.AbstractTask t_BindingSource )
	{
		Task = t_BindingSource;
		RefershBindings();
	}
	
	/// <summary>
	/// Transfers data from storage to persepective managed GUI members
	/// </summary>
	private void RefershBindings()
	{
		// Abandon button
		if (TasksManager.GetTask(3).status == TasksManager.TaskState.LOCKED)
		{
			// While task 3 is locked, no abandon limit is shown.
			lbAbandon.SetText(Translate.Simple("TasksWindow.Abandon"));
		}
		else
		{
			// Shows the abandons left out of three; a counter of 1 appends " (2/3)".
			lbAbandon.SetText(Translate.Simple("TasksWindow.Abandon") + " (" + (3 - TasksManager.AbandonedTasksCounter) + "/" + 3 + ")");
		}

		// Once task 3 is unlocked and three abandons are used, the button is disabled and
		// desaturated. Otherwise it is re-enabled with the default material, so rebinding restores
		// it.
		if (TasksManager.GetTask(3).status != TasksManager.TaskState.LOCKED && TasksManager.AbandonedTasksCounter >= 3)
		{
			abandonButton.Disable(Color.white);
			SpecialMath.SetChildAndParentMaterials(abandonButton.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
		}
		else
		{
			abandonButton.Enable();
			SpecialMath.SetChildAndParentMaterials(abandonButton.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
		}

		
        // The go-to button's visibility below depends on this string being non-empty.
        GoTo = Translate.Simple( Task.taskID.ToString() + ".GoTo", true );
		lbRewardsTitle.SetText(Translate.Simple("TasksWindow.Rewards"));
        dialTaskTutorial.SetBindingSource( Task );
        // The description must be rendered to get the prefferred height
        string Desc = TasksManager.TranslateDesc( Task );
        Description.SetTextWithRender( "<near>" + Desc );
		
		
		// All three buttons start hidden; only an active task can show any of them.
		bool bShowSkip = false; 		// skip button visibility
		bool bShowGoTo = false; 		// go to button visibility
		bool bShowAbandon = false;		// abandon button visibility
		
		switch(Task.status)
		{
			case TasksManager.TaskState.ACTIVE: // only for active tasks
				// Daily tasks never show skip or abandon. Non-daily tasks are cast to
				// TasksManager.Task, so they must be that type. A negative skip cost hides the
				// skip button.
				bShowSkip = !Task.isDaily && ((TasksManager.Task) Task).skipCost >= 0;
				bShowGoTo = !string.IsNullOrEmpty(GoTo);
				bShowAbandon = !Task.isDaily && ((TasksManager.Task) Task).IsAbandonable;
				
				if(bShowSkip) lbSkip.SetText(Translate.Simple("TasksWindow.Skip") + " " + SpecialMath.FormatNumber(((TasksManager.Task) Task).skipCost));
				break;
		}
		
		SkipButton.gameObject.SetActive(bShowSkip);
		abandonButton.gameObject.SetActive(bShowAbandon);
		GoToButton.gameObject.SetActive(bShowGoTo);
		
		// The category panel is bound only for non-daily tasks, which use the same cast.
		goTaskCategory.SetActive( !Task.isDaily );
		if ( !Task.isDaily )
			TaskCategory.SetBindingSource( ((TasksManager.Task) Task).category );

        // Replaces the reward slots with bindings built from the task's rewards, using the prefab
        // as the template.
        listRewards.ItemsSource.ReplaceWithBinding<SpecialOfferRewardSlot>( SpecialOfferRewardSlot.GetRewards(Task.Rewards, en_ClipTypes.None), BottleSlotPrefab, GUIItemsSource.en_DestroyAction.SetNullSource);
		
	}
	
	/// <summary>
	/// Skip Task
	/// </summary>
	private void SkipButton_Click()
	{
		// Asks for confirmation showing the premium cost. Only after the skip call returns is the
		// tasks window opened and the previous entry popped.
		DialogWindow.AddMessage(Translate.Simple("Dialog.SpendPremiumTitle"), Translate.Var("Dialog.SkipTask", SpecialIcons.GetPremium(((TasksManager.Task) Task).skipCost)), delegate()
		{
			TasksManager.Skip((TasksManager.Task) Task);
			WindowManager.OpenWindow(WindowType.TASKS, false);
			WindowManager.PopPrevious();
		});
	}

	/// <summary>
	/// Abandon Task
	/// </summary>
	private void AbandonButton_Click()
	{
		// Same confirm-then-reopen flow as skip; the abandon counter shown on the button is read
		// on the next binding.
		DialogWindow.AddMessage(Translate.Simple("Dialog.AbandonTask.Title"), Translate.Simple("Dialog.AbandonTask.Body"), delegate()
		{
			TasksManager.Abandon((TasksManager.Task) Task);
			WindowManager.OpenWindow(WindowType.TASKS, false);
			WindowManager.PopPrevious();
		});
	}
	
	
	/// <summary>
	/// Open go to window
	/// </summary>
	private void GoToButton_Click()
	{
		// A "Window" route needs at least two parts, or the index below throws.
		string[] GoToArray = GoTo.Split('.');
		
		if(GoToArray[0] == "Window")
		{
			// HERO_FOR_RUNES is special only with exactly three parts; other lengths fall through
			// to the generic parse below.
			if(GoToArray[1] == "HERO_FOR_RUNES" && GoToArray.Length == 3)
			{
				WindowManager.OpenWindow(WindowType.HERO_FOR_RUNES, true);
			}
			else if(GoToArray[1] == "GUILDS_RANKING")
			{
				RankingWindow.Open(RankingWindow.RankingType.GUILD_JOIN);
			}
			else if(GoToArray[1] == "TRANSFORM_COLLECTABLES")
			{
                // Needs four parts: part 3 is a flag where "1" gives false and anything else gives
                // true, and part 4 names the rarity.
                TransformCollectablesScript transformWindow = ElementManager.Get<TransformCollectablesScript>("WindowType." + WindowType.TRANSFORM_COLLECTABLES);
                transformWindow.SetOpenParams(
                    GoToArray[3].ToEnum<Rarity>(),
                    GoToArray[2].ToInt() != 1);
				WindowManager.OpenWindow(WindowType.TRANSFORM_COLLECTABLES, true);
			}
			else
			{
                // Generic case: part 2 names the window. The per-task switch may swap it, preset
                // state on the target window, or open something else itself and clear OpenWindow.
                WindowType WindowType = GoToArray[1].ToEnum<WindowType>();
                bool OpenWindow = true;
                switch ( Task.taskID )
                {
                    
                case TasksManager.TaskID.TASK138:
                    OpenWindow = false;
                    ItemCraftingWindow.OpenAtCategory(ItemCraftingWindow.RecipeCategory.EVO);
                    break;
                case TasksManager.TaskID.TASK21: // Join a guild
				case TasksManager.TaskID.TASK22: // Donate coins to your guild
                    // A member of a guild is sent to chat with the guild channel selected;
                    // otherwise the routed window opens.
                    if (GameData.GuildID != null)
                    {
                        ChatManager.SelectChannel("GUILD", null);
                        WindowType = WindowType.CHAT;
                    }
                    break;
                case TasksManager.TaskID.TASK63: // Buy ballista tower
				case TasksManager.TaskID.TASK83: // Place master key -> place ballista tower
                    // If the needed offense magic is not owned, the magic window opens on the
                    // offense category; otherwise the routed window opens.
                    if (!GameData.Magic.ContainsMagic(MagicManager.MAGIC_TYPE.BALLISTA, MagicManager.MAGIC_CATEGORY.OFFENSE))
					{
						ElementManager.Get<MagicWindow>("WindowType." + WindowType.MAGIC.ToString()).selectedCategory = MagicManager.MAGIC_CATEGORY.OFFENSE;
						WindowType = WindowType.MAGIC;
					}
                    break;
				case TasksManager.TaskID.TASK10: // Buy healing spell tower
                    if (!GameData.Magic.ContainsMagic(MagicManager.MAGIC_TYPE.HEALING, MagicManager.MAGIC_CATEGORY.OFFENSE))
					{
						ElementManager.Get<MagicWindow>("WindowType." + WindowType.MAGIC.ToString()).selectedCategory = MagicManager.MAGIC_CATEGORY.OFFENSE;
						WindowType = WindowType.MAGIC;
					}
                    break;
				case TasksManager.TaskID.TASK11: // Buy banner spell tower
                    if (!GameData.Magic.ContainsMagic(MagicManager.MAGIC_TYPE.BANNER, MagicManager.MAGIC_CATEGORY.OFFENSE))
					{
						ElementManager.Get<MagicWindow>("WindowType." + WindowType.MAGIC.ToString()).selectedCategory = MagicManager.MAGIC_CATEGORY.OFFENSE;
						WindowType = WindowType.MAGIC;
					}
                    break;
				case TasksManager.TaskID.TASK12: // Buy dispellable spell tower
                    if (!GameData.Magic.ContainsMagic(MagicManager.MAGIC_TYPE.DISPEL, MagicManager.MAGIC_CATEGORY.OFFENSE))
					{
						ElementManager.Get<MagicWindow>("WindowType." + WindowType.MAGIC.ToString()).selectedCategory = MagicManager.MAGIC_CATEGORY.OFFENSE;
						WindowType = WindowType.MAGIC;
					}
                    break;
				case TasksManager.TaskID.TASK13: // Buy guardian spell tower
                    if (!GameData.Magic.ContainsMagic(MagicManager.MAGIC_TYPE.GUARDIAN, MagicManager.MAGIC_CATEGORY.OFFENSE))
					{
						ElementManager.Get<MagicWindow>("WindowType." + WindowType.MAGIC.ToString()).selectedCategory = MagicManager.MAGIC_CATEGORY.OFFENSE;
						WindowType = WindowType.MAGIC;
					}
                    break;
				case TasksManager.TaskID.TASK14: // Buy rage spell tower
                    if (!GameData.Magic.ContainsMagic(MagicManager.MAGIC_TYPE.RAGE, MagicManager.MAGIC_CATEGORY.OFFENSE))
					{
						ElementManager.Get<MagicWindow>("WindowType." + WindowType.MAGIC.ToString()).selectedCategory = MagicManager.MAGIC_CATEGORY.OFFENSE;
						WindowType = WindowType.MAGIC;
					}
                    break;
				case TasksManager.TaskID.TASK15: // Buy freeze spell tower
                    if (!GameData.Magic.ContainsMagic(MagicManager.MAGIC_TYPE.FREEZE, MagicManager.MAGIC_CATEGORY.OFFENSE))
					{
						ElementManager.Get<MagicWindow>("WindowType." + WindowType.MAGIC.ToString()).selectedCategory = MagicManager.MAGIC_CATEGORY.OFFENSE;
						WindowType = WindowType.MAGIC;
					}
                    break;
				// The magic type comes from the task's first requirement instead of being fixed.
				case TasksManager.TaskID.TASK52: // Buy spell tower 
                    if (!GameData.Magic.ContainsMagic(Task.required[0].ToEnum<MagicManager.MAGIC_TYPE>(), MagicManager.MAGIC_CATEGORY.OFFENSE))
					{
						ElementManager.Get<MagicWindow>("WindowType." + WindowType.MAGIC.ToString()).selectedCategory = MagicManager.MAGIC_CATEGORY.OFFENSE;
						WindowType = WindowType.MAGIC;
					}
                    break;
                case TasksManager.TaskID.TASK51: // Any spell tower
                    // Redirects to the magic window only when no offense magic has been bought.
                    if (GameData.Magic.PurchasedMagicCount(MagicManager.MAGIC_CATEGORY.OFFENSE) == 0 )
						WindowType = WindowType.MAGIC;
                    break;
				case TasksManager.TaskID.TASK88: // Open Ballista tower description
					// Presets the details window to ballista; the routed window then opens.
					ElementManager.Get<MagicDetailsWindow>( "WindowType." + WindowType.MAGIC_DETAILS.ToString() ).SetMagic( MagicManager.MAGIC_TYPE.BALLISTA, false );
					break;
				case TasksManager.TaskID.TASK35: // Quest window on given map
					// The world parameter is 1-based, so "2" selects enum value 1.
					ElementManager.Get<DefenseWindow>( "WindowType." + WindowType.DEFENSE.ToString() ).SelectedWorld = (DefenseWindow.DEFENSE_WORLD) (int.Parse(Task.parameters[1]) - 1);
					break;
				case TasksManager.TaskID.TASK37: // Dungeon window on given map
					// Here the parameter is used as-is, unlike the defense world above.
					ElementManager.Get<DungeonSelectWindow>( "WindowType." + WindowType.DUNGEON_SELECT.ToString() ).SelectedWorld = int.Parse(Task.parameters[1]);
					break;
				case TasksManager.TaskID.TASK26: // Buy heroes
                    // Picks the first hero type, other than UNKNOWN, that the player has no hero
                    // of and whose creation stones they hold. If one is found, its stone view
                    // opens instead of the routed window.
                    HeroType HeroTypeToOpen = HeroType.UNKNOWN;
                    Array AllTypes = Enum.GetValues( typeof( HeroType ) );
                    foreach ( HeroType Type in AllTypes )
                    {
                        if ( Type == HeroType.UNKNOWN )
                            continue;

                        Hero SampleHero = HeroManager.FindFirstHeroOfType( Type );

                        if ( SampleHero != null )
                            continue;

                        // Stone bottle names are "C_" plus the hero type name. With 10 stones
                        // required and 12 held, the type is chosen.
                        Bottle RequiredStone = ("C_" + Type).ToEnum<Bottle>();
                        Hero.RarityUpgradeData.GroupSubCreation CreationData = Hero.RarityUpgradeAllData.FindCreationData( RequiredStone );

                        if ( CreationData.Stones > BottleManager.GetBottleStack( RequiredStone ) )
                            continue;

                        HeroTypeToOpen = Type;
                        break;
                    }
					
					if(HeroTypeToOpen != HeroType.UNKNOWN)
					{
                        OpenWindow = false;
						HeroWindow.Open(HeroTypeToOpen, HeroWindow.View.HERO_STONES);
					}
					break;
				case TasksManager.TaskID.TASK45:
                case TasksManager.TaskID.TASK56:
                case TasksManager.TaskID.TASK57:
                case TasksManager.TaskID.TASK134:
                    OpenWindow = false;
                    // Orders heroes with those on the platform first (false sorts before true),
                    // then by lower rarity value, then by higher level.
                    List<int> OrderedSkillUps = HeroManager.OrderOfHeroes
                        .OrderBy( heroID => !HeroManager.DictionaryOfHeroes[heroID].IsOnPlatform )
                        .ThenBy( heroID => (int) HeroManager.DictionaryOfHeroes[heroID].Rarity )
                        .ThenBy( heroID => -HeroManager.DictionaryOfHeroes[heroID].Level ).ToList();
						
                    // The default is the first hero; an empty hero list makes this index throw.
                    int heroToOpen = OrderedSkillUps[0];
					// TASK56 takes the first hero in order whose skill is below its maximum, else
					// keeps the first.
					if (Task.taskID == TasksManager.TaskID.TASK56)
					{
						for(int i = 0; i < OrderedSkillUps.Count; i++)
						{
							if(HeroManager.DictionaryOfHeroes[OrderedSkillUps[i]].Skill.Level < HeroManager.DictionaryOfHeroes[OrderedSkillUps[i]].FindMaxSkillLevel())
							{
								heroToOpen = OrderedSkillUps[i];
								break;
							}
						}
						
					}
                    else if(Task.taskID == TasksManager.TaskID.TASK45)
                    {
                        // TASK45 takes the last hero in order that is on the platform; with none
                        // on it, the last hero overall.
                        heroToOpen = OrderedSkillUps[OrderedSkillUps.Count - 1];
                        for( int i = OrderedSkillUps.Count - 1; i >= 0; i-- )
                        {
                            if ( HeroManager.DictionaryOfHeroes[OrderedSkillUps[i]].IsOnPlatform )
                            {
                                heroToOpen = OrderedSkillUps[i];
                                break;
                            }
                        }
                    }

					// Part 3 of the route picks the hero window view, so these tasks need three
					// parts.
					HeroWindow.View HeroView = GoToArray[2].ToEnum<HeroWindow.View>();
                    HeroWindow.Open( heroToOpen, HeroView );
					break;
				case TasksManager.TaskID.TASK48: // Hire special units
				case TasksManager.TaskID.TASK49: // Hire special units
                    // If no barrack has the unit from the first parameter, the first barracks is
                    // selected, the camera is focused on it and the hire window opens. Without
                    // that building, the routed window opens instead.
                    if (BarracksManager.AnyBarrackContainsUnit(Task.parameters[0].ToEnum<Unit.UnitType>()) == false)
                    {
						Building building = BarracksManager.GetBuildingByArrayID(0, Building.BUILDING_TYPE.BARRACKS);
						if(building != null){
							Map.SelectBuildingViaCode(building);
							DraggableCamera.FocusCameraOnTile((int)building.SavedPosition.x, (int)building.SavedPosition.y);
							WindowManager.OpenWindow(WindowType.HIRE, true);
							OpenWindow = false;
						}
                    }
					break;
				}
				
                // Runs after the switch, so any preset state is already on the target window.
                if ( OpenWindow )
					WindowManager.OpenWindow( WindowType, true );

				// Donates the lesser of trophies owned and the task's amount: 30 trophies against
				// "50" gives 30.
				if(Task.taskID == TasksManager.TaskID.TASK50)
				{
					//fill in coins
					ElementManager.Get<GuildTrophiesScript>("GuildTrophies").OpenDonationWindow(Mathf.Min(GameData.Trophies, int.Parse(Task.parameters[0])));
				}
            }
		}
		else if(GoToArray[0] == "Village")
		{
			// "Village" only closes this window.
			WindowManager.CloseWindow(false, true);
		}
		else if(GoToArray[0] == "VillageEdit")
		{
			
			// Edit mode is entered only after confirmation, with the sync shield shown before the
			// event is requested.
			DialogWindow.AddMessage(Translate.Simple("EnterEditModeTitle"), Translate.Simple("EnterEditMode"), delegate () {
				ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
				GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Edit);
			});
	
		}
		else if(GoToArray[0] == "CHANGE_NICK")
		{
			WindowManager.CloseWindow(false, true);
			// The name input is shown 0.15 seconds after the window closes, not at once.
			DelayDelegate.Add(0.15f, delegate()
			{
				ElementManager.Get<NameInput>("NameInput").Show();
			});
		}

	}
	
	
	public override void OnWindowClose ()
	{
		// Lets the tasks window show its tutorial, then closes the tutorial dialog.
		ElementManager.Get<TasksWindowScript>("WindowType." + WindowType.TASKS.ToString()).ShowTutorialAfterClose();
		dialTaskTutorial.OnClose();

		// Reset to null so the next BeforeWindowIsShown can create a new effect.
		Destroy(goToFx);
		goToFx = null;
	}
	
}
