/*
 * Places a village oracle scene and walks an animated oracle in or out depending on whether an ad
 * can be watched. Awake positions the props, instantiates the oracle with a collider and button,
 * and shows either the might-requirement icon or the timer post. Once GameData.MaxMight reaches
 * MIGHT_REQ, Update queues walk-in or walk-out animation steps and advances that queue every
 * frame. Once per second it sets the post text to the reward prompt, the countdown, or
 * "unavailable". The oracle and the post both open the ad window.
 */
using System;
using System.Collections.Generic;
using CatlikeCoding.TextBox;
using UnityEngine;

public class MarketingOracle : MonoBehaviour
{
    public const int MIGHT_REQ = 750;
    /// <summary>
    /// The depth value passed to every walk step.
    /// </summary>
    private const float ORACLE_Z = 50;
    public string oraclePrefab;
    public float oracleScale;
    public Vector2[] oracleWalkPath;
    public GameObject fox, gate, grass, timerPost, mightIcon;
    public Vector3 foxPosition, gatePosition, grassPosition, timerPostPosition, mightShieldPosition;
    public TextBox timerPostText, mightInfo;
    public ButtonScript timerPostButton;

    Queue<AnimationSystem.AnimationStep> allSteps;
    UnitsAnimation oracleAnim;
    GameObject oracleObj;

    bool isVisible;
    /// <summary>
    /// Starts as null so that the first SetActive call always applies, whichever value it receives.
    /// </summary>
    bool? active = null;

    void Awake()
    {
        transform.localPosition = StaticDefinition.Vector3Zero;

        fox.transform.localPosition = foxPosition;
        gate.transform.localPosition = gatePosition;
        grass.transform.localPosition = grassPosition;
        timerPost.transform.localPosition = timerPostPosition;
        mightIcon.transform.localPosition = mightShieldPosition;

        allSteps = new Queue<AnimationSystem.AnimationStep>();

        oracleObj = Instantiate(Resources.Load<GameObject>(oraclePrefab)) as GameObject;
        oracleObj.transform.parent = transform;
        // The oracle starts far back on z, and its animation object is hidden until the walk-in
        // queue shows it.
        oracleObj.transform.localPosition = new Vector3(0, 0, 10000);
        oracleObj.transform.localScale = new Vector3(oracleScale, oracleScale, 1);

        var col = oracleObj.AddComponent<BoxCollider2D>();
        col.size = new Vector2(2, 2);
        col.offset = new Vector2(0, 0.4f);

        var btn = oracleObj.AddComponent<ButtonScript>();
        btn.onPressResize = 1;

        SimpleDelegate openAdWindow = () =>
        {
            WindowManager.OpenWindow(WindowType.AD, true);
        };
        // The same delegate is shared, so the oracle and the timer post behave the same when
        // clicked.
        btn.OnClickMethod = openAdWindow;
        timerPostButton.OnClickMethod = openAdWindow;

        oracleAnim = oracleObj.GetComponentInChildren<UnitsAnimation>();
        oracleAnim.LocalStart();
        oracleAnim.transform.parent.gameObject.SetActive(false);

        foreach (Transform child in oracleObj.transform)
        {
            if (child.gameObject.name.ToLower() == "unit_shadow")
            {
                // The shadow child's z is set to 60 and its x and y are kept.
                child.localPosition = new Vector3(child.localPosition.x, child.localPosition.y, 60);
            }
        }

        // oracle passive
        mightInfo.SetTextWithRender(MightPanelScript.GetMightTier(MIGHT_REQ).ToString());
        mightIcon.GetComponent<ButtonScript>().OnClickMethod = () =>
        {
            SpeechBubble.ShowHelper(null, true);
            SpeechBubble.AddBubble(Translate.Simple("VillageView.OracleInfo"));
            SpeechBubble.HideHelper();
        };
        // Before the might requirement is met, the might icon is shown and the timer post is
        // hidden.
        SetActive(GameData.MaxMight >= MIGHT_REQ);
    }

    void SetActive(bool active = true)
    {
        // State changes only on a transition, so repeated calls from Update do nothing.
        if (this.active != active)
        {
            this.active = active;
            mightIcon.SetActive(!active);
            timerPost.SetActive(active);
        }
    }

    void Update()
    {
        // Update only ever switches to the active state. Only Awake can leave the scene inactive.
        if (GameData.MaxMight < MIGHT_REQ)
        {
            return;
        }
        SetActive(true);
        // first walk in
        if (allSteps.Count == 0)
        {
            if (AdManager.CanWatchAd && !isVisible)
            {
                isVisible = true;
                allSteps.Enqueue(new AnimationSystem.AnimationStepExecute(() =>
                {
                    oracleAnim.transform.parent.gameObject.SetActive(true);
                    oracleAnim.CurrentAnimationDirection = AUnitsAnimation.Direction.FrontRight;
                }));
                // A path of N points gives N-1 segments. With three points, the oracle walks 0→1
                // and then 1→2.
                for (int i = 0; i < oracleWalkPath.Length - 1; i++)
                {
                    allSteps.Enqueue(new AnimationSystem.AnimationStepWalk(oracleObj, ORACLE_Z, oracleWalkPath[i],
                        oracleWalkPath[i + 1]));
                }
            }
            else if (!AdManager.CanWatchAd && isVisible)
            {
                isVisible = false;
                allSteps.Enqueue(new AnimationSystem.AnimationStepExecute(() =>
                {
                    oracleAnim.CurrentAnimationDirection = AUnitsAnimation.Direction.TopLeft;
                }));
                // The walk-out replays the path backwards (2→1 and then 1→0 for three points), and
                // afterwards the oracle is hidden again.
                for (int i = oracleWalkPath.Length - 1; i > 0; i--)
                {
                    allSteps.Enqueue(new AnimationSystem.AnimationStepWalk(oracleObj, ORACLE_Z, oracleWalkPath[i],
                        oracleWalkPath[i - 1]));
                }
                allSteps.Enqueue(new AnimationSystem.AnimationStepExecute(() =>
                {
                    oracleAnim.transform.parent.gameObject.SetActive(false);
                }));
            }
        }

        // The queue is advanced every frame, whether or not steps were added this frame.
        AnimationSystem.AnimationSystemHelper.Update(allSteps, oracleAnim);

        if (CoreScript.NewSecondStarted)
        {
            // A claimable reward takes priority over the countdown.
            if (AdManager.CanWatchAd || AdManager.GotPendingReward)
            {
                timerPostText.SetText(Translate.Simple("AdLottery.GetRewards"));
            }
            else if (AdManager.Timer > 0)
            {
                // The countdown is rounded up, so 4.2 seconds shows as 5.
                timerPostText.SetText(SpecialMath.Format(Mathf.CeilToInt(AdManager.Timer)));
            }
            else
            {
                timerPostText.SetText(Translate.Simple("AdLottery.Unavailable"));
            }
            timerPostText.RenderText();
        }
    }

    public Vector2 GetLastPosition()
    {
        // The path must not be empty, or this indexing throws.
        return oracleWalkPath[oracleWalkPath.Length - 1];
    }
}
