/*
 * Wraps a bottle button so that a tap moves one bottle from its stack into the experience window
 * and a hold repeats the move. A press starts a 0.75 s delay, Update counts it down and then
 * transfers every 0.05 s, and release ends the hold. Each transfer decrements the stack, reports
 * to expWindow and refreshes the button's look. A selected button that runs empty is cleared, and
 * the window's slots are shifted.
 */
using UnityEngine;

public class ConsumeButton
{
    private BottleButtonScript bottleButton;
    /// <summary>
    /// firstHoldTick is set once repetition begins, so the click that follows a long press does not
    /// move an extra bottle.
    /// </summary>
    private bool isHolding;
    private bool firstHoldTick;
    private float holdDelay;
    private int stack;
    public HeroShopHeroConsumeHeroExpWindow expWindow;

    /// <summary>
    /// When true, an empty button loses its bottle instead of being desaturated, and its emptying
    /// shifts the window's slots.
    /// </summary>
    public bool isSelectedBottle = false;

    public ConsumeButton(BottleButtonScript bottleButton)
    {
        this.bottleButton = bottleButton;

        bottleButton.OnDownMethod = delegate()
        {
            if (!bottleButton.IsDisabled)
            {
                isHolding = true;
                holdDelay = 0.75f;
                firstHoldTick = false;
            }
        };

        bottleButton.OnUpMethod = delegate()
        {
            isHolding = false;
            CheckIfEmpty();
        };

        bottleButton.OnClickMethod = delegate()
        {
            if (!firstHoldTick)
            {
                TransferBottle();
                CheckIfEmpty();
            }
        };
    }

    public int Stack { get { return stack; } }
    public Bottle Bottle { get { return bottleButton.Bottle; } }

    private void CheckIfEmpty()
    {
        if(stack == 0)
        {
            if(isSelectedBottle)
            {
                bottleButton.SetBottle(Bottle.NONE, 0);
                bottleButton.Disable();
                expWindow.MoveSlotsAfterRemove();
            }
        }
    }

    public void Update()
    {
        if (isHolding)
        {
            // Scaledown is forced on every frame of the hold, even while the button is disabled.
            bottleButton.ForceScaledown();

            if (!bottleButton.IsDisabled)
            {
                holdDelay -= Time.deltaTime;
                if (holdDelay < 0)
                {
                    // After the first 0.75 s, each further 0.05 s of holding moves one more
                    // bottle, about 20 per second.
                    holdDelay = 0.05f;
                    firstHoldTick = true;
                    TransferBottle();
                }
            }
        } 
    }

    private void TransferBottle()
    {
        if (stack > 0)
        {
            stack--;
            expWindow.AddBottleToList(isSelectedBottle, bottleButton.Bottle);

            // Reaching zero goes through SetStackOnBottle, so the button is disabled and restyled
            // rather than only relabelled.
            if (stack == 0)
                SetStackOnBottle(stack);
            else
                bottleButton.SetStack(stack);
        }
    }

    public void Destroy()
    {
        // Destroys the BottleButtonScript component, not its GameObject.
        GameObject.Destroy(bottleButton);
    }

    public void SetStackOnBottle(int stack)
    {
        this.stack = stack;

        bottleButton.SetStack(stack);

        if (stack > 0)
        {
            if(!isSelectedBottle)
            {
                SpecialMath.SetChildAndParentMaterials(bottleButton.parentSlot, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
            }
            bottleButton.Enable();
        }
        else
        {
            bottleButton.Disable(Color.white);

            if(!isSelectedBottle)
            {
                SpecialMath.SetChildAndParentMaterials(bottleButton.parentSlot, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
            }
            else
            {
                // While the hold continues the bottle stays shown; CheckIfEmpty clears it on
                // release.
                if(!isHolding)
                {
                    bottleButton.SetBottle(Bottle.NONE, 0);
                }
            }
        }
    }

    public void SetBottle(Bottle bottle, int stack)
    {
        bottleButton.SetBottle(bottle, stack);
        SetStackOnBottle(stack);
    }

    public void Enable()
    {
        bottleButton.Enable();
        SpecialMath.SetChildAndParentMaterials(bottleButton.parentSlot, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
    }

    public void Disable()
    {
        bottleButton.Disable(Color.white);
        SpecialMath.SetChildAndParentMaterials(bottleButton.parentSlot, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
    }
}
