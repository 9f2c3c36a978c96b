/*
 * Base for a shop category: an Element under the shop window holding buy buttons in two rows that
 * scroll sideways together. Subclasses build the buttons and set only their row y.
 * PrepareScrollManager must run after that to derive the column spacing and scroll limits. Update
 * then places every button's x from the scroll value and passes the scroll manager's click ban on
 * to the buttons. Open and Close only toggle the element, which starts disabled.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class CategoryAbstract {

    protected const float ITEM_HEIGHT = 3.2f;

    protected ShopWindow parent;
    
    protected Element myself;

    public List<BuyStuffButton> buttons;

    private Transform topRowReference;
    private Transform botRowReference;
    private Transform secondItemReference;
    
    private float buttonSpacing;

    public CategoryAbstract(ShopWindow parent, Transform topRef, Transform botRef, Transform secRef) {
        topRowReference = topRef;
        botRowReference = botRef;
        secondItemReference = secRef;

        myself = new Element(true);

        myself.Parent = parent.gameObject.transform;
        myself.LocalPosition = StaticDefinition.Vector3Zero;
        myself.IsEnabled = false;

        buttons = new List<BuyStuffButton>();
    }

    public int ButtonsCount {
        get {
            return buttons.Count;
        }
    }
    
    public int PrepareScrollManager(ScrollingManagerX scrollManagerX) {
        // Column spacing is the x gap between the top row reference and the second item reference.
        buttonSpacing = secondItemReference.localPosition.x - topRowReference.localPosition.x;
        scrollManagerX.SetSoftScrollLimitRight = 0f;
        
        // Three columns fit without scrolling. Example: 10 buttons make 5 columns, so the limit is
        // 2 spacings; 4 buttons give -1, clamped to 0.
        float softScrollLimitLeft = buttonSpacing * (Mathf.CeilToInt((float)buttons.Count / 2f) - 3);
        
        if(softScrollLimitLeft < 0f) {
            softScrollLimitLeft = 0f;
        }
        
        scrollManagerX.SetSoftScrollLimitLeft = -softScrollLimitLeft;
        scrollManagerX.SetScrollToSoftLimitRight();
        
        for(int a = 0; a < buttons.Count; a++) {
			buttons[a].IsClickAllowed = true;
        }

        scrollManagerX.UpdateShaderProperties(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X));
        scrollManagerX.UpdateShaderProperties(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X));
        scrollManagerX.UpdateShaderProperties(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_X));
        scrollManagerX.UpdateShaderProperties(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_SYMBOL_CLIP_X));
        
        scrollManagerX.ForceScrollChange();
        
        // Unlike the scroll limit, the returned column overflow is not clamped and can be
        // negative.
        return Mathf.CeilToInt((float)buttons.Count / 2f) - 3;
    }
    
    public void Update(ScrollingManagerX scrollManagerX) {
        if(scrollManagerX.IsScrollChanged) {
            int upperRowItrs = 0;
            int lowerRowItrs = 0;
            
            for(int a = 0; a < buttons.Count; a++) {
                // Rows are told apart by the sign of y, so the top row reference must sit above 0
                // and the bottom one at or below 0. Within a row, buttons take columns in list
                // order.
                if(buttons[a].transform.localPosition.y > 0f) {
                    buttons[a].SetX = topRowReference.localPosition.x + scrollManagerX.Scroll + (float)upperRowItrs * buttonSpacing;
                    upperRowItrs++;
                } else {
                    buttons[a].SetX = botRowReference.localPosition.x + scrollManagerX.Scroll + (float)lowerRowItrs * buttonSpacing;
                    lowerRowItrs++;
                }
            }
        }
        
        if(scrollManagerX.IsClickBanChanged) {
            foreach(var btn in buttons) {
				btn.IsClickAllowed = scrollManagerX.IsClickAllowed;
			}
        }
    }
    
    public void Open() {
        myself.IsEnabled = true;
    }
    
    public void Close() {
        myself.IsEnabled = false;
    }
    
    protected float GetUpperRowY() {
        return topRowReference.localPosition.y;
    }
    
    protected float GetLowerRowY() {
        return botRowReference.localPosition.y;
    }
}
