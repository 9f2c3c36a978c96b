/*
 * Building whose Open call shows an opening animation parented to the building's prefab and sets
 * IsOpen. That flag is static, so it is shared by every portal rather than held per instance.
 */
using UnityEngine;

public class Portal : Building {

    public static bool IsOpen { get; set; }

    private GameObject portalAnim;

    public Portal() : base(3, 3, -1, -1) {
    }

    public Portal(int x, int y, int level) : base(x, y, 3, 3, -1, -1, level) {
    }

    protected override void Initialize() {
        targetFolder = 1;
        buildingConfig = BuildingConfig.Load(Building.BUILDING_TYPE.EDITOR_PORTAL);
        base.Initialize();
    }

    public void Open()
    {
        // A second Open on the same portal returns here, so its animation is created at most once.
        if (portalAnim != null)
            return;

        IsOpen = true;
        portalAnim = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/PortalOpen")) as GameObject;
        portalAnim.transform.parent = buildingPrefab.GetTransform();
        portalAnim.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
    }
}
