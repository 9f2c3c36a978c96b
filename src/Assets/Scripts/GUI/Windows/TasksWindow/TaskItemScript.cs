/*
 * Renders one task as an entry in the tasks list and switches its title, buttons, reward preview,
 * materials and effects by the task's state: locked, timer, active or done. RefreshBindings
 * rebuilds the whole entry from Source. Update only redraws the countdown, once per new second,
 * while the task is on a timer. The collect button passes the task and this item to
 * TasksManager.Collect. OnCollect marks the task as collecting, locks the button, swaps the idle
 * completion effect for a burst effect held by the window, and then notifies the window.
 * OnWindowClose removes the idle effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TaskItemScript : GUIBinder<TasksManager.AbstractTask>
{
    /// <summary>
    /// Looping completion effect for a done task. The null check before spawning keeps repeated
    /// refreshes from stacking copies; a destroyed instance also compares equal to null under
    /// Unity's object equality.
    /// </summary>
    GameObject fxComplete = null;

    public ButtonScript mightInfo;

    public TextBoxWidthScript TaskName;
    public TextBoxWidthScript lbCollect;
    public TextBoxWidthScript lbSkipCD;

    public TextBoxWidthScript lbSelect;
    public TextBoxWidthScript lbRewards;
    public TextBoxWidthScript lbLevel;
    public ProgressBarShaderScript prSlotLockTime;
    public CatlikeCoding.TextBox.TextBox tbSlotLockTime;
    public CatlikeCoding.TextBox.TextBox lbRequiredMight;

    public TaskCategory TaskCategory;

    public GameObject goCategory;
    public GUIItemsContainer listRewards;
    public GameObject goRewards;

    public ButtonScript btSelect;
    public ButtonScript btCollectButton;
    public ButtonScript btSkipCD;

    public GameObject goMoreRewards;
    public GameObject mightIcon;
    public TextBoxWidthScript lbMoreRewards;

    public AutoPanel Background;
    public GameObject goTitleBar;

    public void Awake()
    {
        btSelect.OnClickMethod = btSelect_Click;
        btCollectButton.OnClickMethod = btCollectButton_Click;
        btSkipCD.OnClickMethod = btSkipCD_Click;

        lbCollect.SetText(Translate.Simple("TasksWindow.Collect"));
        lbSkipCD.SetText(Translate.Simple("TasksWindow.Skip"));

        lbSelect.SetText(Translate.Simple("TasksWindow.Select"));
        lbRewards.SetText(Translate.Simple("TasksWindow.Rewards"));
        lbMoreRewards.SetText(Translate.Simple("TasksWindow.More"));

        // Puts the might icon just right of the level label: half the label width, plus half the
        // icon width, plus a 0.1 gap. For example, a 1.0-wide label and a 0.4-wide icon give x =
        // 0.5 + 0.2 + 0.1 = 0.8, with y and z unchanged.
        float lvlWidth = SpecialMath.FindTextBoxRenderer(lbLevel.TextBox, "main").bounds.size.x;
        float mightWIdth = mightIcon.GetComponentInChildren<SpriteRenderer>().bounds.size.x;
        Vector3 originalPos = mightIcon.transform.localPosition;
        mightIcon.transform.localPosition = new Vector3(lvlWidth / 2 + mightWIdth / 2 + 0.1f, originalPos.y, originalPos.z);
    }

    public void Update()
    {
        // Throttled to one redraw per second through CoreScript.NewSecondStarted rather than one
        // per frame.
        if (Source.status == TasksManager.TaskState.TIMER && CoreScript.NewSecondStarted)
            RefreshProgress();
    }

    public override void RefreshBindings()
    {
        // Clears any percent left from an earlier binding before the state decides whether the bar
        // is shown.
        prSlotLockTime.Percent = 0;
        string title = "<near>" + Translate.Simple(Source.taskID + ".Title", true);

        if (Source.status == TasksManager.TaskState.LOCKED)
        {
            title = Translate.Simple("TasksWindow.Locked");
            mightIcon.gameObject.SetActive(true);
            // Casts Source to Task, so a locked source of another AbstractTask type would throw
            // InvalidCastException.
            lbRequiredMight.SetTextWithRender(MightPanelScript.GetMightTier(((TasksManager.Task)Source).mightToUnlock) + "");
            lbLevel.SetText(Translate.Simple("AttackWindow.LevelLabel"));
        }
        else
            mightIcon.gameObject.SetActive(false);

        if (Source.status == TasksManager.TaskState.TIMER)
        {
            title = Translate.Simple("TasksWindow.Timer");
            goCategory.SetActive(false);
            ShowProgress();
            RefreshProgress();
        }
        else
        {
            HideProgress();
            // Daily tasks show no category and are never cast to Task here.
            goCategory.SetActive(!Source.isDaily);
            if (!Source.isDaily)
                TaskCategory.SetBindingSource(((TasksManager.Task)Source).category);
        }

        // Hides all three buttons, then shows at most one: collect for DONE, skip for TIMER,
        // select for any other state except LOCKED. A locked task shows none.
        btSelect.gameObject.SetActive(false);
        btCollectButton.gameObject.SetActive(false);
        btSkipCD.gameObject.SetActive(false);

        if (Source.status != TasksManager.TaskState.DONE)
            Destroy(fxComplete);

        if (Source.status == TasksManager.TaskState.DONE)
        {
            btCollectButton.gameObject.SetActive(true);
            // No effect is spawned while collection is in progress, so a refresh during collecting
            // does not bring the glow back.
            if (fxComplete == null && !Source.collecting)
            {
                fxComplete = Instantiate(ResourceManager.GetResource(Source.isDaily ? "FxPrefabs/task_complete_daily" : "FxPrefabs/task_complete"));
                fxComplete.transform.parent = this.transform;
                fxComplete.transform.localPosition = new Vector3(0, 0, -1.2f);
            }
        }
        else if (Source.status == TasksManager.TaskState.TIMER)
            btSkipCD.gameObject.SetActive(true);
        else if (Source.status != TasksManager.TaskState.LOCKED)
            btSelect.gameObject.SetActive(true);

        // For locked tasks, the info button opens a dialog naming the required might. Its confirm
        // callback plays the might panel's gain effect.
        if (Source.status == TasksManager.TaskState.LOCKED)
            mightInfo.OnClickMethod = () => {
                DialogWindow.AddMessage(Translate.Simple("TasksWindow.MightInfo.Title"), Translate.Var("TasksWindow.MightInfo.Body", SpecialIcons.GetMight(((TasksManager.Task)Source).mightToUnlock)),
                    () => {
                        GameData.MightPanel.ShowGainFx();
                });
            };
        else
            Destroy(mightInfo);

        TaskName.SetText(title);

        if (Source.status == TasksManager.TaskState.ACTIVE || Source.status == TasksManager.TaskState.DONE)
        {
            goTitleBar.transform.SetChildMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
            Background.panelMaterial = AutoPanel.PanelMaterial.DEFAULT;

            goRewards.SetActive(true);
            // The query syntax casts every element to SpecialOfferReward. Only the first two
            // rewards get slots, and the "more" marker appears when there are more; for example,
            // three rewards give two slots plus the marker.
            IEnumerable<SpecialOfferReward> allRewards = from SpecialOfferReward r in SpecialOfferRewardSlot.GetRewards(Source.Rewards, en_ClipTypes.None) select r;
            listRewards.ItemsSource.ReplaceWithBinding<SpecialOfferRewardSlot>(allRewards.Take(2), "GUI/Prefabs/BindableBottleSlot", GUIItemsSource.en_DestroyAction.Destroy);
            goMoreRewards.SetActive(allRewards.Count() > 2);
        }
        else
        {
            // Locked and timer tasks are drawn desaturated and show no rewards.
            goTitleBar.transform.SetChildMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
            Background.panelMaterial = AutoPanel.PanelMaterial.DESATURATION;
            
            goRewards.SetActive(false);
            goMoreRewards.SetActive(false);
        }

        // Needed so that the panelMaterial assigned above actually reaches the renderers.
        Background.UpdateMaterials();

        // Runs in every state, so the collect button's look always follows the collecting flag
        // even while the button is hidden.
        EnableCollectButton();
    }
    #region timer
    void ShowProgress()
    {
        prSlotLockTime.gameObject.SetActive(true);
    }

    void HideProgress()
    {
        prSlotLockTime.gameObject.SetActive(false);
    }

    public void RefreshProgress()
    {
        TasksManager.Task taskTMP = (TasksManager.Task)Source;
        // Elapsed fraction, with Time and MaxTime in milliseconds. For example, MaxTime 60000 and
        // Time 15000 give (60000 - 15000) / 60000 = 0.75. At 1 or more, the timer is finished, so
        // the bar is hidden and the label is left as it is.
        float progress = Mathf.Min((taskTMP.MaxTime - taskTMP.Time) / taskTMP.MaxTime, 1);
        if (progress >= 1)
        {
            if (prSlotLockTime.gameObject.activeInHierarchy)
                HideProgress();
            return;
        }
        prSlotLockTime.Percent = progress;
        // Shows whole seconds, truncated and then raised by one. For example, 14200 ms shows 15.
        tbSlotLockTime.SetTextWithRender(SpecialMath.Format((int)(taskTMP.Time / 1000f) + 1));
    }
    #endregion

    void EnableCollectButton()
    {
        if (Source.collecting)
        {
            // While collecting, the button is disabled and greyed so the task cannot be collected
            // twice.
            btCollectButton.Disable(Color.white);
            btCollectButton.gameObject.SetChildAndParentMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
        }
        else
        {
            btCollectButton.Enable();
            btCollectButton.gameObject.SetChildAndParentMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
        }
    }

    void btCollectButton_Click()
    {
        TasksManager.Collect(Source, this);
    }

    public void OnCollect()
    {
        // Set before anything else so that later refreshes neither respawn fxComplete nor
        // re-enable the button.
        Source.collecting = true;
        EnableCollectButton();

        if (fxComplete != null)
        {
            // A 0.2 s delay lets the idle effect overlap briefly with the burst.
            Destroy(fxComplete, 0.2f);
        }

        GameObject fxCompleteBoom = Instantiate(ResourceManager.GetResource("FxPrefabs/task_complete_boom"));
        // The burst is parented to the window rather than to this item. It is placed in world
        // space 1.2 units in front of the item.
        fxCompleteBoom.transform.parent = WindowManager.GetCurrent<TasksWindowScript>().transform;
        Vector3 pos = this.transform.position;
        fxCompleteBoom.transform.position = new Vector3(pos.x, pos.y, pos.z - 1.2f);
        
        TasksWindowScript tasksWindow = ElementManager.Get<TasksWindowScript>("WindowType." + WindowType.TASKS);
        // The window's closingFX list gets the burst so the window can deal with it on close.
        // Otherwise it destroys itself after 5 s.
        tasksWindow.closingFX.Add(fxCompleteBoom);
        Destroy(fxCompleteBoom, 5f);

        tasksWindow.OnCollect();
    }

    void btSelect_Click()
    {
        WindowManager.GetCurrent<TasksWindowScript>().OpenOnElement(Source);
    }

    void btSkipCD_Click()
    {
        TasksManager.Task taskTMP = (TasksManager.Task)Source;
        // The premium price is computed from the remaining seconds at click time. The callback
        // checks Time again because the timer can run out while the dialog is open; in that case
        // it shows a timeout message instead of skipping.
        int premiumRequired = GameData.TimeExchange(taskTMP.Time / 1000f);
        DialogWindow.AddMessage(Translate.Simple("Dialog.SpendPremiumTitle"), Translate.Var("Dialog.SkipCDTask", SpecialIcons.GetPremium(premiumRequired)), () =>
        {
            if (taskTMP.Time > 0)
                TasksManager.SkipCD(taskTMP);
            else
                DialogWindow.AddMessage(Translate.Simple("Dialog.TooLateTitle"), Translate.Multiline("Dialog.Timeout"));
        }, true);
    }

    public void OnWindowClose()
    {
        // Clears the reference as well, so a later refresh in the DONE state spawns a fresh
        // effect.
        if (fxComplete != null)
        {
            Destroy(fxComplete);
            fxComplete = null;
        }
    }
}
