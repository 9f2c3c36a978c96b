/*
 * Runs an editor screen for arranging a building layout and saving or loading it as a numbered
 * setup. OnGUIScriptStart wires the buttons. OnGameLoadCompleted records the placed buildings and
 * their upgrade levels. Update enables controls every frame and keeps the accept and cancel
 * buttons next to an unplaced building. setBuildings is the shared list of placed buildings:
 * stashing removes from it, placing adds to it, and GetConfig turns it into the saved setup.
 * LoadCoroutine reads id_to_level, so OnGameLoadCompleted must have run before LoadSetup is
 * called.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class EditConditionalScript : AbstractConditionalScript
{
	#region Inspector Declaration

	public ButtonScript cancelButton;
	public ButtonScript saveButton;

	public SetupReferenceScript[] setups;

	public ScreenSnappingScript panel;

	public ToggleButtonScript rangeToggle;

	private bool isLoaded = false;

	public TextBoxWidthScript saveLabel;
	public TextBoxWidthScript loadLabel;
	public TextBoxWidthScript editorLabel;

	[HideInInspector]
	public bool changesDetected = false;

	#region ToggleButtonStates
	private bool selectWallToggle = true;
	/// <summary>
	/// The setter swaps the wall icon only when the value actually changes. True means the next
	/// press selects a line of walls and shows wallSingle; false means it selects all connected
	/// walls and shows wallAll.
	/// </summary>
	private bool SelectWallToggle
	{
		get
		{
			return selectWallToggle;
		}
		set
		{
			if (selectWallToggle != value)
			{
				wallIcon.sprite = value ? wallSingle : wallAll;
			}
			selectWallToggle = value;
		}
	}
	#endregion

	/// <summary>
	/// Counts the upcoming Update frames that call Map.RefreshConnectedBuildings. Placing a wall or
	/// moat sets it to 2, so the refresh runs on two consecutive frames.
	/// </summary>
	private int refreshCount = 0;

	public GameObject leftBottomPanel;

	public Sprite wallSingle;
	public Sprite wallAll;
	public SpriteRenderer wallIcon;

	/// <summary>
	/// Stays null until OnGameLoadCompleted or the stash accept handler fills it. While it is null
	/// or empty, Update keeps the stash-all button disabled.
	/// </summary>
	private HashSet<Building> setBuildings;
	#endregion
	#region Inspector
	public EditBottomPanelScript ebpScript;
	public ButtonScript stashAllButton;
	public ButtonScript stashOneButton;
	public ButtonScript selectWallButton;

	/// <summary>
	/// Holds the upgrade level for each building ID, captured once at load. A duplicate ID at load
	/// throws in Add, and LoadCoroutine's indexer throws for an ID that is missing here.
	/// </summary>
	private Dictionary<int, int> id_to_level;

	#endregion

	public override void OnGUIScriptStart()
	{
		cancelButton.OnClickMethod = CancelEdit;
		CoreScript.overrideBackButton = CancelEdit;

		// The selection is cleared before the confirm dialog, so a selected built building does
		// not stay selected into the save.
		saveButton.OnClickMethod = delegate
		{
			if (CanSaveSetup())
			{
				Map.UnselectBuilding();

				DialogWindow.AddMessage(
					Translate.Simple("Dialog.ApplyChanges", false),
					Translate.Multiline("Dialog.ApplyInfo", "\n"),
					SaveEdit,
					true);
			}
			else
			{
				DialogWindow.AddMessage(
					Translate.Simple("Setup.CannotSaveTitle", false),
					Translate.Multiline("Setup.CannotSave", "\n"));
			}
		};

		for (int i = 0; i < setups.Length; i++)
		{
			setups[i].Initialize(i, this);
		}

		selectWallButton.OnClickMethod = SelectWall;

		rangeToggle.ManualCreate();
		// The toggle starts off, and after load Update re-applies its current state every frame.
		rangeToggle.SetToggleOff();
		rangeToggle.OnToggleOnMethod = ShowRange;
		rangeToggle.OnToggleOffMethod = HideRange;

		stashAllButton.OnClickMethod = delegate
		{
			DialogWindow.AddMessage(
				Translate.Simple("Dialog.StashAllTitle", false),
				Translate.Multiline("Dialog.StashAll", "\n"),
				StashAll,
				true);
		};

		stashOneButton.OnClickMethod = StashOne;

		Unit.HideRoot();

		Element parent = ElementManager.Get("WorldGUI");

		stashAcceptButton = new Element("GUI/Prefabs/BuildAccept");
		stashAcceptButton.Name = "Accept Button (For Stash Buildings)";
		stashAcceptButton.SetParent = parent;
		// Acts only when the selected building's position is valid. With no stash item selected,
		// the building is removed from the stash by type and ID and completed. setBuildings is
		// then re-read from the map.
		stashAcceptButton.GetButtonScript.OnClickMethod = delegate {
			if (Map.GetSelectedBuildingInfo().CanBeBuild)
			{
				Building.BUILDING_TYPE bType = Map.GetSelectedBuildingInfo().Type;
				if (bType == Building.BUILDING_TYPE.WALL || bType == Building.BUILDING_TYPE.MOAT)
				{
					refreshCount = 2;
				}
				Map.SaveNewBuildingPosition();
				if (StashItemScript.selectedItem == null)
				{
					Building b = Map.GetSelectedBuildingInfo().GetBuilding;
					ebpScript.RemoveFromStash(b.Type, b.GS_BuildingID);
					Map.GetSelectedBuildingInfo().ForceCompleteFree();
				}
				setBuildings = Map.ListAllBuildings();
				ebpScript.RefreshConnectableCounter();
			}
		};

		stashCancelButton = new Element("GUI/Prefabs/BuildCancel");
		stashCancelButton.Name = "Cancel Button (For Stash Buildings)";
		stashCancelButton.SetParent = parent;
		stashCancelButton.GetButtonScript.OnClickMethod = StashOne;

		saveLabel.SetText(Translate.Simple("Button.Save", false));
		loadLabel.SetText(Translate.Simple("Button.Load", false));
		editorLabel.SetText(Translate.Simple("Editor", false));
	}

	public static float TimeSpendInEditMode = 0;

	/// <summary>
	/// Asks for confirmation only if something was stashed. Both paths show the sync shield and
	/// request a return to the village.
	/// </summary>
	private void CancelEdit()
	{
		if (changesDetected)
		{
			DialogWindow.AddMessage(
				Translate.Simple("Dialog.RevertChanges", false),
				Translate.Multiline("Dialog.RevertInfo", "\n"),
				delegate
				{
					ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
					GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Village);
				},
				true);
		}
		else
		{
			ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
			GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Village);
		}
	}

	/// <summary>
	/// Sends the layout to the active setup slot before requesting the gameplay change.
	/// </summary>
	private void SaveEdit()
	{
		ElementManager.Get("SyncEventShield").GetComponent<ServerSyncScript>().Show();
		GS_Events.RequestEvent(GS_Events.SetupSet, SetupReferenceScript.activeSetup, GetConfig());
		GS_Events.RequestEvent(GS_Events.ChangeGameplayType, GameplayType.Village);
	}
	/// <summary>
	/// Changes the material and state only on a transition, so the per-frame calls from Update do
	/// nothing when the state already matches. Disabled buttons get the desaturation material.
	/// </summary>
	private void EnableButton(ButtonScript button, bool enable)
	{
		if (enable)
		{
			if (button.IsDisabled)
			{
				SpecialMath.SetChildAndParentMaterials(button.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
				button.Enable();
			}
		}
		else
		{
			if (!button.IsDisabled)
			{
				SpecialMath.SetChildAndParentMaterials(button.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
				button.Disable(Color.white);
			}
		}
	}
	void Update()
	{
		TimeSpendInEditMode += Time.deltaTime;
		EnableButton(stashOneButton, Map.IsBuildingSelected() && !Map.GetSelectedBuildingInfo().IsEnvironmentObstacle);
		// Select-wall is allowed only for a built wall or moat that is not being dragged.
		EnableButton(selectWallButton, Map.IsBuildingSelected() && (Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.WALL || Map.GetSelectedBuildingInfo().Type == Building.BUILDING_TYPE.MOAT)
			&& Map.GetSelectedBuildingInfo().IsBuilt && !Map.GetSelectedBuildingInfo().IsDrag);
		EnableButton(stashAllButton, setBuildings != null && setBuildings.Count > 0);

		// Any new selection resets the toggle, so the next press selects a line.
		if (MapController.UserSelectedNewBuilding)
		{
			SelectWallToggle = true;
		}

		if (isLoaded)
		{
			rangeToggle.ExecuteCurrentToggle();
		}

		// Places the accept button 3 units right and the cancel button 3 units left of the unbuilt
		// building's screen point, both 1 unit up at z -5.
		if (Map.IsBuildingSelected() && !Map.GetSelectedBuildingInfo().IsBuilt)
		{
			Vector2 screenPoint = Isometric.MapToScreen(Map.GetSelectedBuildingInfo().Position);
			stashAcceptButton.Position = new Vector3(screenPoint.x + 3, screenPoint.y + 1, -5f);
			stashCancelButton.Position = new Vector3(screenPoint.x - 3, screenPoint.y + 1, -5f);
			stashAcceptButton.IsEnabled = true;
			stashCancelButton.IsEnabled = true;
		}
		else
		{
			stashAcceptButton.IsEnabled = false;
			stashCancelButton.IsEnabled = false;
		}

		if (refreshCount > 0)
		{
			refreshCount--;
			Map.RefreshConnectedBuildings();
		}
	}

	public override void OnGameLoadCompleted()
	{
		// Clears the connectable counters for the current buildings, then records each building's
		// level by ID.
		setBuildings = Map.ListAllBuildings();
		Map.ClearConnectableBuildingCounter(setBuildings);
		id_to_level = new Dictionary<int, int>();
		foreach (Building b in setBuildings)
		{
			id_to_level.Add(b.GS_BuildingID, b.UpgradeLevel);
		}

		Map.ShowSpawnFields(true, true);

		rangeToggle.ExecuteCurrentToggle();
		// Sends the current layout as the active setup, then sets isLoaded, which lets Update
		// start re-applying the range toggle.
		GS_Events.RequestEvent(GS_Events.SetupSet, SetupReferenceScript.activeSetup, GetConfig());
		isLoaded = true;
	}

	public bool CanSaveSetup()
	{
		// Equivalent to: the stash is empty and, if a building is selected, it is built.
		return ebpScript.IsStashEmpty() && (!Map.IsBuildingSelected() || (Map.IsBuildingSelected() && Map.GetSelectedBuildingInfo().IsBuilt));
	}

	/// <summary>
	/// Example: building 17 of type WALL at (4.7, 9.2) becomes "ID_17" → {x: 4, y: 9, Type:
	/// "WALL"}. The int cast truncates toward zero.
	/// </summary>
	public Dictionary<string, object> GetConfig()
	{
		Dictionary<string, object> setup = new Dictionary<string, object>();
		foreach (Building b in setBuildings)
		{
			setup.Add("ID_" + b.GS_BuildingID, new Dictionary<string, object> {
				{ "x", (int) b.Position.x },
				{ "y", (int) b.Position.y },
				{ "Type", b.Type.ToString() }
			});
		}
		return setup;
	}

	/// <summary>
	/// A null setup only shows a dialog. Otherwise the active ID is set and the first slot with a
	/// matching setupID becomes selected; if none matches, selectedSetup keeps its previous value.
	/// </summary>
	public void LoadSetup(IDictionary<string, object> setup, int setupID)
	{
		if (setup == null)
		{
			DialogWindow.AddMessage(
				Translate.Simple("Setup.LoadNullTitle", false),
				Translate.Multiline("Setup.LoadNull", "\n"));
		}
		else
		{
			SetupReferenceScript.activeSetup = setupID;
			foreach (SetupReferenceScript ss in setups)
			{
				if (ss.setupID == setupID)
				{
					SetupReferenceScript.selectedSetup = ss;
					break;
				}
			}
			StartCoroutine("LoadCoroutine", setup);
		}
	}

	#region LoadSetupCoroutine
	private IEnumerator LoadCoroutine(IDictionary<string, object> setup)
	{
		// The global lock is held for the whole load and released in finally.
		LockItem li = GlobalLock.Create();
		li.text = Translate.Simple("Label.LoadingSetup", false);
		try
		{

		yield return new WaitForSeconds(.5f);

		// Stashes everything first, so every entry of the setup is placed from the stash. The
		// stash container stays hidden until placement ends.
		StashAll();

		ebpScript.stashContainer.SetActive(false);

		yield return null;
		foreach (KeyValuePair<string, object> kvp in setup)
		{
			GameSparks.Core.GSData pos = (GameSparks.Core.GSData)kvp.Value;
			int posx = (int)pos.GetInt("x");
			int posy = (int)pos.GetInt("y");
			// For the key "ID_17", Substring(3) yields "17".
			int buildingID = SpecialMath.ToInt(kvp.Key.Substring(3));
			Building.BUILDING_TYPE bType = (Building.BUILDING_TYPE)SpecialMath.ToEnum<Building.BUILDING_TYPE>(pos.GetString("Type"));

			EditBottomPanelScript.StashBuilding b = ebpScript.FindInStash(buildingID);
			// Entries whose ID is not in the stash are skipped.
			if (b == null)
			{
				continue;
			}

			// Selects a building of the stored type and level, gives it the saved ID, moves and
			// places it, then completes it and restores its level.
			Map.SelectBuildingIfPossible(bType, id_to_level[buildingID]);
			Building newbuilding = Map.GetSelectedBuildingInfo().GetBuilding;
			newbuilding.GS_BuildingID = buildingID;
			Map.MoveBuilding(posx, posy);
			Map.SaveNewBuildingPosition();

			newbuilding.ForceComplete();
			newbuilding.ResetLevel(id_to_level[buildingID]);
			if (newbuilding.Type == Building.BUILDING_TYPE.BASIC_TOWER)
			{
				(newbuilding as BasicTower).ShowRangeView(false);
			}
			else if (newbuilding.Type == Building.BUILDING_TYPE.BARRACKS || newbuilding.Type == Building.BUILDING_TYPE.HERO_PLATFORM)
			{
				(newbuilding as BuildingHoldingUnits).ShowRangeView(false);
			}
			if (b.scaffolds)
			{
				newbuilding.ShowScaffold();
			}

			ebpScript.RemoveFromStash(bType, b);
			setBuildings.Add(newbuilding);

			// Yields a frame only when TickManager signals one, which spreads a large layout over
			// several frames.
			if (TickManager.IsNextUpdate)
			{
				yield return null;
			}
		}

		Map.UnselectBuilding();
		yield return null;
		ebpScript.RefreshConnectableCounter();

		ebpScript.stashContainer.SetActive(true);
		Map.RefreshConnectedBuildings();
		// Sends the setup only when the stash is empty, meaning every stashed building was
		// restored.
		if (CanSaveSetup())
		{
			GS_Events.RequestEvent(GS_Events.SetupSet, SetupReferenceScript.activeSetup, GetConfig());
		}

		yield return new WaitForSeconds(.5f);

		}
		finally
		{
			li.Release();
		}
	}
	#endregion

	private void ShowRange()
	{
		TowerManager.ShowTowersRange(true, true);
		BarracksManager.ShowRange(true);
	}

	private void HideRange()
	{
		TowerManager.ShowTowersRange(false, true);
		BarracksManager.ShowRange(false);
	}

	/// <summary>
	/// StashOne runs first to take care of the current selection, which may be an unplaced
	/// building. Every remaining placed building is then stashed and destroyed, and the list is
	/// cleared.
	/// </summary>
	private void StashAll()
	{
		StashOne();

		foreach (Building b in setBuildings)
		{
			ebpScript.AddToStash(b);
			b.Destroy();
		}
		setBuildings.Clear();
		ebpScript.RefreshConnectableCounter();
	}

	public void StashOne()
	{
		// Set even when nothing is selected, so CancelEdit will then ask for confirmation.
		changesDetected = true;
		if (Map.IsBuildingSelected())
		{
			StashItemScript.selectedItem = null;
			// The selection can hold several buildings, for example after a wall selection. It is
			// unselected before those buildings are destroyed.
			List<Building> blist = Map.GetSelectedBuildingInfo().GetBuildings;
			Map.UnselectBuilding();

			if (Map.IsConnectionBuilderActive)
			{
				Map.CancelConnectionBuilding();
			}

			foreach (Building b in blist)
			{
				// Environment obstacles are never stashed.
				if (b.IsEnvironmentObstacle)
					continue;

				setBuildings.Remove(b);
				ebpScript.AddToStash(b);
				b.Destroy();

			}
			Map.RefreshConnectedBuildings();
			ebpScript.RefreshConnectableCounter();
		}
	}

	/// <summary>
	/// Alternates between selecting a line and selecting all connected walls on each press.
	/// </summary>
	private void SelectWall()
	{
		if (SelectWallToggle)
		{
			Map.SelectConnectedBuildingsLine();
		}
		else
		{
			Map.SelectConnectedBuildingsAll();
		}
		SelectWallToggle = !SelectWallToggle;
	}

	/// <summary>
	/// Both are created in OnGUIScriptStart under WorldGUI and shown only while an unbuilt building
	/// is selected.
	/// </summary>
	private Element stashAcceptButton;
	private Element stashCancelButton;
}
