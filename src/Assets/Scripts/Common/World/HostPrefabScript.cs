/*
 * Base for preview hosts that scale their sprite content to fit a target box.
 */
using UnityEngine;

public class HostPrefabScript : MonoBehaviour
{
    public Material ClipMaterial;
    public Vector2 PrefabOffset = Vector2.zero;
    public Vector2 TargetSize = new Vector2(2.0f, 2.0f);

    public void RefreshPrefab(GameObject t_Prefab)
    {
        // Starts from an empty Bounds at the origin, so the measured box always includes the local
        // origin.
        SpriteRenderer[] lp_Children = GetComponentsInChildren<SpriteRenderer>();
        Bounds lp_Bounds = new Bounds();
        foreach (SpriteRenderer lp_Child in lp_Children)
        {
            lp_Child.material = ClipMaterial;
            lp_Bounds.Encapsulate(lp_Child.bounds);
        }
        // A uniform scale fits both axes, for example bounds 4×1 with target 2×2 give min(0.5, 2)
        // = 0.5. With no sprite renderers the size is zero and the division gives infinity.
        float scale = System.Math.Min(TargetSize.x / lp_Bounds.size.x, TargetSize.y / lp_Bounds.size.y);
        transform.localScale = new Vector3(scale, scale, 1.0f);
        t_Prefab.transform.localPosition = PrefabOffset;
    }
}
