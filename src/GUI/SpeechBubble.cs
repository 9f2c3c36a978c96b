/*
 * Drives a two-sided speech bubble dialog through static calls. ShowHelper, AddBubble and
 * HideHelper queue BubbleData commands on the single instance that Initialize sets up, so
 * Initialize must run first. On each AutoUpdate the object stays active while commands are queued,
 * a helper is visible or the shield is on; the queue is then handed to the left or right
 * SpeechBubbleHelper and both helpers are updated by hand. Taps on the full-screen taptap button
 * reach both helpers only when both allow it; the skip button, turned on by AllowSkip, forwards a
 * skip to both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpeechBubble : MonoBehaviour, IAutoUpdatable
{
    static SpeechBubble instance;
    /// <summary>
    /// One queued command: msgType selects show, wait or hide, helper and requestedMaterial apply
    /// to show, and msg and action apply to a wait line.
    /// </summary>
    public class BubbleData
    {
        public string msg;
        public SimpleDelegate action;
        public bool leftSide = false;
        public string helper = null;
        public bool canBeConsumed = false;
        public MsgType msgType = MsgType.SHOW;
        public Material requestedMaterial = null;
    }
    List<BubbleData> messages;

    /// <summary>
    /// The static members use the instance set by Initialize, so calling them earlier throws
    /// NullReferenceException.
    /// </summary>
    public static ButtonScript Taptap { get { return instance.taptap; } }
    public static bool AllowUpdate { get; set; }

    public ButtonScript taptap;

    public SpeechBubbleHelper leftHelper;
    public SpeechBubbleHelper rightHelper;

    public ButtonScript skipDialog;

    bool lastActive = false;
    bool isShieldEnabled = false;

    public enum MsgType
    {
        SHOW,
        WAIT,
        HIDE
    }

    public void Initialize()
    {
        gameObject.SetActive(false);
        instance = this;
        messages = new List<BubbleData>();
        taptap.OnClickMethod = OnTap;

        skipDialog.OnClickMethod = OnSkip;
        skipDialog.gameObject.SetActive(false);

        leftHelper.Init();
        rightHelper.Init();

        AutoUpdater.Register(this);
    }
    void ConsumeMessages()
    {
        // Hands out commands in FIFO order. A WAIT on one side also queues an empty WAIT on the
        // other, so a left-side line gives the right helper a null-text WAIT at the same point and
        // both helpers stay in step.
        while (messages.Count > 0)
        {
            BubbleData data = messages[0];

            SpeechBubbleHelper side;
            SpeechBubbleHelper opposite;

            if (data.leftSide)
            {
                side = leftHelper;
                opposite = rightHelper;
            }
            else
            {
                side = rightHelper;
                opposite = leftHelper;
            }

            side.Queue(data);

            if (data.msgType == MsgType.WAIT)
            {
                SpeechBubbleHelper oppHelper = opposite;
                BubbleData waitData = new BubbleData() { msg = null, msgType = MsgType.WAIT };
                oppHelper.Queue(waitData);
            }

            messages.RemoveAt(0);
        }
    }

    public void AutoUpdate()
    {
        // An enabled shield keeps the object active even when nothing is queued or visible.
        bool shouldBeActive = messages.Count > 0 || leftHelper.IsVisible || rightHelper.IsVisible || instance.isShieldEnabled;
        gameObject.SetActive(shouldBeActive);

        // When the dialog turns inactive, the skip button is hidden, so the next dialog starts
        // without it until AllowSkip is called.
        if (lastActive && !gameObject.activeSelf)
        {
            skipDialog.gameObject.SetActive(false);
        }

        lastActive = shouldBeActive;

        if (shouldBeActive)
        {
            ConsumeMessages();
            leftHelper.ManualUpdate();
            rightHelper.ManualUpdate();
        }
    }

    private void OnTap()
    {
        // Commands queued before the tap are handed over first, so the tap also applies to them.
        if (leftHelper.AllowTap && rightHelper.AllowTap)
        {
            ConsumeMessages();

            leftHelper.OnTap();
            rightHelper.OnTap();
        }
    }

    private void OnSkip()
    {
        skipDialog.gameObject.SetActive(false);

        leftHelper.OnSkip();
        rightHelper.OnSkip();
    }

    public static void AllowSkip()
    {
        instance.skipDialog.gameObject.SetActive(true);
    }


    public static bool IsVisible
    {
        get { return instance != null && instance.gameObject.activeSelf; }
    }

    //====================
    //methods for dialog system
    public static void ForceHide()
    {
        instance.skipDialog.gameObject.SetActive(false);
        instance.leftHelper.ForceHide();
        instance.rightHelper.ForceHide();
        SetShieldActive(false);
    }

    public static void SetShieldActive(bool value)
    {
        instance.isShieldEnabled = value;
        instance.taptap.gameObject.SetActive(value);
    }

    public static void AlphaShield(float alpha)
    {
        instance.taptap.GetComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, alpha);
    }

    /// <summary>
    /// In the tutorial the shield is turned on, and darkness sets the shield's alpha. A null helper
    /// means Main.CHOOSEN_ONE, and when that names a HeroType and no material is given, the first
    /// hero of that type lends its skin material.
    /// </summary>
    public static void ShowHelper(string selectedHelper = null, bool showOnLeftSide = false, float darkness = 0.5f, Material customMaterial = null)
    {
        if (Tutorial.isTutorial)
        {
            SpeechBubble.SetShieldActive(true);
        }

        instance.taptap.GetComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, darkness);

        if (selectedHelper == null)
        {
            selectedHelper = Main.CHOOSEN_ONE;

            if (customMaterial == null && Enum.IsDefined(typeof(HeroType), Main.CHOOSEN_ONE))
            {
                Hero hero = HeroManager.FindFirstHeroOfType(Main.CHOOSEN_ONE.ToEnum<HeroType>());

                if (hero != null)
                {
                    customMaterial = BottleManager.DetectMaterial(hero.SkinMetaData, AutoClip.DISABLED);
                }
            }
        }

        instance.messages.Add(new BubbleData() { leftSide = showOnLeftSide, helper = selectedHelper, msgType=MsgType.SHOW, requestedMaterial = customMaterial });
    }

    public static void HideHelper(bool hideOnLeftSide = false)
    {
        instance.messages.Add(new BubbleData() { leftSide = hideOnLeftSide, msgType=MsgType.HIDE });
    }

    /// <summary>
    /// Queues a WAIT line on one side, carrying the text and the optional action to the helper.
    /// </summary>
    public static void AddBubble(string message, bool printOnLeftSide = false, SimpleDelegate action = null)
    {
        instance.messages.Add(new BubbleData() { action = action, msg = message, leftSide = printOnLeftSide, msgType=MsgType.WAIT });
    }
}
