/*
 * Shows a horizontally scrolling row of achievement cards and plays a collection sequence for a
 * single card. RebuildAchievementList creates one card for each implemented achievement and sets
 * the scroll limits. Update then places every card from the current scroll value and runs an eased
 * auto-scroll toward scrollTo. UpdateAchievements with an index fades in a shield, disables
 * scrolling and pulls that card to the centre, and two timed delays refresh it and then allow a
 * closing tap. OnTapClosingShield reverses that, re-enables scrolling and calls RefreshAutoScroll,
 * which picks a nearby collectable card to scroll to.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementWindow : GenericWindow
{

    /// <summary>
    /// Gap added after each card, in the same units as the card width, so totalWidth, the per-frame
    /// LocalX and the auto-scroll target all use the same step of anyWidth plus this gap.
    /// </summary>
    private const float SPACE_BETWEEN_ACHIEVEMENTS = 0.7f;

    public GameObject shaderClippingArea;

    ScrollingManagerX scrollManagerX;

    /// <summary>
    /// A card's ArrayIndex equals its position in this list, because skipped achievements do not
    /// advance the counter, so indexes passed to UpdateAchievements address this list and not the
    /// source array.
    /// </summary>
    List<AchievementItem> achievements;
    /// <summary>
    /// Width of the first card, used as the width of every card.
    /// </summary>
    float anyWidth;
    float totalWidth;

    /// <summary>
    /// Target of the running auto-scroll, or null when none is running; cleared when the user drags
    /// or when the easing ends.
    /// </summary>
    float? scrollTo;
    float scrollFrom;
    float scrollTimer;

    const float IN_DURATION = 0.5f;
    const float OUT_DURATION = 0.5f;

    public SpriteRenderer eventShield;
    public EventShieldButtonScript eventShieldButton;

    /// <summary>
    /// Index of the card in the collection sequence, or null; compared on the next
    /// UpdateAchievements call to detect a repeat for the same card.
    /// </summary>
    int? lastArrayIndex;
    /// <summary>
    /// The card's position before it was pulled to the centre, restored by OnTapClosingShield.
    /// </summary>
    Vector3 lastItemPosition;

    /// <summary>
    /// Stays false until the 3 second delay in UpdateAchievements runs, so taps on the shield are
    /// ignored during the entrance animation.
    /// </summary>
    bool allowClosingTap;

    /// <summary>
    /// Id of that 3 second delay, cancelled on close so it cannot set allowClosingTap again
    /// afterwards.
    /// </summary>
    ulong delayToKill;

    /// <summary>
    /// Frame effects spawned during collection, destroyed together in OnWindowClose.
    /// </summary>
    List<GameObject> killThoseFX = new List<GameObject>();

    /// <summary>
    /// Lets the back button close a collection sequence instead of being ignored.
    /// </summary>
    bool isCollectionInProgress;

    public override void OnWindowManagerStart()
    {
        this.achievements = new List<AchievementItem>();
        this.scrollManagerX = new ScrollingManagerX(this.shaderClippingArea, this.gameObject);

        // Clicks on the shield go to OnTapClosingShield, which does nothing until allowClosingTap
        // is set.
        this.eventShieldButton.OnClickMethod = this.OnTapClosingShield;
    }

    public override void OnGameLoadCompleted()
    {
        AchievementManager.RequestWindowData();
    }

    public override void BeforeWindowIsShown()
    {
        this.Title = Translate.Simple("AchievementWindow.Title", false);

        // Starts from the right soft limit, so the auto-scroll started by the next call eases from
        // there.
        this.scrollManagerX.SetScrollToSoftLimitRight();

        // A null index refreshes every card and starts auto-scroll instead of a collection
        // sequence.
        this.UpdateAchievements(null);

        this.scrollManagerX.UpdateShaderProperties(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X));
        this.scrollManagerX.UpdateShaderProperties(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X));
        this.scrollManagerX.UpdateShaderProperties(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_X));
        this.scrollManagerX.UpdateShaderProperties(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_SYMBOL_CLIP_X));
        this.scrollManagerX.UpdateShaderProperties(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TILING_CLIP_X));
        this.scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.PARTICLE_ADDITIVE_X);

        // Parameter setup due to TASK 72
        TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK72, 1, 0, false, null, true);
        // Sends the progress change made on the line above.
        TasksManager.Synchronize();
    }


    public override void OnWindowClose()
    {

        // kill unused fx resources
        for (int i = 0; i < this.killThoseFX.Count; i++)
        {
            // An effect parented to a card that a rebuild destroyed is gone too, and Unity makes
            // such objects compare equal to null, so they are skipped.
            if (this.killThoseFX[i] != null)
            {
                GameObject.Destroy(this.killThoseFX[i]);
            }
        }
        this.killThoseFX.Clear();
    }

    public override bool OnAndroidBackButtonClick()
    {
        // While a collection is shown, back acts as a tap on the shield, which is ignored until
        // the closing tap is allowed; otherwise the method returns false.
        if (this.isCollectionInProgress)
        {
            this.OnTapClosingShield();
            return true;
        }

        return false;
    }

    public void RebuildAchievementList(AchievementCore[] allAchievements)
    {
        // Old cards are destroyed before the list is cleared; Unity carries out Destroy at the end
        // of the frame.
        for (int achi = this.achievements.Count - 1; achi >= 0; achi--)
        {
            if (this.achievements[achi] != null && this.achievements[achi].gameObject != null)
            {
                GameObject.Destroy(this.achievements[achi].gameObject);
            }
        }
        this.achievements.Clear();

        GameObject achievementGO = Resources.Load<GameObject>("GUI/Prefabs/Achievement");
        // Advances only for kept achievements, so the indexes have no gaps.
        int achievementArrayID = 0;
        foreach (AchievementCore achi in allAchievements)
        {
            if (achi.IsUnimplemented)
            {
                continue; // Skip if not implemented
            }

            AchievementItem achievement = this.GetAchievementItem(achievementGO, achi);
            achievement.ArrayIndex = achievementArrayID;
            achievementArrayID++;

            this.achievements.Add(achievement);
        }

        if (this.achievements.Count > 0)
        {
            this.anyWidth = this.achievements[0].GetWidth;
            // The gap is counted once per card, including after the last one: with width 2 and 5
            // cards, total is 2 * 5 + 0.7 * 5 = 13.5.
            this.totalWidth = this.anyWidth * this.achievements.Count + SPACE_BETWEEN_ACHIEVEMENTS * this.achievements.Count;
        }
        else
        {
            this.anyWidth = this.totalWidth = 0;
        }

        // With a clip area of width 10 at x 0 and card width 2, the left limit is 5 - 1 + 0 = 4,
        // and with the total of 13.5 the right limit is -5 + 13.5 - 1 + 0 = 7.5.
        this.scrollManagerX.SetSoftScrollLimitLeft = this.scrollManagerX.GetShaderAreaWidth / 2 - this.anyWidth / 2 + this.scrollManagerX.GetShaderAreaX;
        this.scrollManagerX.SetSoftScrollLimitRight = -this.scrollManagerX.GetShaderAreaWidth / 2 +
                                                      this.totalWidth - (this.anyWidth / 2) + this.scrollManagerX.GetShaderAreaX;
        this.scrollManagerX.SetScrollToSoftLimitRight();

    }

    void Update()
    {
        // A drag with a nonzero delta cancels auto-scroll, so the user's input takes over.
        if (this.scrollManagerX.IsEvtSet && !this.scrollManagerX.IsDeltaXZero)
        {
            this.scrollTo = null;
        }

        // Scrolling is disabled during a collection sequence, so neither the easing nor the card
        // positions change then.
        if (this.scrollManagerX.IsDisabled)
        {
            return;
        }

        if (this.scrollTo != null)
        {
            // The timer is read before it is advanced, so the first frame is at the start value;
            // the change passed is the distance from scrollFrom to the target.
            this.scrollManagerX.Scroll = SpecialMath.EasingQuadOut(this.scrollTimer, this.scrollFrom, this.scrollTo.Value - this.scrollFrom, OUT_DURATION);

            this.scrollTimer += Time.deltaTime;
            if (this.scrollTimer >= OUT_DURATION)
            {
                // Snaps to the exact target once the duration has passed, then ends the
                // auto-scroll.
                this.scrollManagerX.Scroll = this.scrollTo.Value;
                this.scrollTo = null;
            }
        }

        if (this.scrollManagerX.IsScrollChanged)
        {
            for (int achi = 0; achi < this.achievements.Count; achi++)
            {
                // Card i sits at Scroll - i * (anyWidth + 0.7) - 0.35: with width 2 and Scroll
                // 8.45, card 3 is at 8.45 - 8.1 - 0.35 = 0, so higher indexes lie further left.
                this.achievements[achi].LocalX = this.scrollManagerX.Scroll - (achi * (this.anyWidth + SPACE_BETWEEN_ACHIEVEMENTS)) - 0.35f;
            }
        }

        if (this.scrollManagerX.IsClickBanChanged)
        {
            for (int achi = 0; achi < this.achievements.Count; achi++)
            {
                // Passes the scroll manager's click permission on to every collect button.
                this.achievements[achi].collectButton.SetClickAllowed = this.scrollManagerX.IsClickAllowed;
            }
        }
    }

    private AchievementItem GetAchievementItem(GameObject sourceAchievement, AchievementCore achievement)
    {
        GameObject obj = GameObject.Instantiate(sourceAchievement) as GameObject;
        obj.transform.parent = this.gameObject.transform;
        obj.transform.localScale = StaticDefinition.Vector3One;
        // The card starts at x 0 under this window, slightly below its centre; its x is set from
        // the scroll value in Update.
        obj.transform.localPosition = new Vector3(0, -0.32f, 0);

        AchievementItem item = obj.GetComponent<AchievementItem>();
        item.Achievement = achievement;

        // setup Effect
        SpecialMath.SetChildAndParentMaterials(obj, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X));

        return item;
    }

    public void UpdateAchievements(int? arrayIndex)
    {
        // Computed before the field is overwritten; two null indexes also count as the same.
        bool sameIndex = this.lastArrayIndex == arrayIndex;
        this.lastArrayIndex = arrayIndex;

        // lastArrayIndex has already been stored even when this returns early.
        if (WindowManager.CurrentWindow != WindowType.ACHIEVEMENT || Main.gameplayType != GameplayType.Village)
        { // Return on Homebase and not in this window already
            return;
        }

        if (arrayIndex != null)
        {
            this.isCollectionInProgress = true;
            // The index must be valid for this list, as ArrayIndex from RebuildAchievementList is.
            AchievementItem achiItem = this.achievements[arrayIndex.Value];

            // A repeat call for the same card skips the entrance animation but still adds another
            // frame effect and both delays.
            if (!sameIndex)
            {
                // cash effect easing
                achiItem.SetAnimationPosition(true);

                this.eventShield.gameObject.SetActive(true);
                this.eventShield.color = new Color(0f, 0f, 0f, 0f);
                // Update stops moving the cards while scrolling is disabled.
                this.scrollManagerX.Disable();

                this.lastItemPosition = achiItem.transform.localPosition;
                Vector3 inPosition = this.lastItemPosition;
                // Keeps y and z and moves the card to x 0, the centre of the window.
                inPosition.x = 0;

                // Removes any easing still running on the card without finishing it, so it cannot
                // fight the new scale and position easings.
                EasingManager.BatchProcessing(EasingManager.NoFinishJustRemove, EasingManager.ListEasingIDAffectingObject(achiItem.gameObject));
                // Fades the shield from transparent to opaque black over IN_DURATION.
                EasingManager.Add(SpecialMath.EasingLerp, new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, 1f), IN_DURATION, new[] { this.eventShield });

                EasingManager.Add(SpecialMath.EasingBounceOut,
                                  achiItem.gameObject,
                                  EasingManager.EasingTargetVector3.SCALE,
                                  new Vector3(1f, 1f, 1f),
                                  new Vector3(1.1f, 1.1f, 1f),
                                  IN_DURATION);
                EasingManager.Add(SpecialMath.EasingBounceOut,
                                  achiItem.gameObject,
                                  EasingManager.EasingTargetVector3.LOCAL_POSITION,
                                  this.lastItemPosition,
                                  inPosition,
                                  IN_DURATION);
            }

            this.allowClosingTap = false;
            achiItem.SetAnimationDisable(true);

            // Parented to the card so it moves and scales with it; tracked so OnWindowClose can
            // destroy it.
            GameObject frameFX = GameObject.Instantiate(ResourceManager.GetResource("FxPrefabs/AchievementFrame")) as GameObject;
            this.killThoseFX.Add(frameFX);
            frameFX.transform.parent = achiItem.transform;
            frameFX.transform.localPosition = StaticDefinition.Vector3Zero;
            frameFX.transform.localScale = StaticDefinition.Vector3One;

            // After 1.5 seconds the card is refreshed, its collider is turned off if it can no
            // longer be collected, and it pulses from scale 1.1 to 1.2 and back over 1.25 seconds.
            DelayDelegate.Add(1.5f,
                              delegate
                              {
                                  if (this.gameObject != null)
                                  {
                                      achiItem.UpdateAchivementItem();
                                      achiItem.SetAnimationDisable(true);

                                      if (!achiItem.CanBeCollected)
                                      {
                                          achiItem.collectButton.SetColliderEnable(false);
                                      }

                                      ulong easingID = EasingManager.Add(SpecialMath.EasingBounceOut,
                                                                         achiItem.gameObject,
                                                                         EasingManager.EasingTargetVector3.SCALE,
                                                                         new Vector3(1.1f, 1.1f, 1f),
                                                                         new Vector3(1.2f, 1.2f, 1f),
                                                                         0.25f);
                                      EasingManager.AddAfter(easingID,
                                                             SpecialMath.EasingLerp,
                                                             achiItem.gameObject,
                                                             EasingManager.EasingTargetVector3.SCALE,
                                                             new Vector3(1.2f, 1.2f, 1f),
                                                             new Vector3(1.1f, 1.1f, 1f),
                                                             1f);
                                  }
                              });

            // After 3 seconds the card is refreshed again and the closing tap is allowed.
            this.delayToKill = DelayDelegate.Add(3f,
                              delegate
                              {
                                  if (this.gameObject != null)
                                  {
                                      achiItem.UpdateAchivementItem();

                                      this.allowClosingTap = true;
                                  }
                              });

        }
        else
        {
            // Without an index, every card is refreshed and an auto-scroll target is chosen.
            for (int achi = this.achievements.Count - 1; achi >= 0; achi--)
            {
                this.achievements[achi].UpdateAchivementItem();
            }

            this.RefreshAutoScroll();
        }
    }

    void OnTapClosingShield()
    {
        // Clearing allowClosingTap at once makes further taps do nothing until the next
        // collection.
        if (this.allowClosingTap)
        {
            // in case it was early called, cancel the other delay
            DelayDelegate.Cancel(this.delayToKill);

            this.allowClosingTap = false;

            // lastArrayIndex is set here because allowClosingTap only becomes true after a
            // collection sequence stored an index.
            AchievementItem achiItem = this.achievements[this.lastArrayIndex.Value];


            // cash effect easing
            EasingManager.BatchProcessing(EasingManager.NoFinishJustRemove, EasingManager.ListEasingIDAffectingObject(achiItem.gameObject));

            ulong longestEasingID = 0;

            EasingManager.Add(SpecialMath.EasingLerp, new Color(0f, 0f, 0f, 1f), new Color(0f, 0f, 0f, 0f), OUT_DURATION, new[] { this.eventShield });
            EasingManager.Add(SpecialMath.EasingBounceOut,
                              achiItem.gameObject,
                              EasingManager.EasingTargetVector3.SCALE,
                              new Vector3(1.1f, 1.1f, 1f),
                              new Vector3(1f, 1f, 1f),
                              OUT_DURATION);
            // Same duration as the other two easings; its id chains the completion callback.
            longestEasingID = EasingManager.Add(SpecialMath.EasingBounceOut,
                                                achiItem.gameObject,
                                                EasingManager.EasingTargetVector3.LOCAL_POSITION,
                                                achiItem.transform.localPosition,
                                                this.lastItemPosition,
                                                OUT_DURATION);

            // The collider stays off during the return animation and is turned back on in the
            // callback.
            achiItem.collectButton.SetColliderEnable(false);
            EasingManager.AddAfter(longestEasingID,
                                   achiItem.gameObject,
                                   delegate
                                   {
                                       achiItem.collectButton.SetColliderEnable(true);
                                       achiItem.SetAnimationPosition(false);
                                       this.eventShield.gameObject.SetActive(false);
                                       this.scrollManagerX.Enable();
                                       // Runs before lastArrayIndex is cleared, so the search for
                                       // the next card starts at the one just collected.
                                       this.RefreshAutoScroll();

                                       this.lastArrayIndex = null;
                                       this.isCollectionInProgress = false;
                                   });

        }
    }

    private void RefreshAutoScroll()
    {
        // With no collected card the start is Count, so the rightward loop does not run and the
        // leftward loop picks the collectable card with the highest index.
        int i = this.lastArrayIndex != null ? this.lastArrayIndex.Value : this.achievements.Count;
        int? targetAchieve = null;

        // first try to scroll to the right
        for (int achi = i; achi < this.achievements.Count; achi++)
        {
            if (this.achievements[achi].CanBeCollected)
            {
                targetAchieve = achi;
                break;
            }
        }

        // if no one to be scrolled, move to the left
        if (targetAchieve == null)
        {
            for (int achi = i - 1; achi >= 0; achi--)
            {
                if (this.achievements[achi].CanBeCollected)
                {
                    targetAchieve = achi;
                    break;
                }
            }
        }

        if (targetAchieve == null)
        {
            this.scrollTo = null;
        }
        else
        {
            this.scrollManagerX.ResetForce();

            // The inverse of the LocalX formula in Update, putting the target card at x 0: card 3
            // with width 2 gives 3 * 2.7 + 0.35 = 8.45, which is then clamped to the soft limits.
            this.scrollTo = targetAchieve.Value * (this.anyWidth + SPACE_BETWEEN_ACHIEVEMENTS) + 0.35f;
            this.scrollTo = Mathf.Clamp(this.scrollTo.Value, this.scrollManagerX.GetSoftScrollLimitLeft, this.scrollManagerX.GetSoftScrollLimitRight);

            // Update eases from the current scroll to the target over OUT_DURATION, starting at
            // time 0.
            this.scrollFrom = this.scrollManagerX.Scroll;
            this.scrollTimer = 0;
        }
    }

}
