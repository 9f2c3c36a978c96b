/*
 * Grid cell of the A* search: cost so far g, estimate h, their sum f, and a parent link followed
 * back to rebuild the path.
 */
using UnityEngine;
using System;

//node structure
public class AstarNode : System.IEquatable<AstarNode>
{
	public float f, g, h;
	public bool jump;
	public Vector2 coord;
	public AstarNode parentNode;
	
	//constructor for first node
	public AstarNode(Vector2 coord, Vector2 endcoord)
	{
		this.coord = coord;
		f = getH(coord, endcoord);
	}
	
	//constructor for further nodes
	public AstarNode(Vector2 coord, Vector2 endCoord, AstarNode parentNode, float g, bool jump = false)
	{
		this.coord = coord;
		this.parentNode = parentNode;
		this.g = g + parentNode.g;
		this.jump = jump;
		f = this.g + getH(coord, endCoord);
	}

	private float getH (Vector2 coord, Vector2 endCoord)
	{
		int absX = Mathf.Abs((int)(coord.x - endCoord.x));
		int absY = Mathf.Abs((int)(coord.y - endCoord.y));

		// minXY holds the larger gap: gaps 3 and 1 give h = 3 - 1 + 1.4 = 3.4.
		int minXY = Mathf.Max(absX, absY);
		int maxXY = Mathf.Min(absX, absY);

		return this.h = minXY - maxXY  + maxXY * 1.4f;
	}
	
	/// <summary>
	/// Matches by coordinate alone, so removing a node from Astar's sorted open list drops the
	/// first entry for the same cell.
	/// </summary>
	public bool Equals(AstarNode nodeToCompare)
	{
		if(this.coord == nodeToCompare.coord)
		{
			return true;
		}
		return false; 
	}
}
