/// <summary>
/// Integer x/y pair whose ToString prints (3,4) for x 3, y 4.
/// </summary>
public struct Point
{
	public int x;
	public int y;
	
	public Point(int x,int y)
	{
		this.x = x;
		this.y = y;
	}
	public override string ToString(){ return string.Format("({0},{1})",this.x,this.y); }
}
