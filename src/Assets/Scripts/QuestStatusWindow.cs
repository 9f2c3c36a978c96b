/*
 * Lists the player's active quests in a vertically scrolling column ordered by time remaining, and
 * shows an info card or a reward card for one of them. ResetEntries rebuilds the column and its
 * scroll limits. Update moves the container with the scroll value and passes click permission to
 * the entries. Both cards disable scrolling while open, and their close buttons re-enable it. The
 * two cards share one bottle list, so opening either card destroys bottle slots built by the
 * other. OnWindowManagerStart must run first, because it creates the container, the entry list and
 * the scroll manager.
 */
using UnityEngine;
using CatlikeCoding.TextBox;
using System.Collections.Generic;
using System.Linq;

public class QuestStatusWindow : GenericWindow {

    #region INSPECTOR
    public GameObject shaderScrollingArea;

    #region CARD INFO
    public GameObject infoWindow;

    public GameObject infoExp;
    public GameObject infoTrophies;
    public GameObject infoPremium;
    public TextBox infoNameLabel;
    public TextBox infoDescriptionLabel;
    public TextBox infoRewardsLabel;
    public TextBoxWidthScript infoExpLabel;
    public TextBoxWidthScript infoTrophiesLabel;
    public TextBoxWidthScript infoPremiumLabel;

    public ButtonScript infoCloseButton;

    public TextBox noActiveLabel;

    #endregion

    #region CARD REWARD

    public GameObject rewardWindow;

    public GameObject rewardExp;
    public GameObject rewardTrophies;
    public GameObject rewardPremium;
    public TextBox rewardTitleLabel;
    public TextBox rewardBodyLabel;
    public TextBoxWidthScript rewardExpLabel;
    public TextBoxWidthScript rewardTrophiesLabel;
    public TextBoxWidthScript rewardPremiumLabel;

    public ButtonScript rewardCloseButton;

    #endregion

    #endregion

    #region VARIABLES
    //COLLECTION
    private ScrollingManagerY scrollManagerY;

    /// <summary>
    /// Parent of every entry. Update moves it along y only, so scrolling shifts all entries
    /// together.
    /// </summary>
    private GameObject scrollableContainer;
    /// <summary>
    /// Entries currently shown. ResetEntries destroys and refills this list, and Update sets their
    /// click permission.
    /// </summary>
    private List<ActiveQuestEntryScript> allEntries;

    /// <summary>
    /// Step between reward icons on each card, measured once from the inspector placement of the
    /// exp and trophies objects.
    /// </summary>
    private float infoSpacingX;
    private float rewardSpacingX;
    /// <summary>
    /// Bottle slots on whichever card was opened last. Both Show methods destroy and clear them
    /// before building their own.
    /// </summary>
    private List<GameObject> bottlePrefabs;
    #endregion

    #region MONO
    override public void OnWindowManagerStart()
    {
        scrollableContainer = new GameObject("Scrollable Container");
        scrollableContainer.transform.parent = transform;
        scrollableContainer.transform.localPosition = StaticDefinition.Vector3Zero;
        scrollManagerY = new ScrollingManagerY(shaderScrollingArea, gameObject);
        allEntries = new List<ActiveQuestEntryScript>();
        //CARD INFO
        infoWindow.SetActive(false);
        rewardWindow.SetActive(false);
        // Closing either card re-enables the scrolling that the Show methods disabled.
        infoCloseButton.OnClickMethod = () => { infoWindow.SetActive(false); scrollManagerY.Enable(); };
        rewardCloseButton.OnClickMethod = () => { rewardWindow.SetActive(false); scrollManagerY.Enable(); };
        infoSpacingX = infoTrophies.transform.localPosition.x - infoExp.transform.localPosition.x;
        rewardSpacingX = rewardTrophies.transform.localPosition.x - rewardExp.transform.localPosition.x;

        infoRewardsLabel.SetText("<flatBrown>" + Translate.Simple("QuestWindow.Rewards") + ":");
        infoRewardsLabel.RenderText();

        bottlePrefabs = new List<GameObject>();

        noActiveLabel.SetText(Translate.Simple("QuestWindow.NoActive"));
        noActiveLabel.RenderText();
    }

    override public void BeforeWindowIsShown()
    {
        Title = Translate.Simple("QuestWindow.Title");

        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TILING_CLIP_Y);

        ResetEntries();
        // Calling the close handler hides the info card and re-enables scrolling, in case the card
        // was left open.
        infoCloseButton.OnClickMethod();
        // The top limit is 0, as set by ResetEntries just above.
        scrollManagerY.SetScrollToSoftLimitTop();
    }
    #endregion MONO

    #region SCROLLING
    /// <summary>
    /// Destroys the old entries and builds one per active quest, placed 2 units apart going down
    /// from y 2.1; three quests sit at 2.1, 0.1 and -1.9.
    /// </summary>
    public void ResetEntries()
    {
        foreach (ActiveQuestEntryScript script in allEntries)
        {
            Destroy(script.gameObject);
        }
        allEntries.Clear();

        float offset = 0;

        GameObject scrollablePrefab = Resources.Load<GameObject>("GUI/Prefabs/ActiveQuestEntry");

        Material aclipYMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);

        // Ascending TimeRemaining, so the quest with the least time left is at the top.
        var ordered = QuestManager.GetActiveQuests.OrderBy((e) => e.TimeRemaining);

        foreach (QuestManager.ActiveQuest questInfo in ordered)
        {
            GameObject pref = (GameObject)Instantiate(scrollablePrefab);

            pref.transform.parent = scrollableContainer.transform;
            pref.transform.localScale = StaticDefinition.Vector3One;
            pref.transform.localPosition = new Vector3(0, 2.1f - offset, 0);

            ActiveQuestEntryScript script = pref.GetComponent<ActiveQuestEntryScript>();
            pref.SetChildAndParentMaterials(aclipYMaterial);
            script.Init(questInfo, this, scrollManagerY.GetTopShaderValue, scrollManagerY.GetBotShaderValue);
            offset += 2;
            allEntries.Add(script);
        }

        scrollManagerY.SetSoftScrollLimitTop = 0;
        // The bottom limit is the column height beyond the visible area, clamped at 0. Four
        // entries give offset 8, so an area 5 high can scroll by 3; two entries give 4 - 5, which
        // clamps to 0, so the column does not scroll.
        float bot = offset - scrollManagerY.GetShaderAreaHeight;
        if (bot < 0)
            bot = 0;
        scrollManagerY.SetSoftScrollLimitBot = bot;

        noActiveLabel.gameObject.SetActive(allEntries.Count == 0);

        foreach (ActiveQuestEntryScript script in allEntries)
        {
            // Each entry's own icon material also gets the clipping values, in addition to the
            // shared CLIP_Y materials updated before showing.
            scrollManagerY.UpdateShaderProperties(script.amScript.icon.sharedMaterial);
        }
    }
    #endregion SCROLLING

    #region INFO
    /// <summary>
    /// Fills the info card for one active quest and centres its reward row: exp, then trophies and
    /// premium when nonzero, then bottles. Scrolling stays off until the close button runs.
    /// </summary>
    public void ShowInfoWindow(QuestManager.ActiveQuest activeQuest)
    {
        scrollManagerY.Disable();

        QuestManager.QuestMetadata questInfo = QuestManager.GetQuestMetadata(activeQuest.QuestName);

        foreach (GameObject prefab in bottlePrefabs)
        {
            Destroy(prefab);
        }
        bottlePrefabs.Clear();

        infoNameLabel.SetText("<nickName>" + Translate.Simple(questInfo.QuestName + ".Name"));
        infoNameLabel.RenderText();
        infoDescriptionLabel.SetText(Translate.Simple(questInfo.QuestName + ".Desc"));
        infoDescriptionLabel.RenderText();

        infoExpLabel.SetText(SpecialMath.FormatNumber(activeQuest.RewardExperience));

        // Trophies come from the active quest, while premium and bottles come from the quest
        // metadata.
        bool noTrophies = activeQuest.RewardTrophies == 0;
        bool noPremium = questInfo.RewardPremiumValue == 0;

        // Counts the icons after exp, and exp is shifted left by half that many steps to centre
        // the row on x 0. For example, trophies, premium and one bottle with a step of 1.2 give 3,
        // placing the icons at -1.8, -0.6, 0.6 and 1.8.
        int rewardsCounter = (noTrophies ? 0 : 1) + (noPremium ? 0 : 1) + questInfo.RewardBottles.Length;

        // position keeps exp's y and z, and each following icon adds one step to its x.
        Vector3 position = infoExp.transform.localPosition;
        position.x = -rewardsCounter * infoSpacingX / 2;
        infoExp.transform.localPosition = position;

        if (noTrophies)
        {
            infoTrophies.SetActive(false);
        }
        else
        {
            infoTrophies.SetActive(true);
            infoTrophiesLabel.SetText(SpecialMath.FormatNumber(activeQuest.RewardTrophies));
            position.x += infoSpacingX;
            infoTrophies.transform.localPosition = position;
        }

        if (noPremium)
        {
            infoPremium.SetActive(false);
        }
        else
        {
            infoPremium.SetActive(true);
            infoPremiumLabel.SetText(SpecialMath.FormatNumber(questInfo.RewardPremiumValue));
            position.x += infoSpacingX;
            infoPremium.transform.localPosition = position;
        }

        GameObject bottleSlot = Resources.Load<GameObject>("GUI/Prefabs/BottleSlot");
        foreach (EnumWithValue<Bottle> bottleReward in questInfo.RewardBottles)
        {
            GameObject bottlePrefab = Instantiate(bottleSlot);
            BottleButtonScript bottleScript = bottlePrefab.GetComponent<BottleButtonReferenceScript>().childScript;
            bottleScript.parentSlot = bottlePrefab;

            // Bottles are children of the info card, so they deactivate with it, and they take
            // exp's scale.
            bottlePrefab.transform.parent = infoWindow.transform;
            position.x += infoSpacingX;
            bottlePrefab.transform.localPosition = position;
            bottlePrefab.transform.localScale = infoExp.transform.localScale;

            bottleScript.SetBottle(bottleReward.Enum, bottleReward.Value);
            bottleScript.Disable(Color.white);

            bottlePrefabs.Add(bottlePrefab);
        }

        infoWindow.SetActive(true);
    }
    #endregion INFO

    #region REWARD
    /// <summary>
    /// Same layout as ShowInfoWindow, but on the reward card with rewardSpacingX and fixed title
    /// and body texts. Its bottles replace any on the info card, because both cards use
    /// bottlePrefabs.
    /// </summary>
    public void ShowRewardWindow(QuestManager.ActiveQuest activeQuest)
    {
        scrollManagerY.Disable();

        QuestManager.QuestMetadata questInfo = QuestManager.GetQuestMetadata(activeQuest.QuestName);

        foreach (GameObject prefab in bottlePrefabs)
        {
            Destroy(prefab);
        }
        bottlePrefabs.Clear();

        rewardTitleLabel.SetText(Translate.Simple("QuestWindow.RewardTitle"));
        rewardTitleLabel.RenderText();
        rewardBodyLabel.SetText(Translate.Simple("QuestWindow.RewardBody"));
        rewardBodyLabel.RenderText();
        rewardExpLabel.SetText(SpecialMath.FormatNumber(activeQuest.RewardExperience));

        bool noTrophies = activeQuest.RewardTrophies == 0;
        bool noPremium = questInfo.RewardPremiumValue == 0;

        // For example, no trophies, premium and two bottles give 3 icons after exp. With a step of
        // 1, exp sits at -1.5 and the others at -0.5, 0.5 and 1.5.
        int rewardsCounter = (noTrophies ? 0 : 1) + (noPremium ? 0 : 1) + questInfo.RewardBottles.Length;

        Vector3 position = rewardExp.transform.localPosition;
        position.x = -rewardsCounter * rewardSpacingX / 2;
        rewardExp.transform.localPosition = position;

        if (noTrophies)
        {
            rewardTrophies.SetActive(false);
        }
        else
        {
            rewardTrophies.SetActive(true);
            rewardTrophiesLabel.SetText(SpecialMath.FormatNumber(activeQuest.RewardTrophies));
            position.x += rewardSpacingX;
            rewardTrophies.transform.localPosition = position;
        }

        if (noPremium)
        {
            rewardPremium.SetActive(false);
        }
        else
        {
            rewardPremium.SetActive(true);
            rewardPremiumLabel.SetText(SpecialMath.FormatNumber(questInfo.RewardPremiumValue));
            position.x += rewardSpacingX;
            rewardPremium.transform.localPosition = position;
        }

        GameObject bottleSlot = Resources.Load<GameObject>("GUI/Prefabs/BottleSlot");
        foreach (EnumWithValue<Bottle> bottleReward in questInfo.RewardBottles)
        {
            GameObject bottlePrefab = Instantiate(bottleSlot);
            BottleButtonScript bottleScript = bottlePrefab.GetComponent<BottleButtonReferenceScript>().childScript;
            bottleScript.parentSlot = bottlePrefab;

            // Children of the reward card, so they deactivate when its close button hides it.
            bottlePrefab.transform.parent = rewardWindow.transform;
            position.x += rewardSpacingX;
            bottlePrefab.transform.localPosition = position;
            bottlePrefab.transform.localScale = rewardExp.transform.localScale;

            bottleScript.SetBottle(bottleReward.Enum, bottleReward.Value);
            bottleScript.Disable(Color.white);

            bottlePrefabs.Add(bottlePrefab);
        }

        rewardWindow.SetActive(true);
    }
    #endregion
    /// <summary>
    /// Applies the scroll to y only and forwards changes in the click ban to every entry. It relies
    /// on the fields created in OnWindowManagerStart.
    /// </summary>
    private void Update() {
        //COLLECTION
        if (scrollManagerY.IsScrollChanged) {
            scrollableContainer.transform.localPosition = new Vector3(0, scrollManagerY.Scroll, 0);
        }
        if(scrollManagerY.IsClickBanChanged) {
            foreach(ActiveQuestEntryScript script in allEntries) {
                script.SetClickAllowed = scrollManagerY.IsClickAllowed;
            }
        }
    }
}
