/*
 * Drives a might display element. The constructor caches the object's MightItemProperties, writes
 * the formatted might value into its clipY label and sets the icon sprite. SetShaderProperties
 * writes clip limits into the label's clipY style material and the icon's material, and GetHeight
 * reports the icon's height.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class MightItem : Element
{
    private MightItemProperties mip;

    public MightItem(int mightLevel, int might, Sprite texture, GameObject go)
        : base(go)
    {
        mip = go.GetComponent<MightItemProperties>();
        mip.mightText = might.FormatNumber();
        mip.mightLabel.SetText("<clipY>" + mip.mightText + "</>");
        mip.mightLabel.RenderText();
        mip.icon.sprite = texture;
    }

    public void SetShaderProperties(float top, float bottom)  
    {
        Renderer clipyRenderer = null;
        // The label must have a style named "clipY", or clipyRenderer stays null. The loop does
        // not break, so the last matching style is the one used.
        foreach(var s in mip.mightLabel.styleCollection.styles) {
            if(s.name == "clipY") {
                clipyRenderer = (Renderer)s.renderer.GetComponent<Renderer>();
            }
        }
        // These calls change sharedMaterial, so every renderer sharing these materials gets the
        // new clip limits, not just this item.
        clipyRenderer.sharedMaterial.SetFloat("_CLIP_TOP", top);
        clipyRenderer.sharedMaterial.SetFloat("_CLIP_DOWN", bottom);
        mip.icon.sharedMaterial.SetFloat("_CLIP_TOP", top);
        mip.icon.sharedMaterial.SetFloat("_CLIP_DOWN", bottom);
    }

    public void SetMightValue(int value) 
    {
        // mightText is kept in step with the label, so GetMightValue returns the formatted string,
        // not the number.
        mip.mightText = value.FormatNumber();
        mip.mightLabel.SetText("<clipY>" + mip.mightText + "</>");
        mip.mightLabel.RenderText();
    }

    public string GetMightValue() 
    {
        return mip.mightText;
    }

    public override float GetHeight {
        get { return mip.icon.bounds.size.y; }
    }
}
