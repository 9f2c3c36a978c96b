/// <summary>
/// 3 by 3 decoration at offset -1,-1 whose Initialize loads the DECORATION_TYPE1 config before base
/// setup.
/// </summary>
public class DecorationType1 : Building 
{
	public DecorationType1() : base(3, 3, -1, -1)
	{
	}

	public DecorationType1(int x, int y, int level) : base(x, y, 3, 3, -1, -1, level)
	{
	}

	protected override void Initialize()
	{
		buildingConfig = BuildingConfig.Load(BUILDING_TYPE.DECORATION_TYPE1);

		base.Initialize();
	}
}
