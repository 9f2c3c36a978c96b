/*
 * Runs the tasks window, which has two tabs: daily tasks and repeatable (general) tasks. dailyView
 * picks the tab. RefreshBindings rebuilds the item list from TaskPrefab, updates both tab badges
 * and the daily button, and may auto-select a task. Setting CurrentSelectedTask keeps
 * TasksManager.LastSelectedTask and the tutorial arrow in step with the selection.
 * OnWindowManagerStart must run before any refresh, because it loads TaskPrefab and sets up the
 * tabs. When the window closes, ShowTutorialAfterClose uses the last selection to point the player
 * at the next step in the game world.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatlikeCoding.TextBox;
using UnityEngine;

public class TasksWindowScript : GenericWindow
{
    public const float DISPLAY_GLOW_TIMER = 8;
    public GUIItemsContainer spTasks;
    /// <summary>
    /// Effect objects destroyed and cleared by RemoveFX. BeforeWindowIsShown replaces the list with
    /// an empty one each time the window opens.
    /// </summary>
    public List<GameObject> closingFX;
    public ButtonScript openDailyTasks;
    public ButtonScript openRepeatableTasks;
    /// <summary>
    /// False means the repeatable tab is shown. The button of the shown tab is kept disabled and
    /// glowing, which marks it as the active tab.
    /// </summary>
    private bool dailyView;
    public TextBox dailyLabel;
    public TextBox repeatableLabel;
    public TextBox noDaily;
    public TextBox repeatableCounterTxt;
    public TextBox dailyCounterTxt;
    public GameObject dailyCounter;
    public GameObject repeatableCounter;
    public GameObject dailyCompleteSymbol;
    public GameObject repeatableCompleteSymbol;
    /// <summary>
    /// When set, BeforeWindowIsShown may switch tabs automatically. The flag is cleared after every
    /// show, so it lasts for one opening.
    /// </summary>
    public bool openFromVillage;

    public bool DailyView
    {
        get { return dailyView; }
    }

    string SkipCDTranslation
    {
        get;
        set;
    }

    #region Active AbstractTask
    private TasksManager.AbstractTask currentSelectedTask;
    /// <summary>
    /// Selection setter with side effects. For an ACTIVE task it records the task as last selected;
    /// for any other state it clears that record. For tutorial tasks it points the arrow at the
    /// item's select button (active) or collect button (otherwise); for other tasks it hides the
    /// arrow. Single needs exactly one item with the task's ID in the bound list, so only tasks
    /// from the current tab can be assigned.
    /// </summary>
    private TasksManager.AbstractTask CurrentSelectedTask
    {
        get
        {
            return currentSelectedTask;
        }
        set
        {
            currentSelectedTask = value;
            if (value != null)
            {
                if (currentSelectedTask.status == TasksManager.TaskState.ACTIVE)
                {
                    TasksManager.LastSelectedTask = currentSelectedTask.taskID;
                    if (TasksManager.IsTutorialTask(currentSelectedTask.taskID))
                    {
                        Transform t = spTasks.ItemsSource.Single(t1 => t1.GetComponent<TaskItemScript>().Source.taskID == currentSelectedTask.taskID);
                        ArrowManager.ShowArrow(t.GetComponent<TaskItemScript>().btSelect.gameObject, ArrowManager.ParentType.WINDOW, 1.3f, 0f, -90f, 1.25f, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT, ViewType.Normal);
                    }
                    else
                    {
                        ArrowManager.HideArrow();
                    }
                }
                else
                {
                    if (TasksManager.IsTutorialTask(currentSelectedTask.taskID))
                    {
                        Transform t = spTasks.ItemsSource.Single(t1 => t1.GetComponent<TaskItemScript>().Source.taskID == currentSelectedTask.taskID);
                        ArrowManager.ShowArrow(t.GetComponent<TaskItemScript>().btCollectButton.gameObject, ArrowManager.ParentType.WINDOW, 1.3f, 0f, -90f, 1.25f, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT, ViewType.Normal);
                    }
                    else
                    {
                        ArrowManager.HideArrow();
                    }
                    TasksManager.LastSelectedTask = TasksManager.TaskID.NONE;
                }
            }
            else
            {
                // Null clears both the recorded selection and the arrow.
                TasksManager.LastSelectedTask = TasksManager.TaskID.NONE;
                ArrowManager.HideArrow();
            }
        }
    }
    #endregion

    private GameObject TaskPrefab
    {
        get;
        set;
    }

    public void Refresh()
    {
        RefreshBindings();
    }

    public IEnumerable<TasksManager.AbstractTask> GetSortedDailyTasks()
    {
        // Daily tasks are ordered by their translated title, so the order follows the current
        // language.
        return TasksManager.GetDailyTasks().Values.OrderBy(s => Translate.Simple(s.taskID + ".Title")).Cast<TasksManager.AbstractTask>();
    }

    public IEnumerable<TasksManager.AbstractTask> GetSortedTasks()
    {
        // General tasks come back in TasksManager's own order, unsorted.
        return TasksManager.GetTasks();
    }

    public void OpenOnElement(TasksManager.AbstractTask task)
    {
        // Switches tabs first so the task is in the bound list before CurrentSelectedTask runs its
        // Single lookup on it.
        if (task.isDaily != dailyView)
        {
            ChangeTab();
        }
        TaskDetailsScript details = ElementManager.Get<TaskDetailsScript>("WindowType." + WindowType.TASK_DESCRIPTION);
        details.SetBindingSource(TasksManager.GetTaskByID(task.taskID));
        CurrentSelectedTask = task;
        // The details window is opened only if it is not already the current window; its binding
        // is replaced either way.
        if (WindowManager.CurrentWindow != WindowType.TASK_DESCRIPTION)
        {
            WindowManager.OpenWindow(WindowType.TASK_DESCRIPTION);
        }
    }

    private void RefreshBindings()
    {
        IEnumerable<TasksManager.AbstractTask> list = null;
        if (dailyView)
        {
            list = GetSortedDailyTasks();
        }
        else
        {
            list = GetSortedTasks();
        }
        // Replaces every list item with new TaskPrefab instances bound to the current tab's tasks,
        // destroying the old ones.
        spTasks.ItemsSource.ReplaceWithBinding<SpecialOfferRewardSlot>(list, TaskPrefab, GUIItemsSource.en_DestroyAction.Destroy);
        // The "no daily tasks" text appears only on the daily tab with an empty list.
        noDaily.gameObject.SetActive(dailyView && list.Count() == 0);

        bool activeGeneral;
        // Each tab badge has three states: a complete symbol if any task is completed, otherwise a
        // number of active tasks if there are any, otherwise hidden. For example, with no
        // completed general tasks and 3 active ones, the repeatable badge shows "3" without the
        // symbol.
        bool newGeneral = TasksManager.AnyGeneralCompleted();

        if (!newGeneral)
        {
            IEnumerable<TasksManager.Task> tasks = TasksManager.GetTasks();
            IEnumerable<TasksManager.Task> active = tasks.Where(s => s.status == TasksManager.TaskState.ACTIVE);
            int generalCount = active.Count();
            activeGeneral = (generalCount > 0);
            if (activeGeneral)
            {
                repeatableCounterTxt.SetTextWithRender(generalCount.ToString());
            }
        }
        else
        {
            // A completed task takes priority, so the count text is hidden even when active tasks
            // exist.
            activeGeneral = false;
        }

        bool activeDaily;
        bool newDaily = TasksManager.AnyDailyCompleted();

        if (!newDaily)
        {
            IEnumerable<KeyValuePair<TasksManager.TaskID, TasksManager.DailyTask>> tasks = TasksManager.GetDailyTasks();
            IEnumerable<KeyValuePair<TasksManager.TaskID, TasksManager.DailyTask>> active = tasks.Where(task => task.Value.status == TasksManager.TaskState.ACTIVE);
            int dailyCount = active.Count();
            activeDaily = (dailyCount > 0);
            if (activeDaily)
            {
                dailyCounterTxt.SetTextWithRender(dailyCount.ToString());
            }
        }
        else
        {
            activeDaily = false;
        }
        repeatableCounter.SetActive(newGeneral || activeGeneral);
        dailyCounter.SetActive(newDaily || activeDaily);
        repeatableCompleteSymbol.SetActive(newGeneral);
        dailyCompleteSymbol.SetActive(newDaily);
        repeatableCounterTxt.gameObject.SetActive(activeGeneral);
        dailyCounterTxt.gameObject.SetActive(activeDaily);
        // A task is auto-selected only while nothing is selected and this window is current: the
        // first item whose ID is not NONE.
        if (CurrentSelectedTask == null && WindowManager.CurrentWindow == WindowType.TASKS)
        {
            CurrentSelectedTask = list.FirstOrDefault(t1 => t1.taskID != TasksManager.TaskID.NONE);
        }
        EnableDaily();
    }

    public void ShowLuckyFx(TasksManager.TaskID taskID)
    {
        // Adds the lucky effect under the list item for that task. Nothing happens if the task is
        // not in the current tab.
        Transform task = spTasks.ItemsSource.FirstOrDefault(t1 => t1.GetComponent<TaskItemScript>().Source.taskID == taskID);
        if (task != null)
        {
            GameObject goFx = Resources.Load<GameObject>("GUI/Prefabs/LuckyFx");
            GameObject fx = GameObject.Instantiate(goFx) as GameObject;
            fx.transform.parent = task;
            fx.transform.localPosition = new Vector3(0, 0, -2);
        }
    }

    public override void OnWindowManagerStart()
    {
        // TaskPrefab has to be loaded here, before the first RefreshBindings uses it.
        TaskPrefab = ResourceManager.GetResource("GUI/Prefabs/TaskItem");
        // Starts in the repeatable view, so the repeatable button gets the glow and is disabled as
        // the active tab.
        GlowScript.CreateGlow(openRepeatableTasks.gameObject, GlowScript.GLOW_TYPE.BUTTON_230x70);
        openRepeatableTasks.Disable();
        openDailyTasks.OnClickMethod = () =>
        {
            ChangeTab();
        };
        openRepeatableTasks.OnClickMethod = () =>
        {
            ChangeTab();
        };
        repeatableLabel.SetTextWithRender("<near>" + Translate.Simple("Tasks.Repeatable"));
        dailyLabel.SetTextWithRender("<near>" + Translate.Simple("Tasks.Daily"));
        noDaily.SetTextWithRender(Translate.Multiline("Tasks.NoDaily", "\n"));
    }

    public override void BeforeWindowIsShown()
    {
        closingFX = new List<GameObject>();
        // Tasks are rolled before the completed flags are read, so the tab choice below sees the
        // current state.
        TasksManager.TaskRoll();
        bool newDaily = TasksManager.AnyDailyCompleted();
        bool newGeneral = TasksManager.AnyGeneralCompleted();
        // Auto tab choice. From the repeatable tab, it moves to daily when only daily tasks are
        // completed. From the daily tab, it moves back when no daily task is completed. It only
        // switches when the window was opened from the village; otherwise it just refreshes.
        // ChangeTab refreshes too, so every path refreshes once.
        if ((newDaily && !newGeneral && !dailyView) || (!newDaily && dailyView))
        {
            if (openFromVillage)
            {
                ChangeTab();
            }
            else
            {
                Refresh();
            }
        }
        else
        {
            Refresh();
        }
        // Assigning the selection to itself re-runs the setter, so the arrow and the recorded
        // selection are restored for the refreshed list.
        CurrentSelectedTask = CurrentSelectedTask;
        openFromVillage = false;
        SetTitle();
    }

    private void SetTitle()
    {
        if (dailyView)
        {
            Title = Translate.Simple("TasksWindow.Title.Daily");
        }
        else
        {
            Title = Translate.Simple("TasksWindow.Title.General");
        }
    }

    private void EnableDaily()
    {
        // When daily tasks are locked, the daily button is disabled and desaturated. Otherwise it
        // is enabled only while it is not the shown tab, keeping the active tab disabled.
        if (TasksManager.LockDaily)
        {
            openDailyTasks.Disable();
            openDailyTasks.gameObject.SetChildAndParentMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
        }
        else
        {
            if (!DailyView)
            {
                openDailyTasks.Enable();
                openDailyTasks.gameObject.SetChildAndParentMaterials(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
            }
            TasksManager.CheckSocialTask();
        }
    }

    public void OnCollect()
    {
        CurrentSelectedTask = null;
    }

    public void ChangeTab()
    {
        // Both buttons are chosen before dailyView flips: lastTab is the tab being left, newTab
        // the one being shown.
        ButtonScript lastTab = dailyView ? openDailyTasks : openRepeatableTasks;
        ButtonScript newTab = dailyView ? openRepeatableTasks : openDailyTasks;
        GlowScript.DeleteGlow(lastTab.gameObject);
        lastTab.Enable();
        GlowScript.CreateGlow(newTab.gameObject, GlowScript.GLOW_TYPE.BUTTON_230x70);
        newTab.Disable();
        dailyView = !dailyView;
        // The selection is cleared before Refresh, because the old task is not in the new list.
        // Refresh can then auto-select the first task of the new tab.
        CurrentSelectedTask = null;
        RemoveFX();
        Refresh();
        SetTitle();
    }

    private void RemoveFX()
    {
        // Each item gets its close call before the list is rebuilt or the window closes. Missing
        // items and destroyed effects are skipped.
        foreach (Transform tItem in spTasks.ItemsSource)
        {
            if (tItem != null)
            {
                TaskItemScript item = tItem.GetComponent<TaskItemScript>();
                if (item != null)
                {
                    item.OnWindowClose();
                }
            }
        }
        closingFX.ForEach(s => { if (s != null) { Destroy(s); } });
        closingFX.Clear();
    }

    public override void OnWindowClose()
    {
        // The arrow is decided before the effects are removed, while the selection is still
        // intact.
        ShowTutorialAfterClose();
        RemoveFX();
    }

    public void ShowTutorialAfterClose()
    {
        // A selected task in DONE state goes to the manager's own arrow check. Otherwise
        // LastSelectedTask is used, which the selection setter fills only for ACTIVE tasks.
        if (CurrentSelectedTask != null && CurrentSelectedTask.status == TasksManager.TaskState.DONE)
        {
            TasksManager.CheckForTutorialArrow(CurrentSelectedTask.taskID);
        }
        else
        {
            switch (TasksManager.LastSelectedTask)
            {
                case TasksManager.TaskID.TASK24:
                    ArrowManager.ShowArrow(ElementManager.Get("OpenRewardsButton").GetGameObject, ArrowManager.ParentType.NONE, -0.65f, -0.4f, 135, 1.25f, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT, ViewType.Normal);
                    break;
                case TasksManager.TaskID.TASK32:
                    ArrowManager.ShowArrow(ElementManager.Get("AddWorkerButton").GetGameObject, ArrowManager.ParentType.NONE, 0, -0.1f, 135, 1.25f, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT, ViewType.Normal);
                    GameObject goAWB = ElementManager.Get<AddWorkerButton>("AddWorkerButton").gameObject;
                    GlowScript.DeleteGlow(goAWB);
                    GlowScript.CreateGlow(goAWB, GlowScript.GLOW_TYPE.PLUS);
                    break;
                case TasksManager.TaskID.TASK69:
                case TasksManager.TaskID.TASK75:
                    ArrowManager.ShowArrow(ElementManager.Get("AttackButton").GetGameObject, ArrowManager.ParentType.NONE, 0.94f, 0.05f, -45, 1.25f, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT, ViewType.Normal);
                    break;
                case TasksManager.TaskID.TASK71:
                    // With no barracks the arrow points to the shop button; otherwise it points to
                    // the first barracks, unless that barracks is already selected.
                    if (BarracksManager.GetBuildingCount(Building.BUILDING_TYPE.BARRACKS) == 0)
                    {
                        ArrowManager.ShowArrow(ElementManager.Get("ShopButton").GetGameObject, ArrowManager.ParentType.NONE, -1.25f, 0.7f, 45, 1.25f, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT, ViewType.Normal);
                    }
                    else
                    {
                        Building building = BarracksManager.GetBuildingByArrayID(0, Building.BUILDING_TYPE.BARRACKS);
                        if (!building.IsSelected)
                        {
                            ArrowManager.ShowArrow(building.GetBuildingPrefab.prefabGameObject, ArrowManager.ParentType.ELEMENT, 0, 2.45f, 0, 3, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT);
                        }
                    }
                    break;
                case TasksManager.TaskID.TASK74:
                    // The arrow goes to the first barracks unless a barracks is the selected
                    // building.
                    if (Map.GetSelectedBuildingInfo() == null || Map.GetSelectedBuildingInfo().Type != Building.BUILDING_TYPE.BARRACKS)
                    {
                        Building building = BarracksManager.GetBuildingByArrayID(0, Building.BUILDING_TYPE.BARRACKS);
                        ArrowManager.ShowArrow(building.GetBuildingPrefab.prefabGameObject, ArrowManager.ParentType.ELEMENT, 0, 1.2f, 0, 3, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT);
                    }
                    break;
                case TasksManager.TaskID.TASK76:
                    // Same pattern as the barracks case, using the first tower.
                    if (TowerManager.Towers.Count == 0)
                    {
                        ArrowManager.ShowArrow(ElementManager.Get("ShopButton").GetGameObject, ArrowManager.ParentType.NONE, -1.25f, 0.7f, 45, 1.25f, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT, ViewType.Normal);
                    }
                    else
                    {
                        if (!TowerManager.Towers[0].IsSelected)
                        {
                            ArrowManager.ShowArrow(TowerManager.Towers[0].GetBuildingPrefab.prefabGameObject, ArrowManager.ParentType.ELEMENT, 0, 3.4f, 0, 3, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT);
                        }
                    }
                    break;
                case TasksManager.TaskID.TASK77:
                case TasksManager.TaskID.TASK78:
                case TasksManager.TaskID.TASK79:
                    // All three tasks point at the building with ID 0.
                    ArrowManager.ShowArrow(Map.FindBuildingByID(0).GetBuildingPrefab.prefabGameObject, ArrowManager.ParentType.ELEMENT, 0, 3, 0, 3, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT);
                    break;
                case TasksManager.TaskID.TASK80:
                    // Same pattern again: the shop button while no magic shop exists, otherwise
                    // the shop building unless it is selected.
                    if (GameData.Magic.MagicShop == null)
                    {
                        ArrowManager.ShowArrow(ElementManager.Get("ShopButton").GetGameObject, ArrowManager.ParentType.NONE, -1.25f, 0.7f, 45, 1.25f, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT, ViewType.Normal);
                    }
                    else
                    {
                        if (!GameData.Magic.MagicShop.IsSelected)
                        {
                            ArrowManager.ShowArrow(GameData.Magic.MagicShop.GetBuildingPrefab.prefabGameObject, ArrowManager.ParentType.ELEMENT, 0, 2.4f, 0, 3, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT);
                        }
                    }
                    break;
            }
        }
    }
}
