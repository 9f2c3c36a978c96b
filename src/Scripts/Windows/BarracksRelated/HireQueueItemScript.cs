/*
 * Drives one entry of the barracks hire queue. A tap removes a single queued unit of this type.
 * Holding removes one more unit every 0.05 s after a 0.75 s delay, up to the entry's quantity.
 * Each removal is applied locally through the selected building info and counted, and when the tap
 * or hold ends, GS_UnitRemove sends one UnitRemove request with the first queue position and the
 * count. ManualStart must run after type, quantity, hireWindow and isCurrent are set. The Send
 * flag is kept on the selected Barracks, so it is shared by every entry and blocks further clicks
 * and hold updates while a request is pending.
 */
using System;
using System.Linq;
using UnityEngine;

public class HireQueueItemScript : ButtonScript
{
    public TextBoxWidthScript quantityLabel;
    public TextBoxWidthScript time;

    public SpriteRenderer icon;

    // Prolog variables.
    [HideInInspector]
    public int quantity;
    [HideInInspector]
    public HireWindow hireWindow;
    public GameObject unitFrame;

    // Prolog private variables.
    private bool isHolding = false;
    private bool firstHoldTick = false;

    private float holdDelay = 0f;

    /// <summary>
    /// Units removed by the current hold; the label shows quantity minus this, and hold removal
    /// stops once it reaches quantity.
    /// </summary>
    private int holdCounter = 0;
    /// <summary>
    /// Count of removals the building info accepted; GS_UnitRemove reports this rather than
    /// holdCounter, and when it is zero nothing is sent.
    /// </summary>
    private int unitToRemove = 0;

    public Unit.UnitType type;
    public int quantityToRemove;
    /// <summary>
    /// Queue position of the first removal in a tap or hold, sent as the start of the removed run.
    /// </summary>
    private int firstRemovePos = 0;

    public bool isCurrent;

    /// <summary>
    /// Reads and writes removeSend on the selected building cast to Barracks, so every entry sees
    /// the same pending-request state for that building.
    /// </summary>
    public static bool Send
    {
        get { return (Map.GetSelectedBuildingInfo().GetBuilding as Barracks).removeSend; }
        set { (Map.GetSelectedBuildingInfo().GetBuilding as Barracks).removeSend = value; }
    }

    public void ManualStart()
    {
        this.OnClickMethod = delegate
        {
            // Skipped when a hold has already started, since OnUp sends that batch, and skipped
            // while a request is pending.
            if (!firstHoldTick && !Send)
            {
                hireWindow.SetLockedButton(Map.GetSelectedBuildingInfo().GetBuilding as Barracks, this.type);
                hireWindow.lockedButtonScript = this;

                firstRemovePos = RemoveUnitFromQueue();

                GS_UnitRemove();
            }
        };
        CommonReferences.EAvatar uTypeTMP = SpecialMath.ToEnum<CommonReferences.EAvatar>(type);
        // First throws if no sprite reference has the avatar key converted from the unit type.
        icon.sprite = CommonReferences.Get.SpriteReferences.First(adict => adict.key == uTypeTMP).miniature;
        DisplayTime();
    }

    int RemoveUnitFromQueue()
    {
        int tPos = hireWindow.FindQueuePosition(this);
        // The count rises only when the building info reports that the removal succeeded.
        if (Map.GetSelectedBuildingInfo().AsBarracksRemoveUnit(tPos))
            unitToRemove++;

        Map.GetSelectedBuildingInfo().AsBarracksGetQueueChanged = true;

        quantityLabel.SetText("<clipX>x" + (quantity - holdCounter).ToString());

        return tPos;
    }

    public void SetShaderProp(float left, float right)
    {
        icon.sharedMaterial.SetFloat("_CLIP_LEFT", left);
        icon.sharedMaterial.SetFloat("_CLIP_RIGHT", right);
        SpecialMath.SetPropertyToTextBox(quantityLabel.TextBox, "clipx", "_CLIP_LEFT", left);
        SpecialMath.SetPropertyToTextBox(quantityLabel.TextBox, "clipx", "_CLIP_RIGHT", right);
        SpecialMath.SetPropertyToTextBox(time.TextBox, "clipx", "_CLIP_LEFT", left);
        SpecialMath.SetPropertyToTextBox(time.TextBox, "clipx", "_CLIP_RIGHT", right);
    }

    public bool IsClickAllowed
    {
        set
        {
            if (value)
            {
                isDisabled = false;
                UpdateScale(false);
            }
            else
            {
                this.isDown = false;
                UpdateScale(false);
                // The type is unlocked only if this entry holds the lock, no hold removal has
                // happened yet and no request is pending, so a hold in progress keeps its lock.
                if (holdCounter == 0 && hireWindow.lockedButtonScript == this && !Send)
                    hireWindow.SetLockedButton(Map.GetSelectedBuildingInfo().GetBuilding as Barracks, Unit.UnitType.UNKNOWN);
                isDisabled = true;// we shouldn't stop hold handler
            }
        }
    }

    private void DisplayTime()
    {
        int displayList = 0;
        // Shows 0 once a hold has removed every unit. Otherwise the current entry adds 1 to the
        // truncated time left (4.3 s left shows 5), and waiting entries show the type's base
        // recruit time.
        if (quantity != holdCounter)
        {
            if (isCurrent)
            {
                displayList = 1 + (int)Map.GetSelectedBuildingInfo().AsBarracksGetHPSim.CurrentTimeLeft;
            }
            else
            {
                displayList = (int)UnitConfig.Get(this.type).RecruitTimeBase;
            }            
        }

        time.SetText("<clipX>" + SpecialMath.Format(displayList));
    }

    void Update()
    {
        // Does nothing unless a barracks is selected, no removal request is pending and the entry
        // has a real type.
        if (!Map.IsBuildingSelected() || Map.GetSelectedBuildingInfo().Type != Building.BUILDING_TYPE.BARRACKS ||
            Send || type == Unit.UnitType.UNKNOWN)
            return;

        DisplayTime();

        if (isHolding)
        {
            // A disabled entry ignores a new hold, but a hold that has already started removing
            // keeps going.
            if (isDisabled && !firstHoldTick)
                return;

            holdDelay -= Time.deltaTime;
            // With quantity 3, the first removal comes 0.75 s after the press and the next two at
            // about 0.8 s and 0.85 s. At most one removal runs per frame, because the delay is
            // reset rather than reduced.
            if (holdDelay < 0f)
            {
                holdDelay = 0.05f;
                // The glow is created once, on the first tick, and OnUp deletes it.
                if (!firstHoldTick)
                    GlowScript.CreateGlow(unitFrame, GlowScript.GLOW_TYPE.MINIATURE, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X));
                firstHoldTick = true;
                if (quantity > holdCounter)
                {
                    holdCounter++;
                    quantityLabel.SetText("<clipX>x" + (quantity - holdCounter).ToString());
                    // Only the first hold removal records the starting position.
                    if (holdCounter == 1)
                        firstRemovePos = RemoveUnitFromQueue();
                    else
                        RemoveUnitFromQueue();
                }
            }
        }
    }

    protected override void OnDown()
    {
        hireWindow.SetLockedButton(Map.GetSelectedBuildingInfo().GetBuilding as Barracks, this.type);
        hireWindow.lockedButtonScript = this;

        isHolding = true;
        // A release before this delay runs out leaves firstHoldTick false, so OnUp sends nothing.
        holdDelay = 0.75f;
        firstHoldTick = false;
    }

    protected override void OnUp()
    {
        // Only a release after at least one hold tick disables the entry, sends the batch and
        // removes the glow.
        if (firstHoldTick)
        {
            Disable();
            GS_UnitRemove();
            GlowScript.DeleteGlow(unitFrame);
        }

        isHolding = false;
        firstHoldTick = false;
    }

    protected override void OnMissclick()
    {
        // On a missclick with no pending request, the type lock is released and the window text
        // refreshed.
        if (!Send)
        {
            hireWindow.SetLockedButton(Map.GetSelectedBuildingInfo().GetBuilding as Barracks, Unit.UnitType.UNKNOWN);
            hireWindow.RefreshText(true, false);
        }
    }

    void GS_UnitRemove()
    {
        // When no removal was accepted, the lock is released instead of sending an empty request.
        if (unitToRemove > 0)
        {
            // Set before the request so that Update and the click handler stop acting on this
            // barracks while the flag stays true.
            Send = true;

            GS_Events.RequestEvent(GS_Events.UnitRemove, type, (int)firstRemovePos,
                                    Map.GetSelectedBuildingInfo().GetBuilding, unitToRemove);

            AnalyticsManager.LogUnitCancel(this.type, this.unitToRemove);
        }
        else
        {                        
            hireWindow.SetLockedButton(Map.GetSelectedBuildingInfo().GetBuilding as Barracks, Unit.UnitType.UNKNOWN);
            hireWindow.RefreshText(true, false);
        }
        
    }

    public void TurnOn(bool turnOn)
    {
        if (turnOn)
        {
            // Clears both counters so a reused entry starts a fresh removal batch.
            holdCounter = 0;
            unitToRemove = 0;
            Enable();
        }
        else
            Disable();
    }
}
