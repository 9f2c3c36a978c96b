/*
 * Lays out a panel from nine child sprite renderers: a fill, four edges and four corners, each
 * placed around panelOffset and sized from panelSize. Because of ExecuteInEditMode, Start also
 * runs in the editor. RefreshAll repositions every part and writes tiling and atlas UV values into
 * each part's property block. UpdateMaterials swaps the material on all child parts only when
 * panelMaterial differs from the serialized prevPanelMaterial.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class AutoPanel : MonoBehaviour
{
    public enum PanelMaterial
    {
        DEFAULT,
        CLIP_X,
        CLIP_Y,
        DESATURATION,
        DESATURATION_CLIP_X,
        DESATURATION_CLIP_Y
    }

    /// <summary>Previously used material</summary>
    [HideInInspector][SerializeField]
    private PanelMaterial prevPanelMaterial;
    /// <summary>
    /// This is the chosen material, which UpdateMaterials compares against prevPanelMaterial.
    /// </summary>
    public PanelMaterial panelMaterial;

    public Transform oldBackgroundPos;

    /// <summary>
    /// A Vector3 is assigned here and implicitly converted to Vector2, giving (1, 1).
    /// </summary>
    public Vector2 panelSize = new Vector3(1f, 1f);

    public Vector2 panelOffset = new Vector2(0f, 0f);

    public PanelRef top;

    public PanelRef bot;

    public PanelRef left;

    public PanelRef right;

    public PanelRef top_left;

    public PanelRef top_right;

    public PanelRef bot_left;

    public PanelRef bot_right;

    public PanelRef fill;

    [HideInInspector]
    public GameObject folder;

    [Serializable]
    public class PanelRef
    {
        public Sprite sprite;

        /// <summary>
        /// This is the child renderer that draws the part; when it is null, Refresh skips the part.
        /// </summary>
        [HideInInspector]
        public GameObject gameObject;
        public Vector3 offset;
    }

    public void Start()
    {
        RefreshAll();
    }

    public void CopySettings(AutoPanel otherPanel)
    {
        // This copies the size, offset and material choice but not the sprites or per-part
        // offsets. Materials are not reapplied here, because RefreshAll does not call
        // UpdateMaterials.
        panelMaterial = otherPanel.panelMaterial;
        panelSize = otherPanel.panelSize;
        panelOffset = otherPanel.panelOffset;
        RefreshAll();
    }

    /// <summary>Update only materials if need to</summary>
    public void UpdateMaterials()
    {
        // Nothing is done when the material is unchanged. prevPanelMaterial is serialized, so the
        // comparison holds across reloads.
        if (panelMaterial == prevPanelMaterial)
        {
            return;
        }

        switch (panelMaterial)
        {
            case PanelMaterial.CLIP_X:
                SpecialMath.SetAutopanelChildMaterials(transform, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TILING_CLIP_X));
                break;
            case PanelMaterial.CLIP_Y:
                SpecialMath.SetAutopanelChildMaterials(transform, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TILING_CLIP_Y));
                break;
            case PanelMaterial.DESATURATION:
                SpecialMath.SetAutopanelChildMaterials(transform, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TILING_DESATURE));
                break;
            case PanelMaterial.DESATURATION_CLIP_X:
                SpecialMath.SetAutopanelChildMaterials(transform, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TILING_DESATURE_X));
                break;
            case PanelMaterial.DESATURATION_CLIP_Y:
                SpecialMath.SetAutopanelChildMaterials(transform, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TILING_DESATURE_Y));
                break;
            // DEFAULT and any other value fall back to the plain tiling material.
            default:
                SpecialMath.SetAutopanelChildMaterials(transform, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TILING));
                break;
        }

        prevPanelMaterial = panelMaterial;
    }

    public void RefreshAll()
    {
        // dirX and dirY place each part: 0 centres it on that axis and stretches it across
        // panelSize, while ±0.5 pushes it out to an edge. Each part gets a slightly larger Z
        // offset, from 0.00001 for the fill to 0.00009 for the bottom-right corner, so no two
        // parts share a depth.
        Refresh(fill, 0f, 0f, 0.00001f);
        Refresh(top, 0f, 0.5f, 0.00002f);
        Refresh(bot, 0f, -0.5f, 0.00003f);
        Refresh(left, -0.5f, 0f, 0.00004f);
        Refresh(right, 0.5f, 0f, 0.00005f);
        Refresh(top_left, -0.5f, 0.5f, 0.00006f);
        Refresh(top_right, 0.5f, 0.5f, 0.00007f);
        Refresh(bot_left, -0.5f, -0.5f, 0.00008f);
        Refresh(bot_right, 0.5f, -0.5f, 0.00009f);
    }

    public void Refresh(PanelRef panel, float dirX, float dirY, float offsetZ)
    {
        if (panel.gameObject == null)
        {
            return;
        }

        SpriteRenderer renderer = panel.gameObject.GetComponent<SpriteRenderer>();
        // The sprite is assigned before the null check, so a part with no sprite is cleared rather
        // than keeping its old sprite.
        renderer.sprite = panel.sprite;

        if (panel.sprite == null)
        {
            return;
        }

        MaterialPropertyBlock mpb = new MaterialPropertyBlock();
        renderer.GetPropertyBlock(mpb);

        // The Vector2 converts to a Vector3 with z of 0, so depth comes only from panel.offset
        // plus offsetZ.
        Vector3 pos = panelOffset;
        pos += panel.offset;

        float tilingX = 1f;
        float newX = 1f;

        float tilingY = 1f;
        float newY = 1f;

        if (dirX == 0)
        {
            // On a centred axis, tiling is the number of sprite repeats across the panel. For
            // example, a panelSize.x of 3 with a 0.5-wide sprite gives 6, and the scale becomes
            // 6.02, adding a 0.02 overlap.
            tilingX = panelSize.x / panel.sprite.bounds.size.x;
            newX = tilingX + 0.02f;
        }
        else
        {
            // On an edge axis the scale stays 1 and the part is shifted outward. With panelSize.x
            // 3, a 0.5-wide sprite and dirX 0.5, x moves by (3 + 0.5 - 0.021) * 0.5 = 1.7395,
            // which overlaps the stretched middle by a small margin.
            pos.x += (panelSize.x + panel.sprite.bounds.size.x - 0.021f) * dirX;
        }

        if (dirY == 0)
        {
            tilingY = panelSize.y / panel.sprite.bounds.size.y;
            newY = tilingY + 0.02f;
        }
        else
        {
            pos.y += (panelSize.y + panel.sprite.bounds.size.y - 0.021f) * dirY;
        }

        // The tiling values go through the property block, so parts that share a material keep
        // their own values.
        mpb.SetFloat("_TilingX", tilingX);
        mpb.SetFloat("_TilingY", tilingY);

        panel.gameObject.transform.localPosition = new Vector3(pos.x, pos.y, pos.z + offsetZ);
        panel.gameObject.transform.localScale = new Vector3(newX, newY, 1);


        float width;
        float height;

        {
            width = panel.sprite.texture.width;
            height = panel.sprite.texture.height;
        }

        float x;
        float y;

        {
            x = panel.sprite.rect.x;
            y = panel.sprite.rect.y;
        }


        float w;
        float h;

        {
            w = panel.sprite.rect.width;
            h = panel.sprite.rect.height;
        }

        var repeat = new Vector4();

        // _RepeatUV is the sprite's rectangle in normalised texture coordinates, with offset in x
        // and y and size in z and w. A 64x32 rect at (128, 0) in a 256x256 texture gives (0.5, 0,
        // 0.25, 0.125).
        repeat.x = x / width;
        repeat.y = y / height;
        repeat.z = w / width;
        repeat.w = h / height;

        mpb.SetVector("_RepeatUV", repeat);

        renderer.SetPropertyBlock(mpb);
    }
}
