/*
 * Keeps the edit-mode strip of stash icons, with one icon per building type, each holding the list
 * of stashed buildings of that type. AddToStash makes an icon from a prefab for the first building
 * of a type and appends to that type's list after that; removals drop entries and destroy the icon
 * once its list is empty. Each frame Update lays the icons out left to right, passes the
 * scroller's click permission to them, and recomputes the left scroll limit. The dictionary is
 * created in Start, so the stash methods rely on Start having run.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditBottomPanelScript : MonoBehaviour
{
	public struct StashStructure
	{
		public List<StashBuilding> buildings;
		public GameObject gameObject;
		public StashItemScript script;
	}

	public class StashBuilding
	{
		public int level;
		public int GS_ID;
		public bool scaffolds;

		public StashBuilding(int level, int GS_ID, bool scaffolds)
		{
			this.level = level;
			this.GS_ID = GS_ID;
			this.scaffolds = scaffolds;
		}
	}

	public ScreenSnappingScript leftPanel;
	public GameObject stashContainer;
	/// <summary>
	/// Icons are positioned in this dictionary's enumeration order, one slot per key.
	/// </summary>
	private Dictionary<Building.BUILDING_TYPE, StashStructure> renderedStash;

	[HideInInspector]
	public EditConditionalScript ecScript;

	private ScrollingManagerX scrollManagerX;

	private float stashItemWidth;

	private float tmpTranslation;

	private void Start()
	{
		leftPanel.onTranslationChange = UpdateLeftPiecePosition;
		ResizeStaticPieces();
		UpdateLeftPiecePosition();
		renderedStash = new Dictionary<Building.BUILDING_TYPE, StashStructure>();
		scrollManagerX = new ScrollingManagerX(null, gameObject);
		scrollManagerX.SetSoftScrollLimitRight = 0;
		// The prefab's width is the fixed spacing used for both layout and the scroll limit.
		stashItemWidth = Resources.Load<GameObject>("GUI/Prefabs/StashItem").GetComponent<SizeScript>().Width;
		ecScript = ElementManager.Get<EditConditionalScript>("ConditionalLayer.Edit");

		float ems_width = Element.GUICamera.GetWidth / 2f;
		// Starting at minus half the camera width puts slot 0 at the left screen edge. Example:
		// width 20 gives -10.
		tmpTranslation = -ems_width;
	}

	private void ResizeStaticPieces()
	{
	}

	private void Update()
	{
		if (CoreScript.IsResizeDetected)
		{
			ResizeStaticPieces();
			UpdateLeftPiecePosition();
		}

		int i = 0;
		foreach (KeyValuePair<Building.BUILDING_TYPE, StashStructure> kvp in renderedStash)
		{
			// Slot centres sit half a width into each slot. Example: width 4, scroll 0,
			// translation -10: the first icon is at x = -8 and the second at x = -4.
			float x = stashItemWidth * (i + 0.5f) + scrollManagerX.Scroll + tmpTranslation;
			kvp.Value.gameObject.transform.position = new Vector3(x, kvp.Value.gameObject.transform.position.y, kvp.Value.gameObject.transform.position.z);
			i++;
		}

		// Icons are updated only when the ban changes, not every frame.
		if (scrollManagerX.IsClickBanChanged)
		{
			foreach (KeyValuePair<Building.BUILDING_TYPE, StashStructure> kvp in renderedStash)
			{
				kvp.Value.script.SetClickAllowed = scrollManagerX.IsClickAllowed;
			}
		}

		// Example: 7 icons of width 4 make 28 against a visible span of 20, so the limit is -8 and
		// the last icon can scroll fully into view. With 5 icons the total is 20, which is not
		// more than the span, so scrolling is pinned at 0.
		float sum = stashItemWidth * renderedStash.Count;
		float camera = Element.GUICamera.GetWidth / 2f - tmpTranslation;
		if (sum > camera)
		{
			sum = -(sum - camera);
		}
		else
		{
			sum = 0;
		}
		scrollManagerX.SetSoftScrollLimitLeft = sum;
	}

	#region Checks

	private void UpdateLeftPiecePosition()
	{
	}

	#endregion

	#region StashMethods

	/// <summary>
	/// AddToStash method adds an icon on the panel
	/// </summary>
	/// <param name="b">Building to put into the stash</param>
	public void AddToStash(Building b)
	{
		// A building with ID -1 is never stashed.
		if (b.GS_BuildingID == -1)
			return;

		if (renderedStash.ContainsKey(b.Type))
		{
			foreach (StashBuilding sb in renderedStash[b.Type].buildings)
			{
				if (sb.GS_ID == b.GS_BuildingID)
				{
					return;
				}
			}

			// The struct copy from the indexer shares the list reference, so this adds to the
			// stored list.
			renderedStash[b.Type].buildings.Add(new StashBuilding(b.UpgradeLevel, b.GS_BuildingID, b.activeScaffolds));
		}
		else
		{
			GameObject go = Resources.Load<GameObject>("GUI/Prefabs/StashItem");
			GameObject item = Instantiate(go);

			item.transform.parent = stashContainer.transform;
			// Only the starting position; Update overwrites x every frame.
			item.transform.localPosition = new Vector3(0, 0, 0);

			StashStructure p = new StashStructure();
			p.gameObject = item;
			p.script = item.GetComponent<StashItemScript>();
			p.buildings = new List<StashBuilding>();
			p.buildings.Add(new StashBuilding(b.UpgradeLevel, b.GS_BuildingID, b.activeScaffolds));
			renderedStash.Add(b.Type, p);

			// Init gets a struct copy that shares the same list and GameObject.
			p.script.Init(p, b.Type, this);
		}
	}

	public void RemoveFromStash(Building.BUILDING_TYPE bType, StashBuilding b)
	{
		// Unlike the ID overload, this needs bType to be present, because the indexer throws
		// otherwise.
		StashStructure portrait = renderedStash[bType];
		portrait.buildings.Remove(b);

		ClearEmptyStashItem(portrait, bType);
	}

	public void RemoveFromStash(Building.BUILDING_TYPE bType, int gs_id)
	{
		if (!renderedStash.ContainsKey(bType))
			return;

		StashStructure stashStructure = renderedStash[bType];

		foreach (StashBuilding sb in stashStructure.buildings)
		{
			if (sb.GS_ID == gs_id)
			{
				stashStructure.buildings.Remove(sb);
				// Breaking right after Remove avoids continuing an enumerator over a modified
				// list, and only the first match is removed.
				break;
			}
		}

		ClearEmptyStashItem(stashStructure, bType);
	}

	public bool IsStashEmpty()
	{
		return renderedStash.Count == 0;
	}

	public void ClearEmptyStashItem(StashStructure stashStructure, Building.BUILDING_TYPE bType)
	{
		// An icon lives only while its list is non-empty.
		if (stashStructure.buildings.Count == 0)
		{
			Destroy(stashStructure.gameObject);
			renderedStash.Remove(bType);
		}
	}

	public StashBuilding FindInStash(int buildingID)
	{
		foreach (KeyValuePair<Building.BUILDING_TYPE, StashStructure> kvp in renderedStash)
		{
			var l = kvp.Value;
			foreach (StashBuilding sb in l.buildings)
			{
				if (sb.GS_ID == buildingID)
				{
					return sb;
				}
			}
		}
		// This is a linear scan over every type, giving null if no building has the ID.
		return null;
	}

	#endregion

	public void UnselectBackToStash()
	{
		// Only a selected building that is not yet built is sent back to the stash.
		if (Map.IsBuildingSelected() && !Map.GetSelectedBuildingInfo().IsBuilt)
		{
			ecScript.StashOne();
		}
	}

	public void FillLevels(Dictionary<int, int> id_to_level)
	{
		foreach (KeyValuePair<Building.BUILDING_TYPE, StashStructure> kvp in renderedStash)
		{
			var l = kvp.Value;
			foreach (StashBuilding sb in l.buildings)
			{
				// Add throws if id_to_level already holds one of these IDs.
				id_to_level.Add(sb.GS_ID, sb.level);
			}
		}
	}

	public void RefreshConnectableCounter()
	{
		Map.RefreshConnectableBuildingCounter(renderedStash);
	}
}
