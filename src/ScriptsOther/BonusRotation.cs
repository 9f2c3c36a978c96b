/// <summary>
/// Pairs a building type with a window type as plain data.
/// </summary>
public class BonusRotationPair {
	public Building.BUILDING_TYPE BuildingType;
	public WindowType WindowType;
}
