/*
 * Counts down until a chest reward can be collected, shows the remaining seconds on a label, and
 * switches the chest button on once the countdown reaches zero. SetTimer takes milliseconds and
 * forces an immediate refresh. Update then subtracts frame time and lets Refresh re-check state on
 * new-second frames. Becoming active swaps the material and queues an animation, which plays only
 * after loading has finished and no window is open. It then starts a repeating timer that replays
 * the icon move every ANIM_CD seconds until a click collects the reward, disables the button and
 * stops the repeat.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class ChestRewardScript : ButtonScript
{

    /// <summary>
    /// Seconds between repeated icon wiggles after the first animation has played.
    /// </summary>
    private const float ANIM_CD = 4f;

    public TextBox label;
    public SpriteRenderer icon;

    private float timeLeft;
    /// <summary>
    /// Last state applied by SetActive, so label, material and enabled state are reapplied only on
    /// a change unless forced.
    /// </summary>
    private bool rewardActivated = false;
    private GameObject fx;
    /// <summary>
    /// Pending animation; None means nothing is queued. OnlyFX is chosen when the chest GUI icon is
    /// hidden, and OnlyMove is used for the repeats.
    /// </summary>
    private AnimationState anim = AnimationState.None;
    private enum AnimationState { None = 0, Full = 1, OnlyFX = 2, OnlyMove = 3 }
    /// <summary>
    /// Null means repeats are off; it is set to ANIM_CD after an animation plays and cleared on
    /// click.
    /// </summary>
    private float? animTimer;

    public override void Start()
    {
        OnClickMethod = () =>
        {
            GS_Events.RequestEvent(new SimpleDelegate(GS_Events.ChestRewardCollect));
            Disable();
            animTimer = null;
        };
    }

    public void SetTimer(long fullTime)
    {
        // Milliseconds to seconds, e.g. 90000 becomes 90, which passes the 60-second check and
        // schedules a notification 90 seconds out.
        timeLeft = fullTime / 1000f;
        if (timeLeft >= 60) //Push notifikacija je smislena za veze od minut ili vise
        {
            PushController.Instance.SceduleLocalNotification(Translate.Simple("Push.For.Chest"), (int)timeLeft);
        }
        // Forcing skips the new-second gate and the unchanged-state check, so label and material
        // are correct at once.
        Refresh(true);
    }

    private void Update()
    {
        timeLeft -= CoreScript.DynamicDelta;
        Refresh();
        if(anim != AnimationState.None)
        {
            // A queued animation waits here, with anim still set, until loading is done and no
            // window is shown.
            if (WindowManager.IsLoadingFinished && WindowManager.CurrentWindow == WindowType.NONE)
            {
                Animate();
                anim = AnimationState.None;
                animTimer = ANIM_CD;
            }
        }
        if (animTimer != null)
        {
            animTimer = animTimer - Time.deltaTime;
            // Replays count only while no full animation is pending.
            if(anim == AnimationState.None)
            {
                if(animTimer != null && animTimer <= 0)
                {
                    // OnlyMove makes Animate skip the effect and only wiggle the icon; anim is
                    // reset to None right after.
                    anim = AnimationState.OnlyMove;
                    Animate();
                    animTimer = ANIM_CD;
                    anim = AnimationState.None;
                }
            }
        }
    }

    private void Refresh(bool force = false)
    {
        if (CoreScript.NewSecondStarted || force)
        {
            if (timeLeft > 0)
            {
                SetActive(false, force);
                // Rounded up, so 0.2 seconds left still shows 1 rather than 0.
                label.SetText(SpecialMath.FormatShort(Mathf.CeilToInt(timeLeft)));
                label.RenderText();
            }
            else
            {
                SetActive(true, force);
            }
        }
    }

    private void SetActive(bool active, bool force)
    {
        if (rewardActivated != active || force)
        {
            rewardActivated = active;

            label.gameObject.SetActive(!active);
            if (rewardActivated)
            {
                OnActivate();
            }
            else
            {
                OnDeactivate();
            }
        }
    }

    private void OnActivate()
    {
        Enable();
        SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
        // Full plays the effect and moves the icon; OnlyFX plays only the effect when the chest
        // icon is not visible.
        anim = GUIIconManager.IsIconVisible(GUIIconManager.IconType.CHEST) ? AnimationState.Full : AnimationState.OnlyFX;
    }

    private void OnDeactivate()
    {
        Destroy(fx);
        Disable();
        SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
    }

    private void Animate()
    {
        if (anim != AnimationState.OnlyMove)
        {
            fx = Instantiate(ResourceManager.GetResource("FxPrefabs/ChestReward")) as GameObject;
            fx.transform.parent = this.transform;
            fx.transform.localPosition = new Vector3(-0.15f, 0.31f, 1);
            fx.transform.localScale = new Vector3(2, 1, 1);
        }
        if (anim == AnimationState.Full || anim == AnimationState.OnlyMove)
        {
            var target = icon.gameObject;
            Vector3 scale_1 = target.transform.localScale;
            // Ten percent larger in x and y, e.g. a scale of 1 becomes 1.1, with z kept.
            Vector3 scale_2 = new Vector3(scale_1.x * 1.1f, scale_1.y * 1.1f, scale_1.z);
            target.transform.localScale = scale_1;

            // Each AddAfter chains onto the returned id: grow over 0.3 s, then a descending shake
            // up to 12.5 degrees on z for 1 s, then shrink back over 0.2 s.
            ulong id = EasingManager.Add(SpecialMath.EasingQuadOut, target, EasingManager.EasingTargetVector3.SCALE, scale_1, scale_2, 0.3f);
            id = EasingManager.AddAfter(id, SpecialMath.EasingShakeDescending, target, EasingManager.EasingTargetVector3.ROTATION, StaticDefinition.Vector3Zero, new Vector3(0, 0, 12.5f), 1);
            EasingManager.AddAfter(id, SpecialMath.EasingLerp, target, EasingManager.EasingTargetVector3.SCALE, scale_2, scale_1, 0.2f);
        }
    }
}
