public class BottleMetaData
{
	public BottleMetaType MetaType;
	
	// Most meta subtypes don't need the extra params, but some do
	// Inititialized to 0, assumed to be referenced appropriately after meta type test
	public int ParamLeft;
	public int ParamRight;

	public BottleMetaData ()
	{

	}
	
	public bool IsEqual (BottleMetaData otherMeta)
	{
		return MetaType == otherMeta.MetaType && 
			ParamLeft == otherMeta.ParamLeft && 
			ParamRight == otherMeta.ParamRight;
	}
}
