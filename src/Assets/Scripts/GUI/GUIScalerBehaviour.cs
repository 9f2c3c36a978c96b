/*
 * Sets a GUI object's local scale so that its measured bounds fit BaseSize according to Mode, with
 * BaseScale applied on top. A scale change is passed up to the nearest ancestor scaler that
 * includes children, because that ancestor's bounds depend on this object. The static helpers add
 * a scaler to an object, swap sprites and set scales through BaseScale when a scaler is present,
 * and read sizes with or without one.
 */
using System;
using UnityEngine;

[DisallowMultipleComponent]
[ExecuteInEditMode]
public class GUIScalerBehaviour : MonoBehaviour
{
	public Vector2 BaseSize = new Vector2(100, 100);

	[Tooltip("Object scale")]
	public Vector3 BaseScale = new Vector3(1, 1, 1);
	public en_VerticalAlign Editor_BoundsVerticalAlign = en_VerticalAlign.MIDDLE;
	public en_HorizontalAlign Editor_BoundsHorizontalAlign = en_HorizontalAlign.MIDDLE;
	public en_ScalerModes Mode;
	public bool IncludeChildren;	
	
	public void Awake()
	{
		RefreshScale();
	}

	public Vector3 RefreshScale()
	{
		// With no bounds, or a zero width or height, the scale is reset to one, so the divisions
		// below never divide by zero.
		Bounds? t_Bounds = this.gameObject.GetSize(IncludeChildren);
		Vector3 t_v3_CurrentScale = transform.localScale;

		if( t_Bounds == null || t_Bounds.Value.size.x == 0 || t_Bounds.Value.size.y == 0)
		{
			transform.localScale = Vector3.one;
		}
		else
		{
			// If the returned size is 100×100 and the bounds are 50×200, the x and y factors are 2
			// and 0.5 before BaseScale is applied.
			Vector2 t_v2_Size = ScalerUtility.GetSize( BaseSize, t_Bounds.Value.size, Mode);
			transform.localScale = Vector3.Scale( new Vector2( t_v2_Size.x / t_Bounds.Value.size.x, t_v2_Size.y / t_Bounds.Value.size.y ), BaseScale);
		}

		if( transform.localScale != t_v3_CurrentScale)
			RefreshParentScale( transform.parent );

		return transform.localScale;
	}

	/// <summary>
	/// A scaler without IncludeChildren is passed over and the search goes on upward, so it stops
	/// at the first scaler that has IncludeChildren or at the root.
	/// </summary>
	public static void RefreshParentScale( Transform transform )
	{
		if ( transform == null)
			return;

		GUIScalerBehaviour t_Scaler = transform.GetComponent<GUIScalerBehaviour>();

		if ( t_Scaler && t_Scaler.IncludeChildren )
			t_Scaler.RefreshScale();
		else if (transform.parent != null )
			RefreshParentScale( transform.parent );
	}

	public void OnValidate()
	{
		RefreshScale();
	}

	public void OnTransformChildrenChanged()
	{	
		RefreshScale();
	}

	/// <summary>
	/// Bounds and scale are read before the component is added, and the old scale moves into
	/// BaseScale while the transform itself is reset to one.
	/// </summary>
	public static GUIScalerBehaviour AddToObject( GameObject t_GameObject )
	{
		Bounds? t_Bounds = t_GameObject.GetSize( false, includeInactives:true, t_bl_OnlyByComponent:true );
		Vector3 t_Scale = t_GameObject.transform.localScale;

		GUIScalerBehaviour t_Scaler = t_GameObject.AddComponent<GUIScalerBehaviour>();
		t_Scaler.BaseSize = t_Bounds != null ? t_Bounds.Value.size : new Vector3(100, 100);
		t_Scaler.BaseScale = t_Scale;

		t_GameObject.transform.localScale = Vector3.one;
	
		return t_Scaler;
	}

	public static void SetSprite( SpriteRenderer t_SpriteRenderer, Sprite t_TargetSprite, bool t_bl_AddScaler = true )
	{
		GUIScalerBehaviour t_Scaler = t_SpriteRenderer.gameObject.GetComponent<GUIScalerBehaviour>();

		if ( t_Scaler == null && t_bl_AddScaler )
		{
			// With no previous sprite, the scaler is added before the new sprite is assigned;
			// otherwise it is added after, so it measures the new sprite.
			Sprite lastSprite = t_SpriteRenderer.sprite;
			if ( lastSprite == null ) 
			    AddToObject( t_SpriteRenderer.gameObject );

			t_SpriteRenderer.sprite = t_TargetSprite;

			if ( lastSprite != null )  
			    AddToObject( t_SpriteRenderer.gameObject );
		}
		else
		{
			t_SpriteRenderer.sprite = t_TargetSprite;
		}

		// Only a scaler found at the start is refreshed here, not one added above.
		if ( t_Scaler )
			t_Scaler.RefreshScale();
	}

	internal static void SetScale(GameObject t_Target, Vector3 t_TargetScale)
	{
		GUIScalerBehaviour t_Scaler = t_Target.GetComponent<GUIScalerBehaviour>();

		if ( t_Scaler)
		{
			t_Scaler.BaseScale = t_TargetScale;
			t_Scaler.RefreshScale();
		}
		else
		{
			t_Target.transform.localScale = t_TargetScale;
		}
	}

	/// <summary>
	/// Gives pixel size per unit times 100, so a 256-pixel-wide sprite at 128 pixels per unit gives
	/// 200.
	/// </summary>
	public static Vector2 GetBaseSize( SpriteRenderer t_Renderer, float t_f_DefaultValue = 100)
	{
		if ( t_Renderer.sprite == null ) return new Vector2( t_f_DefaultValue, t_f_DefaultValue );

		return  new Vector2( (t_Renderer.sprite.textureRect.width * 100f) / t_Renderer.sprite.pixelsPerUnit, (t_Renderer.sprite.textureRect.height * 100f) / t_Renderer.sprite.pixelsPerUnit);
	}

	public static Vector2 GetSize( SpriteRenderer t_Renderer, float t_n_DefaultValue=100)
	{
		GUIScalerBehaviour t_Scaler = t_Renderer.GetComponent<GUIScalerBehaviour>();

		if ( t_Scaler )
		{
			return Vector2.Scale( t_Scaler.BaseSize, t_Scaler.BaseScale );
		}

		return Vector2.Scale( GetBaseSize( t_Renderer, t_n_DefaultValue ), t_Renderer.transform.localScale );
	}

	public Vector3 FinalSize { get {
			return Vector3.Scale( BaseSize, BaseScale );
		}
	}
}
