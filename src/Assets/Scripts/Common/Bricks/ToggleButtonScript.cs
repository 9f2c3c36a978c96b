/*
 * Shows a clickable button as a two-state switch. ManualCreate must run first: it caches the
 * SpriteRenderer that SetToggleOn and SetToggleOff draw into, and it installs the click handler.
 * Each click flips the state, runs the matching callback, then plays the matching sound. With no
 * off sprite, the off state reuses the on sprite under a desaturation material.
 */
using UnityEngine;

public class ToggleButtonScript : ButtonScript
{
    public SimpleDelegate OnToggleOnMethod;
    public SimpleDelegate OnToggleOffMethod;
    public Sprite toggleOnSprite;
    public Sprite toggleOffSprite;
    private bool toggle = false;
    private SpriteRenderer spriteRenderer;

    public bool IsToggled
    {
        get { return toggle; }
    }

    public void ManualCreate()
    {
        spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        // The handler reads the state before flipping it, so a click on an untoggled button turns
        // it on and fires OnToggleOnMethod.
        OnClickMethod = () =>
        {
            if (!toggle)
            {
                SetToggleOn();
                if (OnToggleOnMethod != null)
                {
                    OnToggleOnMethod();
                }
                SoundManager.PlaySound(SoundName.TOGGLE_ON);
            }
            else
            {
                SetToggleOff();
                if (OnToggleOffMethod != null)
                {
                    OnToggleOffMethod();
                }
                SoundManager.PlaySound(SoundName.TOGGLE_OFF);
            }
        };
    }

    public void SetToggleOn()
    {
        toggle = true;
        spriteRenderer.sprite = toggleOnSprite;
        // In single-sprite mode the on state restores the default material that SetToggleOff
        // swapped to desaturation. With a separate off sprite the material is never touched.
        if (toggleOffSprite == null)
        {
            gameObject.SetChildAndParentMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
        }
    }

    public void SetToggleOff()
    {
        toggle = false;
        if (toggleOffSprite == null)
        {
            spriteRenderer.sprite = toggleOnSprite;
            gameObject.SetChildAndParentMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
        }
        else
        {
            spriteRenderer.sprite = toggleOffSprite;
        }
    }

    /// <summary>
    /// Re-runs the callback for the current state without flipping it or playing a sound, for
    /// example to apply a state set through SetToggleOn or SetToggleOff.
    /// </summary>
    public void ExecuteCurrentToggle()
    {
        if (toggle)
        {
            if (OnToggleOnMethod != null)
            {
                OnToggleOnMethod();
            }
        }
        else
        {
            if (OnToggleOffMethod != null)
            {
                OnToggleOffMethod();
            }
        }
    }
}
