/*
 * Each time the component is enabled, it binds the named sprite from its configured ManagedAtlas
 * to its SpriteRenderer.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class ManagedRenderer : MonoBehaviour
{
    public ManagedAtlas.AtlasName atlasName;
    public string spriteName;
    [HideInInspector]
    [SerializeField]
    private SpriteRenderer relatedRenderer;

    private void OnEnable()
    {
        ManagedAtlas.BindSprite(atlasName, spriteName, relatedRenderer);
    }
}
