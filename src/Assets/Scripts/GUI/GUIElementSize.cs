/*
 * Returns a fixed ElementSize, or, when DynamicElementSize is set, a size measured through
 * GetRenderSize on the element.
 */
using System;
using UnityEngine;

[Serializable]
public class GUIElementSize {

	public bool DynamicElementSize = false;

	public Vector2 ElementSize = Vector2.one;


	public GUIElementSize()
	{
		
	}
	
	public GUIElementSize( Vector2 t_DefaultSize )
	{
		ElementSize = t_DefaultSize;
	}

	public Vector2 GetElementSize( GameObject t_Element )
	{
		if ( DynamicElementSize )
		{
			// The measured size is scaled per axis by the element's local scale, then narrowed to
			// Vector2, which drops z.
			Vector2 t_v2_Size = Vector3.Scale( t_Element.gameObject.GetRenderSize(includeInactives:true, t_bl_OnlyForParentRenderer:true, includeTextEffects:true, t_bl_Recursive:true ).size, t_Element.transform.localScale);	
				
			
			return t_v2_Size;
		}		
		
		return ElementSize;
	}
}
