/*
 * Unit variant of BetterObject. After building from a prefab, it points the sprite renderer and
 * the size measurements at the child that holds an AUnitsAnimation component.
 */
using UnityEngine;



public class BetterObjectForUnit : BetterObject
{
    protected GameObject animationGameObject;



    public BetterObjectForUnit() : base()
    {

    }

    protected override void CreateFromPrefab( string objectName, string prefabName )
    {
        base.CreateFromPrefab( objectName, prefabName );

		animationGameObject	=	gameObject.transform.GetComponentInChildren< AUnitsAnimation >().gameObject;
		_spriteRenderer		=	animationGameObject.GetComponent< SpriteRenderer >();
    }


    /// <summary>
    /// Width and height are the world-space renderer bounds of that child, so scale and sprite
    /// changes show up at once.
    /// </summary>
    public override float width
    {
        get
        {
            return animationGameObject.GetComponent< Renderer >().bounds.size.x;
        }
    }

    public override float height
    {
        get
        {
            return animationGameObject.GetComponent< Renderer >().bounds.size.y;
        }
    }
}
