/*
 * Holds a parent GameObject that derived element types reach through the protected Parent field.
 */
using UnityEngine;

public class GUIContentElement  {		
	
	protected GameObject Parent;

	public GUIContentElement(  GameObject t_Parent)
	{
		Parent = t_Parent;		
	}
}
