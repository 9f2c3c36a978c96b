/*
 * Builds a task's tutorial strip from its translated "<taskID>.Tutorial" text. Each bracketed
 * segment becomes a step widget, followed by an arrow prefab except after the last segment. The
 * positioner lays out the strip, and then a storyboard plays whose length grows with the segment
 * count. Each step has the form "icon|description": TaskTutorialStep fills task data into it,
 * shows the description and builds an icon from a keyword with a parenthesised argument, nesting
 * for "or". Init must run before SetBindingSource, because it loads the two prefabs instantiated
 * there.
 */
using System;
using UnityEngine;

public class TaskTutorialDialog : MonoBehaviour
{
    public GUIItemsPositioner spSteps;

    /// <summary>
    /// Both prefabs are loaded by Init and stay null until it runs.
    /// </summary>
    private GameObject TutorialStepPrefab;
    private GameObject NextStepPrefab;

    private TasksManager.AbstractTask Task;

    public StoryboardSystem.StoryboardDefinition StepsStory;

    public bool IsTaskSet
    {
        get { return Task != null; }
    }

    public void Init()
    {
        TutorialStepPrefab = ResourceManager.GetResource("GUI/Prefabs/TaskTutorials/TutorialStep");
        NextStepPrefab = ResourceManager.GetResource("GUI/Prefabs/TaskTutorials/ArrowNext");
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
    
    public void SetBindingSource(TasksManager.AbstractTask t_Source)
    {
        Task = t_Source;
        RefreshBindings();
    }

    private void RefreshBindings()
    {

        string TutorialStory = Translate.Simple(Task.taskID + ".Tutorial");

        // Removes the previous task's steps and arrows before rebuilding.
        foreach (Transform transform in spSteps.transform)
        {
            Destroy(transform.gameObject);
        }

        // Empty tutorial text leaves the strip empty, and no storyboard plays.
        if (string.IsNullOrEmpty(TutorialStory)) return;
        // Splits on both bracket characters and drops only empty entries. Text between or after
        // brackets survives as a segment; for example, "[a|x] [b|y]" gives "a|x", " " and "b|y".
        string[] steps = TutorialStory.Split(new char[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);

        GameObject arrowInstance = null;

        // Blocks event-driven layout while children are added; the single Refresh after the loop
        // lays them out once.
        spSteps.LockRefreshFromEvents = true;

        for (int i = 0; i < steps.Length; ++i)
        {
            string step = steps[i];

            if (string.IsNullOrEmpty(step) || step.Trim().Length == 0)
            {
                // A whitespace-only segment adds nothing and destroys the most recently created
                // arrow. For example, trailing text after the final bracket removes the arrow
                // added after the last step.
                if(arrowInstance)
                    Destroy(arrowInstance);
                continue;
            }

            GameObject stepInstance = GameObject.Instantiate(TutorialStepPrefab);
            TaskTutorialStep stepScript = stepInstance.GetComponent<TaskTutorialStep>();
            stepScript.SetBindingSource(step, Task);
            stepInstance.transform.SetParent(spSteps.transform, false);

            // Compares against the raw segment count, so whitespace segments also count toward
            // "last".
            if (i < steps.Length - 1)
            {
                arrowInstance = GameObject.Instantiate(NextStepPrefab);
                arrowInstance.transform.SetParent(spSteps.transform, false);
            }
        }

        spSteps.LockRefreshFromEvents = false;
        spSteps.Refresh();

        StepsStory.Play(this, StoryboardSystem.en_OverridePlayMode.ResetStoryboard);
        // Duration is half the segment count times 1500 ms, so 3 segments give 2250 ms. It is set
        // after Play, on the instance that Play created.
        StepsStory.StoryboardInstance.DurationMS = (steps.Length / 2.0f) * 1500;
    }

    public void OnClose()
    {
        foreach (Transform transform in spSteps.transform)
        {
            Destroy(transform.gameObject);
        }

        // Clearing Task makes IsTaskSet false until the next SetBindingSource.
        Task = null;
    }
}

/// <summary>
/// Step widget showing one "icon|description" segment: the icon is built into goHost and the
/// description goes to the label.
/// </summary>
class TaskTutorialStep : MonoBehaviour
{
    public GameObject goHost;
    public CatlikeCoding.TextBox.TextBox lbDescirption;
    public GUIStackPanel spMain;

    public Material ClipMaterial;  

    public void SetBindingSource(string t_lp_Step, TasksManager.AbstractTask task)
    {
        t_lp_Step = TasksManager.ReplaceDataInTranslation(t_lp_Step, task);

        // Each step must contain '|', because index 1 is read without a check. Part 0 is the icon
        // key and part 1 is the description.
        string[] stepProcessor = t_lp_Step.Split(new char[] { '|' });
        string stepDescription = stepProcessor[1];

        lbDescirption.SetTextWithRender("<clipX>" + stepDescription);

        foreach (Transform transform in goHost.transform)
        {
            Destroy(transform.gameObject);
        }

        string stepDefinition = stepProcessor[0];
        GameObject stepElement = GetTutorialStepIcon(stepDefinition);

        if (stepElement != null)
        {
            stepElement.transform.SetParent(goHost.transform, false);
        }
        else
        {
            // When no icon can be built, the host is hidden. spMain.Refresh then re-lays out the
            // step either way.
            goHost.SetActive(false);
        }

        spMain.Refresh();
    }

    private GameObject GetTutorialStepIcon(string t_lp_Key)
    {
        // Splits the key on parentheses: "spell(X)" gives "spell", "X" and "". The keyword is
        // matched case-insensitively, and its argument is words[1].
        string[] words = t_lp_Key.Split(new char[] { '(', ')' });

        switch (words[0].ToLower())
        {
            case "nickfield":
                {
                    GameObject instance = GameObject.Instantiate(ResourceManager.Load("GUI/Prefabs/TaskTutorials/NickField"));
                    instance.GetComponent<CatlikeCoding.TextBox.TextBox>().SetTextWithRender("<nickName>" + GameData.Player.Nick);
                    return instance;
                }
            case "avatar":
                {
                    GameObject instance = GameObject.Instantiate(ResourceManager.Load("GUI/Prefabs/TaskTutorials/Avatar"));
                    instance.GetComponent<TaskAvatarScript>().Initialize(words[1]);
                    return instance;
                }
            case "button":
                {
                    GameObject instance = GameObject.Instantiate(ResourceManager.Load("GUI/Prefabs/TaskTutorials/Button"));
                    instance.GetComponent<TextBoxReference>().textbox.SetTextWithRender("<clipX>" + words[1].Replace("<symbols>", "</><symbolsx>"));
                    return instance;
                }
            case "building":
                {
                    GameObject instance = GameObject.Instantiate(ResourceManager.Load("GUI/Prefabs/TaskTutorials/BuildingPrefab"));
                    // Enum.Parse ignores case but throws on an unknown name. The level comes from
                    // the first placed building of that type, or 1 if none is placed.
                    Building.BUILDING_TYPE type = (Building.BUILDING_TYPE)Enum.Parse(typeof(Building.BUILDING_TYPE), words[1], true);
                    Building placedBuilding = Map.FindFirstBuildingByType(type);
                    BuildingPrefab storedBuilding = new BuildingPrefab(type, (placedBuilding == null) ? 1 : placedBuilding.UpgradeLevel, instance.transform, true);
                    instance.GetComponent<BuildingPrefabScript>().SetBuilding(storedBuilding);
                    return instance;

                }
            case "spell":
                {
                    GameObject instance = GameObject.Instantiate(ResourceManager.Load("GUI/Prefabs/TaskTutorials/SpellPrefab"));
                    MagicManager.MAGIC_TYPE type = (MagicManager.MAGIC_TYPE)Enum.Parse(typeof(MagicManager.MAGIC_TYPE), words[1], true);
                    instance.GetComponent<SpellPrefabScript>().SetSpell(type);
                    return instance;
                }
            case "symbol":
                {
                    GameObject instance = GameObject.Instantiate(ResourceManager.Load("GUI/Prefabs/TaskTutorials/SymbolPrefab"));
                    instance.GetComponent<SymbolPrefabScript>().SetSymbol(words[1]);
                    return instance;
                }
            case "bottleslot":
                {
                    GameObject instance = GameObject.Instantiate(ResourceManager.Load("GUI/Prefabs/TaskTutorials/BottleSlotPrefab"));
                    BottleButtonScript script = instance.GetComponent<BottleButtonReferenceScript>().childScript;

                    Bottle type = (Bottle)Enum.Parse(typeof(Bottle), words[1], true);
                    // Applies clip styles to the bottle slot and hides its stack count.
                    script.style = "<clipX>";
                    script.bottleName.style = "clipx";
                    script.parentSlot = instance;
                    script.SetBottle(type, 0);
                    script.stackText.gameObject.SetActive(false);
                    return instance;
                }
            case "questgiver":
                {
                    GameObject instance = GameObject.Instantiate(ResourceManager.Load("GUI/Prefabs/TaskTutorials/QuestGiverPrefab"));
                    return instance;
                }
            case "or":
                {
                    GameObject splitter = GameObject.Instantiate(ResourceManager.Load("GUI/Prefabs/TaskTutorials/Splitter"));
                    // Substring(3) drops "or(" and the rest splits on "/\". For example,
                    // "or(spell(X)/\symbol(Y))" gives "spell(X)" and "symbol(Y))". The extra ")"
                    // is harmless, because the recursive parenthesis split still yields "Y".
                    string itemsDefinition = t_lp_Key.Substring(3);
                    string[] firstSecond = itemsDefinition.Split(new string[] { @"/\" }, StringSplitOptions.RemoveEmptyEntries);
                    GameObject first = GetTutorialStepIcon(firstSecond[0]);
                    GameObject second = GetTutorialStepIcon(firstSecond[1]);
                    splitter.GetComponent<SplitterScript>().SetOr(first, second);
                    return splitter;
                }
            default:
                {
                    // Any other keyword is used as a prefab name under TaskTutorials. A missing
                    // prefab returns null, which hides the host.
                    GameObject localization = ResourceManager.Load("GUI/Prefabs/TaskTutorials/" + words[0]);
                    if (!localization)
                        return null;

                    GameObject instance = GameObject.Instantiate(localization);
                    return instance;
                }
        }
    }
}
