/*
 * A ButtonScript that marks disabled states by swapping materials on the object and its children
 * instead of tinting. It applies disabledMaterial (desaturation by default) when disabled or
 * strongly disabled, and enabledMaterial when enabled. Materials are swapped only when the
 * matching flag actually changes, and the colour overloads ignore their colour argument.
 */
using UnityEngine;

public class DesaturingButtonScript : ButtonScript
{
    /// <summary>
    /// Target material
    /// </summary>
    public ReferenceDictionary.MATERIAL_KEY enabledMaterial;
    /// <summary>
    /// Disabled material - by default it's the desaturation material
    /// </summary>
    public ReferenceDictionary.MATERIAL_KEY disabledMaterial = ReferenceDictionary.MATERIAL_KEY.DESATURATION;
    
    public override void Disable()
    {
        if (!isDisabled)
        {
            SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(disabledMaterial));
        }
        isDisabled = true;
        UpdateScale();
    }
 
    public override void Enable()
    {
        if (isDisabled)
        {
            SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(enabledMaterial));
        }
        isDisabled = false;
        UpdateScale();
    }
    public override void Enable(Color color)
    {
        Enable();
    }
    public override void Disable(Color color)
    {
        Disable();
    }
    public override void StrongDisable()
    {
        if (!isStrongDisabled)
        {
            SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(disabledMaterial));
        }
        isStrongDisabled = true;
        UpdateScale();
    }
    public override void StrongEnable()
    {
        if (isStrongDisabled)
        {
            SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(enabledMaterial));
        }
        isStrongDisabled = false;
        UpdateScale();
    }

    public override void SetStrongDisable(bool value)
    {
        // Routing through StrongDisable and StrongEnable makes this overload swap materials as
        // well, which the base version does not do.
        if (value)
        {
            StrongDisable();
        }
        else
        {
            StrongEnable();
        }
    }
}
