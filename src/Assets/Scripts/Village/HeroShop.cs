/*
 * A 3x3 building that, in village play, registers a polling delegate that floats a stone-gain icon
 * over itself when new stones arrive. It also keeps a marker above the building in the world GUI
 * layer, created lazily on the first refresh. The static RefreshMarker finds the first hero shop
 * on the map and refreshes its marker, and does nothing when there is none.
 */
using UnityEngine;

public class HeroShop : Building
{
	private HeroShopMarkerScript marker;

	public HeroShop () : base(3,3, -1, -1) { }
	
	public HeroShop (int x, int y, int level) : base(x, y, 3, 3, -1, -1, level) { }

	protected override void Initialize ()
	{
		buildingConfig = BuildingConfig.Load(Building.BUILDING_TYPE.HERO_SHOP);
		base.Initialize ();

		if (Main.gameplayType == GameplayType.Village)
		{
			AutoUpdateByDelegate.Create(UpdateItemCheck);
		}
	}

	public void RefreshTooltip()
	{
		if(marker == null)
		{
			// The marker is created once, parented to WorldGUI and placed at the building's
			// current screen position.
			marker = ((GameObject) GameObject.Instantiate(Resources.Load("GUI/Prefabs/HeroShopMarker"),
															new Vector3(0,0,-1.1f),
			            									Quaternion.Euler(Vector2.zero))).GetComponent<HeroShopMarkerScript>();
			marker.gameObject.transform.parent = ElementManager.Get("WorldGUI").GetTransform;
			MoveMarker(Isometric.MapToScreen(posX, posY));
		}

		marker.Refresh();
	}

	private void MoveMarker(Vector2 currentUnityPosition)
	{
		if(marker != null)
		{
			// The marker sits barOffsetY above the building at z -1.01.
			marker.gameObject.transform.position = 
				new Vector3(currentUnityPosition.x,
			            	currentUnityPosition.y + barOffsetY,
			            	-1.01f);
		}
	}

	protected override void OnBuildingMove(Vector2 currentUnityPosition)
	{
		base.OnBuildingMove(currentUnityPosition);
		MoveMarker(currentUnityPosition);
	}

	public static void RefreshMarker()
	{
		HeroShop hs = Map.FindFirstBuildingByType(
			Building.BUILDING_TYPE.HERO_SHOP) as HeroShop;

		if(hs != null)
		{
			hs.RefreshTooltip();
		}
	}

	/// <summary>
	/// Returns true on every path. The flag is cleared only when the icon is actually shown, so a
	/// pending flag waits until the world is visible and the new-stone count is above zero.
	/// </summary>
	private bool UpdateItemCheck()
	{
		if (buildingPrefab == null)
			return true;
		
		if(BottleManager.NewStoneFlag)
		{
			if(Main.IsWorldVisible && BottleManager.NewStonesCount() > 0)
			{
				BottleManager.NewStoneFlag = false;
				ShowIcon("GUI/Prefabs/StoneGain");
			}
		}
		return true;
	}
	
	private void ShowIcon( string prefabPath)
	{
		FloatingIconScript item = GameObject.Instantiate(Resources.Load(prefabPath) as GameObject).GetComponent<FloatingIconScript>();
		item.gameObject.transform.parent = buildingPrefab.GetTransform();
		item.Run(3f, 0, 2.5f, 0, 2, -1);
	}
}
