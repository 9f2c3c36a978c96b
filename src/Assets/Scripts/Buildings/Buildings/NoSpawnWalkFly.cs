/// <summary>
/// Building configured from the EDITOR_NO_SPAWN_WALK_FLY config, with 3D sorting and targetFolder 1
/// set before base initialization runs.
/// </summary>
public class NoSpawnWalkFly : Building
{
    public NoSpawnWalkFly()
        : base()
    {
    }

    public NoSpawnWalkFly(int x, int y, int level)
        : base(x, y, level)
    {
    }

    protected override void Initialize()
    {
        Use3DSorting = true;
        targetFolder = 1;
        buildingConfig = BuildingConfig.Load(BUILDING_TYPE.EDITOR_NO_SPAWN_WALK_FLY);
        base.Initialize();
    }
}
