/*
 * Drives a crafting NPC from the shared game data. It toggles between idle and active depending on
 * whether any crafter still has time left. It shows one box per finished crafter, dropping each in
 * or removing it with staggered delays. It also tracks the daily reward flag and its indicator,
 * and opens the crafting window on a button click.
 */
using UnityEngine;

public class CrafterNPCAnimation : NPCAnimation
{
    public GameObject[] boxes;

    public ButtonScript button;
    public GameObject dailyIndicator;
    public ParticleSystem highlightParticle;

    /// <summary>
    /// Rest transforms of each box, captured once in OnStart and reused to reset or animate the
    /// boxes.
    /// </summary>
    private Vector3[] initialPos;
    private Vector3[] initialScale;
    private Vector3[] initialRotation;

    /// <summary>
    /// Number of boxes currently shown; it changes only when RefreshBoxes runs.
    /// </summary>
    private int lastBoxCount;
    private int lastMaxCrafters;

    protected override void OnStart()
    {
        initialPos = new Vector3[boxes.Length];
        initialScale = new Vector3[boxes.Length];
        initialRotation = new Vector3[boxes.Length];

        // Boxes start hidden, so the first UpdateState shows every already-finished crafter
        // through RefreshBoxes.
        for (int i = 0; i < boxes.Length; i++)
        {
            var box = boxes[i];
            box.SetActive(false);

            initialPos[i] = box.transform.localPosition;
            initialScale[i] = box.transform.localScale;
            initialRotation[i] = box.transform.localRotation.eulerAngles;
        }

        button.OnClickMethod = OnClickButton;

        SetDailyCollected(GameData.IsCrafterDailyCollected.Value);
    }

    public void SetDailyCollected(bool value)
    {
        GameData.IsCrafterDailyCollected = value;

        // Shows the indicator only while the reward is uncollected and at least one crafter
        // exists.
        dailyIndicator.SetActive(!GameData.IsCrafterDailyCollected.Value && GameData.MaxCrafters > 0);
        lastMaxCrafters = GameData.MaxCrafters;
    }

    private void OnClickButton()
    {
        WindowManager.OpenWindow(WindowType.ITEM_CRAFTING, true);
    }

    public void TryCollectDaily()
    {
        // The flag is set true before the request returns, so a second call made meanwhile does
        // nothing.
        if (!GameData.IsCrafterDailyCollected.Value)
        {
            highlightParticle.gameObject.SetActive(true);
            // EmissionModule is a handle onto the particle system, so disabling it inside the
            // callback stops the same emitter.
            var particleEmission = highlightParticle.emission;
            particleEmission.enabled = true;

            GameData.IsCrafterDailyCollected = true;

            GS_Events.RequestEvent(GS_Events.CrafterReward, (SimpleDelegate)delegate()
            {
                SetDailyCollected(true);
                particleEmission.enabled = false;
            }, new Vector3(0, 0, -22.5f));
        }
    }

    protected override void UpdateState()
    {
        // Recomputes the indicator only when the crafter count changes, not every frame.
        if (lastMaxCrafters != GameData.MaxCrafters)
        {
            dailyIndicator.SetActive(!GameData.IsCrafterDailyCollected.Value && GameData.MaxCrafters > 1);
            lastMaxCrafters = GameData.MaxCrafters;
        }

        bool crafting = false;
        int numFinishedCrafting = 0;

        foreach (var crafter in GameData.CraftingArray)
        {
            if (crafter.TimeLeft > 0) crafting = true;
            else numFinishedCrafting++;
        }

        // Only IDLE and ACTIVE are switched here; any other state is left alone.
        if (crafting)
        {
            if (CurrentState == NPCState.IDLE)
                CurrentState = NPCState.ACTIVE;
        }
        else
        {
            if (CurrentState == NPCState.ACTIVE)
                CurrentState = NPCState.IDLE;
        }

        // The boxes wait while any window is open, then animate the whole difference at once when
        // the windows close.
        if (lastBoxCount != numFinishedCrafting && WindowManager.CurrentWindow == WindowType.NONE)
        {
            RefreshBoxes(lastBoxCount, numFinishedCrafting);
            lastBoxCount = numFinishedCrafting;
        }
    }

    /// <summary>
    /// Both counts must stay within boxes.Length, because each is used as an index into boxes and
    /// the stored transforms.
    /// </summary>
    private void RefreshBoxes(int lastCount, int currCount)
    {
        // Removal goes from the highest box downward. For example, going from 3 to 1 hides box 2
        // after 0.5 s and box 1 after 0.75 s.
        if (lastCount > currCount)
        {
            int j = 0;
            var fx = ResourceManager.GetResource("FxPrefabs/CraftingCollect");

            for (int i = lastCount - 1; i >= currCount; i--)
            {
                var tar = boxes[i];
                var rot = initialRotation[i];
                var scale = initialScale[i];
                var initPos = initialPos[i];

                // The values are copied into locals first so each delayed closure keeps its own
                // box and transform.
                DelayDelegate.Add(0.5f + 0.25f * j, delegate
                {
                    // Checked again when the delay fires, because the box may have been destroyed
                    // during the wait.
                    if (tar != null)
                    {
                        tar.SetActive(false);
                        tar.transform.localPosition = initPos;
                        tar.transform.localScale = scale;
                        tar.transform.localRotation = Quaternion.Euler(rot);

                        // Running easings are dropped before the reset so they cannot move the box
                        // again.
                        EasingManager.BatchProcessing(EasingManager.NoFinishJustRemove, EasingManager.ListEasingIDAffectingObject(tar));

                        var f = (GameObject) GameObject.Instantiate(fx);
                        f.transform.position = tar.transform.position;
                    }
                });

                j++;
            }
        }
        else
        {
            int j = 0;

            // Boxes appear in rising index order. For example, going from 1 to 3 shows box 1 at
            // 0.5 s and box 2 at 0.75 s.
            for (int i = lastCount; i < currCount; i++)
            {
                var tar = boxes[i];

                var tarPos = initialPos[i];
                // Each box starts one unit above its rest spot with zero x/y scale. It bounces
                // down over 1 s and grows to its rest scale over 0.3 s.
                var pos = new Vector3(tarPos.x, tarPos.y + 1, tarPos.z);

                var lScale = new Vector3(0, 0, 1);

                var initRot = initialRotation[i];
                var inScale = initialScale[i];

                DelayDelegate.Add(0.5f + 0.25f * j, delegate
                {
                    if (tar != null)
                    {
                        tar.SetActive(true);
                        tar.transform.localPosition = pos;
                        tar.transform.localScale = lScale;
                        tar.transform.localRotation = Quaternion.Euler(initRot);

                        EasingManager.BatchProcessing(EasingManager.NoFinishJustRemove, EasingManager.ListEasingIDAffectingObject(tar));
                        EasingManager.Add(SpecialMath.EasingBounceOut, tar, EasingManager.EasingTargetVector3.LOCAL_POSITION, pos, tarPos, 1);
                        EasingManager.Add(SpecialMath.EasingQuadIn, tar, EasingManager.EasingTargetVector3.SCALE, lScale, inScale, 0.3f);
                    }
                });

                j++;
            }
        }
    }
}
