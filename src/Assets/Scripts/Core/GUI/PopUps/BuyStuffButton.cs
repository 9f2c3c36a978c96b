/*
 * Abstract base for shop buttons. It gives the category layout each button's collider width, an x
 * setter that keeps y and z, and a click gate used while scrolling. It also has a helper that
 * applies the three clip materials to the button and its children.
 */
using UnityEngine;

public abstract class BuyStuffButton : ButtonScript {

    public BoxCollider2D btnCollider;

    public virtual void ManualActivation(ShopItem shopItem) {
    }

    public float GetWidth {
        get {
            return btnCollider.size.x;
        }
    }

    public float SetX {
        set {
            gameObject.transform.localPosition = new Vector3(value, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z);
        }
    }

    public bool IsClickAllowed {
        set {
            if(value == true) {
                isDisabled = false;
                UpdateScale();
            } else {
                // isDown is cleared before the scale update, so a button held down when clicks are
                // banned is scaled as released before it is disabled.
                isDown = false;
                UpdateScale();
                isDisabled = true;
            }
        }
    }

    protected void ForceRightMaterials() {
        SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_SYMBOL_CLIP_X));
        SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_X));
        SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X));
    }
}
