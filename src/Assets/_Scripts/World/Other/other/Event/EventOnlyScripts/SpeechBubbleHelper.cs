using System.Collections.Generic;
using UnityEngine;

public class SpeechBubbleHelper : MonoBehaviour
{
    //* The following is the helper avatar and bubble, whose attributes we will be animating
    public SpriteRenderer helper;
    public SpriteRenderer[] bubble;

    //* The following are used to move and scale the helper avatar and speech bubble
    public ScreenSnappingScript positioning;

    //* The following are used to animate the helper and the speech bubble
    private float animProgress;

    //* List of messages Queued to be displayed
    private List<SpeechBubble.BubbleData> messages;

    //* Queue of update methods to be used. Each update represents one animation frame
    private Queue<MagicalUpdate> updates;

    //* Internal variables not accessible to other classes
    private bool isBubbleVisible;
    private bool resetProgress;
    private string currentHelper;
    private bool isWaitingForTap;

    public bool isRight;
    public Transform snapPoint;
    public DynamicBubble dynamicBubble;
    private ManagedAtlas.AtlasName? lastAtlasName;

    //* Stub class to store helper details
    public class HelperData
    {
        public string managedAtlasKey;
        public string helper;
        public Vector2 avatarOffset;
        public Vector2 bubbleOffset;
        public bool isFacingRight;
    }

    //* Wrapper class to store information for what the current update cycle is
    private class MagicalUpdate
    {
        public SimpleDelegate update;               //* The update method to use
        public SimpleDelegate customAction;         //* Custom Method to execute upon completion of this animation (Typically used for WAIT when dealing with mission events and other bubble types)

        //* Below are extra data stored that are pertinent to certain updates
        public string message;
        public string helper;
        public bool partialBubbleHide;
        public bool autoTap;
        public Material requestedMaterial;

        public MagicalUpdate()
        {
        }
    }

    //* The actual text/message showing in the bubble. Also handles resizing the bubble to the correct
    //* bounds etc.
    private string Text
    {
        set
        {
            // Scale is forced to 1 while the text changes and the bubble re-snaps, then the
            // animated scale is restored, so a text change never disturbs an in-progress grow or
            // shrink.
            Vector3 startingScale = dynamicBubble.scalingRoot.transform.localScale;
            dynamicBubble.scalingRoot.transform.localScale = new Vector3(1f, 1f, 1f);
            dynamicBubble.Text = value;
            SnapBubble();
            dynamicBubble.scalingRoot.transform.localScale = startingScale;
        }
    }

    //* Initialize the message queue
    public void Init()
    {
        messages = new List<SpeechBubble.BubbleData>();
        ForceHide();
    }

    //* Snaps the bubble to the correct location with regards to the helper avatar and the snapping point
    private void SnapBubble()
    {
        // Half the bubble size is added so its near corner sits on the snap point, mirrored to the
        // left when isRight. For example, size (4, 2) with isRight gives (-2, 1); adding
        // bubbleOffset (0.5, -0.2) gives (-1.5, 0.8).
        Vector2 localPosToAdd = new Vector2(dynamicBubble.GetSize().x / 2f * (isRight ? -1 : 1),
            dynamicBubble.GetSize().y / 2f);

        Vector2 avatarPosOffset = Vector2.zero;
        if (currentHelper != null)
        {
            HelperData data = GetHelperData(currentHelper);
            avatarPosOffset = data.avatarOffset + data.bubbleOffset;
        }

        dynamicBubble.transform.localPosition = new Vector3(snapPoint.localPosition.x + localPosToAdd.x + avatarPosOffset.x,
            snapPoint.localPosition.y + localPosToAdd.y + avatarPosOffset.y,
            0f);
    }

    //* Used to instantly hide and reset everything
    public void ForceHide()
    {
        Text = string.Empty;
        dynamicBubble.scalingRoot.transform.localScale = new Vector3(0f, 0f, 1f);
        positioning.PointYTranslation = -50f;
        animProgress = 0f;
        messages = new List<SpeechBubble.BubbleData>();
        updates = new Queue<MagicalUpdate>();
        isBubbleVisible = false;
        resetProgress = true;
        currentHelper = null;
        isWaitingForTap = false;
    }

    //* Used by all the show/hide/wait busy tasks
    //* This will halt displaying new messages until this wait time is finished
    private void WaitForTap()
    {
        if (resetProgress)
        {
            resetProgress = false;
            // With autoTap set, progress starts at 1, so this wait ends on the frame it begins.
            if (updates.Peek().autoTap)
                animProgress = 1f;
            else
                animProgress = 0f;
            isWaitingForTap = true;
        }

        // Nothing here advances animProgress; only OnTap or autoTap brings it to 1. The custom
        // action runs before the dequeue, so it sees this update still at the head.
        if (animProgress >= 1f)
        {
            if (updates.Peek().customAction != null)
            {
                updates.Peek().customAction();
            }
            isWaitingForTap = false;
            animProgress = 0f;
            resetProgress = true;
            updates.Dequeue();
        }
    }

    /// <summary>
    /// The same key serves as the atlas key and the sprite name, and the offsets are the same for
    /// every helper.
    /// </summary>
    private HelperData GetHelperData(string helperKey)
    {
        return new HelperData
        {
            managedAtlasKey = helperKey,
            helper = helperKey,
            avatarOffset = Vector2.zero,
            bubbleOffset = new Vector2(0.5f, -0.2f),
            isFacingRight = IsAvatarFacingRight(helperKey)
        };
    }

    /// <summary>
    /// Any key not listed is treated as facing left.
    /// </summary>
    private bool IsAvatarFacingRight(string helperKey)
    {
        switch(helperKey)
        {
            case "DARKANGEL":
            case "DELLING":
            case "DOMINATOR":
            case "EXECUTOR":
            case "FIREARCHER":
            case "HEL":
            case "LOKI":
            case "MAGNI":
            case "RAGNAR":
            case "UNDEAD":
            case "URD":
            case "VIKING":
            case "THIEF":
            case "DESTROYER":
                return true;
            default:
                return false;
        }
    }

    //* Used by the WAIT method, this shows the avatar
    private void UpdateHelperIn()
    {
        if (resetProgress)
        {
            resetProgress = false;
            animProgress = 0f;

            //* If the helper master material hasn't been set, set it to the default
            Material tempMat = updates.Peek().requestedMaterial;
            if (tempMat == null)
            {
                tempMat = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
            }

            HelperData data = GetHelperData(updates.Peek().helper);

            // The helper key must match an AtlasName member name for this conversion.
            ManagedAtlas.AtlasName atlasName = SpecialMath.ToEnum<ManagedAtlas.AtlasName>(data.managedAtlasKey);

            // The previous helper's atlas is unbound before the new one is bound, so only one
            // helper atlas stays bound through this class.
            if (lastAtlasName.HasValue)
            {
                ManagedAtlas.UnbindSprite(lastAtlasName.Value, helper, true, 0.5f);
            }

            helper.sprite = null;
            helper.sharedMaterial = tempMat;
            ManagedAtlas.LoadAtlas(atlasName);
            ManagedAtlas.BindSprite(atlasName, data.managedAtlasKey, helper, null);
            lastAtlasName = atlasName;

            // Positive X scale on the right side, negated for avatars drawn facing right. For
            // example, isRight with a right-facing avatar gives -1, which mirrors it.
            int helperDirection = isRight ? 1 : -1;
            float scaleDirection = isRight ? 1f : -1f;
            if (data.isFacingRight)
            {
                scaleDirection *= -1;
            }

            // Shifts the avatar half its width away from the snap side and half its height up.
            // This needs BindSprite to have set the sprite already.
            helper.transform.localPosition = new Vector3(data.avatarOffset.x - helper.sprite.bounds.size.x / 2f * helperDirection,
                data.avatarOffset.y + helper.sprite.bounds.size.y / 2f,
                helper.transform.localPosition.z);

            helper.transform.localScale = new Vector3(scaleDirection, 1f, 1f);
            currentHelper = updates.Peek().helper;
            // The bubble is collapsed while the new avatar slides in, and only a later
            // UpdateBubbleIn grows it.
            dynamicBubble.scalingRoot.transform.localScale = new Vector3(0f, 0f, 1f);
        }

        animProgress += Time.deltaTime;
        // The slide lasts 0.5 s. Clamping makes the last frame land exactly on 0.5, so the slide
        // ends at -height + height = 0.
        animProgress = Mathf.Clamp(animProgress, 0f, 0.5f);
        positioning.PointYTranslation = SpecialMath.EasingQuadOut(animProgress, 
            -helper.sprite.bounds.size.y, 
            helper.sprite.bounds.size.y, 
            0.5f);

        if (animProgress >= 0.5f)
        {
            animProgress = 0f;
            resetProgress = true;
            updates.Dequeue();
        }
    }

    //* Used by the WAIT method, this hides the avatar
    private void UpdateHelperOut()
    {
        if (resetProgress)
        {
            resetProgress = false;
            // Runs the same 0.5 s slide backwards, from 0.5 down to 0.
            animProgress = 0.5f;
        }

        animProgress -= Time.deltaTime;
        animProgress = Mathf.Clamp(animProgress, 0f, 0.5f);
        positioning.PointYTranslation = SpecialMath.EasingQuadIn(animProgress,
            -helper.sprite.bounds.size.y,
            helper.sprite.bounds.size.y,
            0.5f);

        if (animProgress <= 0f)
        {
            currentHelper = null;
            resetProgress = true;
            updates.Dequeue();
            // Parks the avatar at the same offset that ForceHide uses once the slide has finished.
            positioning.PointYTranslation = -50f;
            if (lastAtlasName.HasValue)
            {
                ManagedAtlas.UnbindSprite(lastAtlasName.Value, helper, true, 0.5f);
                lastAtlasName = null;
            }
        }
    }

    //* Used by the WAIT Method, this shows the bubble with the new message
    private void UpdateBubbleIn()
    {
        if (resetProgress)
        {
            resetProgress = false;
            // The text is set before the grow starts, so the bubble is sized for the new message.
            Text = updates.Peek().message;
            animProgress = 0f;
        }

        animProgress += Time.deltaTime;
        animProgress = Mathf.Clamp(animProgress, 0f, 0.5f);
        float t = SpecialMath.EasingQuadOut(animProgress, 0f, 1f, 0.5f);
        // With partialBubbleHide, Y scale starts from 0.05 instead of 0. At t = 0.5, X is 0.825
        // and Y is 0.525 rather than 0.5.
        float ySc = updates.Peek().partialBubbleHide ? t * 0.95f + 0.05f : t;
        dynamicBubble.scalingRoot.transform.localScale = new Vector3(t * 0.35f + 0.65f, ySc, 1f);

        if (animProgress >= 0.5f)
        {
            isBubbleVisible = true;
            resetProgress = true;
            updates.Dequeue();
        }
    }

    //* Used by the WAIT method, this hides the current bubble
    private void UpdateBubbleOut()
    {
        if (resetProgress)
        {
            resetProgress = false;
            // The hide lasts 0.2 s, faster than the 0.5 s show.
            animProgress = 0.2f;
        }

        animProgress -= Time.deltaTime;
        animProgress = Mathf.Clamp(animProgress, 0f, 0.2f);
        float t = SpecialMath.EasingQuadIn(animProgress, 0f, 1f, 0.2f);
        // With partialBubbleHide, the bubble shrinks to a 0.05 sliver rather than vanishing,
        // because another message follows straight away.
        float ySc = updates.Peek().partialBubbleHide ? t * 0.95f + 0.05f : t;
        dynamicBubble.scalingRoot.transform.localScale = new Vector3(t * 0.35f + 0.65f, ySc, 1f);

        if (animProgress <= 0f)
        {
            isBubbleVisible = false;
            animProgress = 1f;
            resetProgress = true;
            updates.Dequeue();
        }
    }


    //* Main work horse for the animations
    //* Should contain the main code for updating existing queued messages
    public void ManualUpdate()
    {
        // Only the head update runs each frame. A message is turned into updates only when the
        // queue is empty, so at most one message is expanded per frame.
        if (IsAnimating())
        {
            updates.Peek().update();
        }
        else if (messages.Count > 0)
        {
            switch (messages[0].msgType)
            {
                case SpeechBubble.MsgType.SHOW:
                    if (isBubbleVisible)
                    {
                        updates.Enqueue(new MagicalUpdate
                        {
                            update = UpdateBubbleOut
                        });
                    }
                    //* If another avatar is currently showing off, hide that avatar first
                    if (currentHelper != null && currentHelper != messages[0].helper)
                    {
                        updates.Enqueue(new MagicalUpdate
                        {
                            update = UpdateHelperOut
                        });
                    }
                    // Queued even when the same helper is already shown, so the avatar is rebound
                    // and slides in again.
                    updates.Enqueue(new MagicalUpdate
                    {
                        update = UpdateHelperIn,
                        helper = messages[0].helper,
                        requestedMaterial = messages[0].requestedMaterial
                    });
                    break;
                case SpeechBubble.MsgType.HIDE:
                    if (isBubbleVisible)
                    {
                        updates.Enqueue(new MagicalUpdate
                        {
                            update = UpdateBubbleOut
                        });
                    }
                    // Queued whether or not a helper is currently shown.
                    updates.Enqueue(new MagicalUpdate
                    {
                        update = UpdateHelperOut
                    });
                    break;
                case SpeechBubble.MsgType.WAIT:
                    // Visibility is read once here, since it decides both the partial hide and the
                    // partial show below.
                    bool _isBubbleVisible = isBubbleVisible;
                    bool msgIsNotNull = messages[0].msg != null;
                    if (_isBubbleVisible)
                    {
                        updates.Enqueue(new MagicalUpdate
                        {
                            update = UpdateBubbleOut,
                            partialBubbleHide = msgIsNotNull
                        });
                    }
                    if (msgIsNotNull)
                    {
                        updates.Enqueue(new MagicalUpdate
                        {
                            update = UpdateBubbleIn,
                            message = messages[0].msg,
                            partialBubbleHide = _isBubbleVisible
                        });
                    }
                    //this deals with mission events (this is where mission progress is updated)
                    updates.Enqueue(new MagicalUpdate
                    {
                        update = WaitForTap,
                        customAction = messages[0].action
                    });
                    break;
            }
            // The message is removed only after its updates are queued, so messages stay in order.
            messages.RemoveAt(0);
        }
    }

    public bool IsAnimating()
    {
        return updates.Count > 0;
    }

    public bool IsVisible
    {
        get
        {
            // Stays true after the queue drains while a helper remains on screen.
            return currentHelper != null || IsAnimating();
        }
    }

    public void Queue(SpeechBubble.BubbleData data)
    {
        messages.Add(data);
    }

    public void OnTap()
    {
        if (isWaitingForTap)
        {
            animProgress = 1f;
        }
    }

    /// <summary>
    /// Skip keeps the current update and replaces everything after it with a teardown. The later
    /// custom actions are kept so mission progress is not lost.
    /// </summary>
    public void OnSkip()
    {
        if (updates.Count == 0)
        {
            return;
        }

        MagicalUpdate currentUpdate = updates.Peek();
        MagicalUpdate[] arrayRepresentation = updates.ToArray();
        // Only takes effect if the head is a WaitForTap that has not started yet. OnTap below
        // covers a wait already in progress.
        currentUpdate.autoTap = true;

        List<SimpleDelegate> remainingCustomActions = new List<SimpleDelegate>();
        // Index 0 is the current update. Its own action still runs when that update completes.
        for (int i = 1; i < arrayRepresentation.Length; ++i)
        {
            if (arrayRepresentation[i].customAction != null)
            {
                remainingCustomActions.Add(arrayRepresentation[i].customAction);
            }
        }
        foreach (SpeechBubble.BubbleData data in messages)
        {
            if (data.action != null)
            {
                remainingCustomActions.Add(data.action);
            }
        }

        //* Clear out everything
        updates.Clear();
        messages.Clear();

        //* And then queue in new updates
        updates.Enqueue(currentUpdate);
        // If the head is a wait in progress, this lets it finish on the next frame.
        OnTap();

        // Compares delegates by method and target, which match this instance's own update methods.
        if (currentUpdate.update == UpdateBubbleOut || currentUpdate.update == UpdateHelperIn)
        {
            updates.Enqueue(new MagicalUpdate { update = UpdateHelperOut });
        }
        else if (currentUpdate.update == UpdateBubbleIn)
        {
            updates.Enqueue(new MagicalUpdate { update = UpdateBubbleOut });
            updates.Enqueue(new MagicalUpdate { update = UpdateHelperOut });
        }
        else if (currentUpdate.update == WaitForTap)
        {
            // After a wait, only what is actually shown needs hiding.
            if (isBubbleVisible)
            {
                updates.Enqueue(new MagicalUpdate { update = UpdateBubbleOut });
            }
            if (currentHelper != null)
            {
                updates.Enqueue(new MagicalUpdate { update = UpdateHelperOut });
            }
        }

        //* Immediately call this custom method to allow MissionManager to progress immediately
        MagicalUpdate skipUpdate = new MagicalUpdate
        {
            customAction = () =>
            {
                foreach(SimpleDelegate customAction in remainingCustomActions)
                {
                    customAction.Invoke();
                }
            }
        };
        // Runs the collected actions in queue order, then message order, all in one frame, and
        // then removes itself.
        skipUpdate.update = () =>
        {
            skipUpdate.customAction();

            updates.Dequeue();
        };
        updates.Enqueue(skipUpdate);
    }

    public bool AllowTap
    {
        get
        {
            return isWaitingForTap;
        }
    }
}
