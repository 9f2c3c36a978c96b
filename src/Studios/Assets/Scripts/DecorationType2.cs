/// <summary>
/// 3 by 3 decoration at offset -1,-1 whose Initialize loads the DECORATION_TYPE2 config before base
/// setup.
/// </summary>
public class DecorationType2 : Building 
{
    public DecorationType2() : base(3, 3, -1, -1)
    {
    }

    public DecorationType2(int x, int y, int level) : base(x, y, 3, 3, -1, -1, level)
    {
    }

	protected override void Initialize()
	{
		buildingConfig = BuildingConfig.Load(BUILDING_TYPE.DECORATION_TYPE2);

		base.Initialize();
	}
}
