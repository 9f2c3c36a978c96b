/*
 * Controls the visibility and depth of one building part. A part shows only when the building
 * level lies in LevelBegin..LevelEnd and its clamped state equals storageState. Each visibility
 * update also sets the part's local z from the level, unless sorting is disabled or the object
 * carries BuildingTileProperties.
 */
using UnityEngine;

public class BuildingUpgradeProperties : MonoBehaviour
{

	public int LevelBegin = 1;
	public int LevelEnd = 20;

	[HideInInspector]
	public int state;
	
	public StorageState storageState;

	public const float DIVIDER = 100f;

    public bool disableSorting;
    public int sortingModifier;

    private bool alreadySortedOnce = false;

	public void Start()
    {
        // Skipped once UpdateVisibility has run, so Start does not replace the level-based z with
        // one computed from LevelBegin.
        if (!alreadySortedOnce)
            RefreshSorting(LevelBegin);
    }

	private void RefreshSorting(int order)
    {
        alreadySortedOnce = true;

		// z = -order/100 + sortingModifier/1000. For example, order 5 with modifier 3 gives -0.05
		// + 0.003 = -0.047.
		float additionalOffset = sortingModifier / DIVIDER / 10.0f;
		
		if (gameObject.GetComponent<BuildingTileProperties>() == null && !disableSorting)
			gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x,
		                                                 gameObject.transform.localPosition.y,
		                                                 -order / DIVIDER + additionalOffset);
	}

	public void UpdateVisibility(int currentLevel)
	{
        // state is clamped to 0..3 first, so 7 counts as HIGH and -2 as DISABLED.
        bool active = Mathf.Clamp(this.state, 0, 3) == (int)storageState;
        RefreshSorting(currentLevel);
        var renderer = gameObject.GetComponent<SpriteRenderer>();
        if (renderer != null)
        {
            if (LevelBegin <= currentLevel && LevelEnd >= currentLevel)
                renderer.enabled = active;
            else
            {
                // Sprite parts outside the level range are destroyed outright, while parts without
                // a SpriteRenderer are only deactivated below.
                Destroy(gameObject);
            }
        }
        else
        {
            gameObject.SetActive(LevelBegin <= currentLevel && LevelEnd >= currentLevel && active);
        }
	}

    public enum StorageState
    {
        DISABLED = 0,
        LOW = 1,
        HALF = 2,
        HIGH = 3
    }
}
