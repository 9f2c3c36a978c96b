using System.Collections.Generic;
using CatlikeCoding.TextBox;
using UnityEngine;

/// <summary>
/// The GUI's helpers on a GameObject's children and on the size of what it renders.
/// </summary>
public static class GameObjectUtility
{
	/// <summary>
	/// Puts the child, or a new copy of it, under the parent, keeping its local position, rotation and scale.
	/// </summary>
	public static GameObject AddChild( this GameObject t_Parent, GameObject t_Child, bool t_bl_Instantiate = false )
	{
		GameObject t_Item = t_bl_Instantiate ? Object.Instantiate( t_Child ) : t_Child;
		// With false the child keeps its local position, rotation and scale, so its world
		// placement follows the new parent.
		t_Item.transform.SetParent( t_Parent.transform, false );
		return t_Item;
	}

	/// <summary>
	/// Takes every child off the parent at once and destroys it.
	/// </summary>
	public static void DestroyAllChildren( this GameObject t_Parent )
	{
		// Counting down keeps the indexes of the remaining children valid while each one is
		// unparented.
		for( int t_i = t_Parent.transform.childCount - 1; t_i >= 0; t_i-- )
		{
			Transform t_Child = t_Parent.transform.GetChild( t_i );
			// Destroy only takes effect at the end of the frame. Unparenting first empties
			// childCount now, so ReplaceChildren adds its child to an empty parent.
			t_Child.SetParent( null );
			Object.Destroy( t_Child.gameObject );
		}
	}

	/// <summary>
	/// Destroys the parent's children and puts the child, or a new copy of it, in their place.
	/// </summary>
	public static GameObject ReplaceChildren( this GameObject t_Parent, GameObject t_Child, bool t_bl_Instantiate = false )
	{
		t_Parent.DestroyAllChildren();
		return t_Child != null ? t_Parent.AddChild( t_Child, t_bl_Instantiate ) : null;
	}

	/// <summary>
	/// Bounds of the object's renderers (with its children's when asked), in the object's own units: its scale left out. Null when nothing renders.
	/// </summary>
	public static Bounds? GetSize( this GameObject t_Object, bool t_bl_IncludeChildren, bool includeInactives = false, bool t_bl_OnlyByComponent = false )
	{
		// t_bl_OnlyByComponent limits the search to the object itself, even when
		// t_bl_IncludeChildren is set.
		Renderer[] t_Renderers = t_bl_IncludeChildren && !t_bl_OnlyByComponent ? t_Object.GetComponentsInChildren<Renderer>( includeInactives ) : t_Object.GetComponents<Renderer>();
		// Text effects always count here.
		return LocalBounds( t_Object, t_Renderers, includeInactives, true );
	}

	/// <summary>
	/// Rendered bounds of the object in its own units. With t_bl_OnlyForParentRenderer an object that renders itself counts alone;
	/// otherwise its children count (all below it when recursive). A TextBox's effect styles count with includeTextEffects.
	/// </summary>
	public static Bounds GetRenderSize( this GameObject t_Object, bool includeInactives = false, bool t_bl_OnlyForParentRenderer = false, bool includeTextEffects = false, bool t_bl_Recursive = false )
	{
		List<Renderer> t_Renderers = new List<Renderer>( t_Object.GetComponents<Renderer>() );

		// The recursive path replaces the list, because GetComponentsInChildren already includes
		// the object itself. The direct path keeps the object's own renderers and adds those of
		// its direct children, whatever their active state.
		if( !t_bl_OnlyForParentRenderer || t_Renderers.Count == 0 )
		{
			if( t_bl_Recursive )
				t_Renderers = new List<Renderer>( t_Object.GetComponentsInChildren<Renderer>( includeInactives ) );
			else
				foreach( Transform t_Child in t_Object.transform )
					t_Renderers.AddRange( t_Child.gameObject.GetComponents<Renderer>() );
		}

		// An object that renders nothing gives a zero-sized box at the origin.
		return LocalBounds( t_Object, t_Renderers, includeInactives, includeTextEffects ) ?? new Bounds( Vector3.zero, Vector3.zero );
	}

	static Bounds? LocalBounds( GameObject t_Object, IEnumerable<Renderer> t_Renderers, bool includeInactives, bool includeTextEffects )
	{
		Bounds? t_Bounds = null;

		foreach( Renderer t_Renderer in t_Renderers )
		{
			if( !includeInactives && ( !t_Renderer.enabled || !t_Renderer.gameObject.activeInHierarchy ) )
				continue;

			// Without text effects, a TextRenderer under a TextBox counts only if it is the box's
			// first text renderer.
			TextBox t_TextBox = includeTextEffects || t_Renderer.transform.parent == null ? null : t_Renderer.transform.parent.GetComponent<TextBox>();
			if( t_TextBox != null && t_Renderer is TextRenderer && t_TextBox.GetTextRenderer( 0 ) != t_Renderer )
				continue;

			// The first renderer seeds the box. Encapsulating into a default Bounds would also
			// take in the origin.
			if( t_Bounds == null )
				t_Bounds = t_Renderer.bounds;
			else
			{
				// Value returns a copy of the struct, so it is grown locally and then stored back.
				Bounds t_All = t_Bounds.Value;
				t_All.Encapsulate( t_Renderer.bounds );
				t_Bounds = t_All;
			}
		}

		if( t_Bounds == null )
			return null;

		Vector3 t_Scale = t_Object.transform.lossyScale;
		// Centre and size are shifted and divided by lossyScale, but rotation is not undone. For
		// example, a world centre at x 3 on an object at x 1 with scale 2 gives a centre of 1, and
		// a world size of 4 gives 2.
		Vector3 t_Center = t_Bounds.Value.center - t_Object.transform.position;
		Vector3 t_Size = t_Bounds.Value.size;

		return new Bounds( new Vector3( Unscale( t_Center.x, t_Scale.x ), Unscale( t_Center.y, t_Scale.y ), Unscale( t_Center.z, t_Scale.z ) ),
			new Vector3( Unscale( t_Size.x, t_Scale.x ), Unscale( t_Size.y, t_Scale.y ), Unscale( t_Size.z, t_Scale.z ) ) );
	}

	static float Unscale( float t_f_Value, float t_f_Scale )
	{
		// A zero scale leaves the value as it is rather than dividing by zero.
		return t_f_Scale != 0 ? t_f_Value / t_f_Scale : t_f_Value;
	}
}
