/*
 * Shows the quest board entry picked by SelectedQuest, along with a horizontally scrolling strip
 * of heroes who may take that quest. Each time the window is shown, LoadQuest fills the name,
 * description, requirements and reward icons. A fresh container of hero avatars is then built, and
 * the scroll limits are derived from its width. Update moves that container with the scroll value
 * and toggles avatar clicks when the scroll manager's click ban changes. The change-quest button
 * is rebound on every show. OnWindowManagerStart must run first, because it creates the lists and
 * the scroll manager that the other methods use.
 */
using UnityEngine;
using CatlikeCoding.TextBox;
using System.Collections.Generic;
using System.Linq;

public class QuestDetailsWindow : GenericWindow {

    #region INSPECTOR
    #region LABELS
    public TextBox nameLabel;
    public TextBox descriptionLabel;
    public TextBox detailsLabel;

    public TextBox noHeroLabel;

    #endregion

    #region OBJECTS

    public GameObject shaderClippingArea;

    #endregion

    #region EXP,TROPHIES AND PREMIUM
    public TextBoxWidthScript expValueLabel;
    public TextBoxWidthScript trophiesValueLabel;
    public TextBoxWidthScript premiumValueLabel;
	public TextBoxWidthScript changeLabel;
	public TextBoxWidthScript changeLabelCost;
	
    public GameObject expObject;
    public GameObject trophiesObject;
    public GameObject premiumObject;
	
	public TextBox selectHero;
	
	public ButtonScript changeQuest;
    #endregion

    #endregion

    #region VARIABLES
    /// <summary>
    /// Horizontal step between neighbouring reward slots, taken from the inspector layout of the
    /// exp and trophies objects. LoadQuest places premium and bottle icons at whole multiples of
    /// this step to the right of exp.
    /// </summary>
    private float spacingX;

    /// <summary>
    /// Bottle reward slots made by the last LoadQuest. They are parented to the window itself, so
    /// this list is the only handle used to destroy them before the next quest is loaded.
    /// </summary>
    private List<GameObject> bottlePrefabs;
    /// <summary>
    /// Avatars of the current strip. Update sets their click permission from the scroll manager,
    /// and BeforeWindowIsShown clears the list when it rebuilds the strip.
    /// </summary>
    private List<ButtonScript> allowedClicks;

    //COLLECTION
    private GameObject miniContainer;

    //SHADER CLIPPING SCROLLING
    private ScrollingManagerX scrollManagerX;

    //STATIC
    public static int SelectedQuest { get; set; }
    #endregion

    #region MONO
    override public void OnWindowManagerStart() {
        // Measured once, so the inspector placement of trophiesObject defines the slot step.
        // LoadQuest never moves trophiesObject, so it always stays exactly one step right of exp.
        spacingX = trophiesObject.transform.localPosition.x - expObject.transform.localPosition.x;

        bottlePrefabs = new List<GameObject>();

        scrollManagerX = new ScrollingManagerX(shaderClippingArea, gameObject);

        allowedClicks = new List<ButtonScript>();

        selectHero.SetText("<lightBrown>" + Translate.Simple("QuestWindow.SelectHero") + ":</>");
        selectHero.RenderText();

        noHeroLabel.SetText(Translate.Simple("QuestWindow.NoHero"));
        noHeroLabel.RenderText();
    }

    override public void BeforeWindowIsShown() {
        Title = Translate.Simple("QuestWindow.Title");

        // SelectedQuest is an index into the board, set by QuestItemScript just before it opens
        // this window. An index outside the board's range throws here.
        QuestManager.QuestOnBoard questOnBoard = QuestManager.QuestsOnBoard[SelectedQuest];

        LoadQuest(questOnBoard);

        GameObject miniPrefab = Resources.Load<GameObject>("GUI/Prefabs/AvatarMiniature");

        //COLLECTION
        if (miniContainer != null)
        {
            // The previous strip is dropped as a whole. Unity defers Destroy to the end of the
            // frame, so the old container still exists while the new one is built below.
            Destroy(miniContainer);
        }

        allowedClicks.Clear();

        // The container starts at the clipping area's position. Update later overwrites only its
        // local x with the scroll value.
        miniContainer = new GameObject("MiniContainer");
        miniContainer.transform.parent = transform;
        miniContainer.transform.position = shaderClippingArea.transform.position;

        // Centre of the next avatar. It starts at half of the 1.6 step so that offset minus 0.8
        // later equals the strip width; e.g. three avatars sit at 0.8, 2.4 and 4.0 and leave
        // offset at 5.6, giving a width of 4.8.
        float offset = 0.8f;

        Material clipXMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X);

	    // Stays true only if no hero passes the filter below, and in that case the no-hero label
	    // is shown.
	    bool noHeroes = true;

        // Heroes on a platform come first (false sorts before true), then lower Rarity values,
        // then higher levels. For example, two equal-rarity heroes off a platform at levels 7 and
        // 3 list 7 before 3, and both come after any platform hero.
        var enumOrderedHeroes = HeroManager.OrderOfHeroes
											.OrderBy((heroID) => !HeroManager.DictionaryOfHeroes[heroID].IsOnPlatform)
											.ThenBy((heroID) => (int)HeroManager.DictionaryOfHeroes[heroID].Rarity)
											.ThenBy((heroID) => -HeroManager.DictionaryOfHeroes[heroID].Level)
											.ToList();

        Hero hero;
        foreach (int heroID in enumOrderedHeroes) {
            if (!HeroManager.DictionaryOfHeroes.TryGetValue(heroID, out hero)) {
                throw new UnityException("Problem w ładowaniu danych.");
            }
            // An avatar is made only for a hero who meets the quest's requirements, is not already
            // questing, is not an invader, and whose id is not -10000.
            if (QuestManager.CheckRequirements(hero, questOnBoard.name) && !QuestManager.IsHeroQuesting(hero.Id) && hero.Id != -10000 && !hero.Invader) {

                GameObject miniAvatar = Instantiate(miniPrefab);
                AvatarMiniatureScript miniScript = miniAvatar.GetComponent<AvatarMiniatureScript>();

                if (HeroManager.FindHeroOnPlatforms(hero.Id)) {
                    miniScript.SetOnPlatformIcon();
                }

                // Every avatar uses the CLIP_X material, whose clipping values are pushed by
                // UpdateShaderProperties at the end of this method.
                miniScript.SetMaterials(clipXMaterial, "clipX", hero.SkinMetaData, AutoClip.X);
                miniScript.SetAvatar(hero.HeroType, hero.Rarity, hero.Stars);
                miniScript.SetLevel(hero.Level);
                miniScript.SetScale(0.65f);

                miniScript.SetShaderProperties(scrollManagerX.GetLeftShaderValue, scrollManagerX.GetRightShaderValue);

                miniScript.transform.parent = miniContainer.transform;
                miniScript.transform.localPosition = new Vector3(offset, 0, 0);

                // The click handler gets the hero id and this board entry, and the avatar's click
                // is routed to it below.
                QuestAcceptScript onClickScript = miniAvatar.AddComponent<QuestAcceptScript>();
                onClickScript.heroID = hero.Id;
                onClickScript.questOnBoard = questOnBoard;

                //GUI
                miniScript.OnClickMethod = onClickScript.OnClick;

                offset += 1.6f;

                // Registered so Update can switch this avatar's clicks off while the scroll
                // manager bans clicks.
                allowedClicks.Add(miniScript);
				noHeroes = false;
            }
        }
		
		noHeroLabel.gameObject.SetActive(noHeroes);

        // Total strip width, because the last increment overshoots by half a step: offset 5.6
        // after three avatars gives 4.8.
        float heroContainerWidth = offset - 0.8f;

        // In scroll terms, leftLimit puts the strip's right end at the area's right edge, and
        // rightLimit puts its left end at the area's left edge. For example, an area 4 wide at x 0
        // with a strip 4.8 wide gives -2.8 and -2, so the strip can move by 0.8.
        float leftLimit = -heroContainerWidth + scrollManagerX.GetShaderAreaWidth / 2f + scrollManagerX.GetShaderAreaX;
        float rightLimit = -scrollManagerX.GetShaderAreaWidth / 2f + scrollManagerX.GetShaderAreaX;

        if (heroContainerWidth >= scrollManagerX.GetShaderAreaWidth) {
            scrollManagerX.SetSoftScrollLimitLeft = leftLimit;
        } else {
            // A strip narrower than the area would otherwise get a left limit to the right of its
            // right limit. Subtracting the gap makes the two limits equal: a width of 3.2 in an
            // area 4 wide gives -1.2 - 0.8 = -2, so the strip cannot scroll.
            scrollManagerX.SetSoftScrollLimitLeft = leftLimit - (scrollManagerX.GetShaderAreaWidth - heroContainerWidth);
        }
        scrollManagerX.SetSoftScrollLimitRight = rightLimit;

        // Starting at the right limit places the first, highest-sorted avatar at the area's left
        // edge.
        scrollManagerX.SetScrollToSoftLimitRight();
		
		// The label shows the cost read now, while the click handler reads the cost again when the
		// button is pressed.
		changeLabelCost.SetText(QuestManager.GetCurrentSingleResetCost() + "<symbols>$</>");
		// Rebound on every show. The handler reads SelectedQuest only when the confirm step runs,
		// not at binding time.
		changeQuest.OnClickMethod =
			() =>
			{
				int premiumCost = QuestManager.GetCurrentSingleResetCost();

                if(GameData.Premium<premiumCost)
                {
                    // The shortfall shown in the dialog; for example, a cost of 50 with 30 premium
                    // gives 20.
                    int  fun = premiumCost - GameData.Premium;

                    DialogWindow.AddMessage( Translate.Simple("Dialog.NoPremiumTitle"),
                                            Translate.VarMultiline("Dialog.NoPremiumBody", fun.FormatNumber()),
                                            () =>
                    {
                        // LastAction is set before the shop opens. When it runs, it reopens this
                        // window and repeats this click handler, which checks the balance again.
                        DialogWindow.LastAction = () =>
                        {
                            WindowManager.OpenWindow(WindowType.QUEST_DETAILS);
                            changeQuest.OnClickMethod();
                        };
                        WindowManager.OpenShopAtPremium();
                    },true);
                }
                else
                {

                    DialogWindow.AddMessage(Translate.Simple("Dialog.ChangeQuest.Title"),
                                            Translate.VarMultiline("Dialog.ChangeQuest.Body", premiumCost.FormatNumber() + "<symbols>$</>"),
                                   () =>
                                   {
                                       // The quest change is requested only if SpendPremium
                                       // returns true; otherwise the confirm does nothing.
                                       if (GameData.SpendPremium(premiumCost))
                                       {
                                           // This lock object is passed to RequestEvent together
                                           // with the quest number, and its shield is black at 75%
                                           // opacity.
                                           LockItem questChange = GlobalLock.Create();
                                           questChange.text = Translate.Simple("OneMoment");
                                           questChange.shieldColor = new Color(0, 0, 0, 0.75f);
                                           questChange.minimalTime = 0f;

                                           // The board entry's id loses its first character and
                                           // the rest is parsed as an int, so an id like "x7"
                                           // sends 7. A non-numeric remainder makes int.Parse
                                           // throw.
                                           GS_Events.RequestEvent(GS_Events.QuestChange, int.Parse(QuestManager.QuestsOnBoard[SelectedQuest].id.Substring(1)), questChange);
                                       }
                                   },true);
                }
			};
		
		changeLabel.SetText(Translate.Simple("Quests.ChangeQuest"));
		
        //SHADER CLIPPING
        scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.CLIP_X);
        scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X);
        scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_X);
        scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_SYMBOL_CLIP_X);
    }
    #endregion MONO

    /// <summary>
    /// Runs every frame and uses scrollManagerX, so OnWindowManagerStart must have run. It also
    /// uses miniContainer, which exists only after the window has been shown once.
    /// </summary>
    private void Update() {
        //COLLECTION
        if (scrollManagerX.IsScrollChanged) {
            // Only x follows the scroll; y and z keep the container's placement at the clipping
            // area.
            miniContainer.transform.localPosition = new Vector3(scrollManagerX.Scroll, miniContainer.transform.localPosition.y, miniContainer.transform.localPosition.z);
        }

        if(scrollManagerX.IsClickBanChanged) {
            foreach(ButtonScript script in allowedClicks) {
                script.SetClickAllowed = scrollManagerX.IsClickAllowed;
            }
        }
    }

    #region QUEST
    /// <summary>
    /// Lays out reward icons from left to right starting at the exp slot. Exp always shows,
    /// trophies and premium show only when nonzero, and then each bottle reward gets its own slot.
    /// objectsOnTheRight counts the filled slots, so each next icon lands one spacingX further
    /// right.
    /// </summary>
    private void LoadQuest(QuestManager.QuestOnBoard questOnBoard) {

        // Bottles from the previous quest are destroyed first; the other reward objects are reused
        // and only toggled.
        foreach (GameObject prefab in bottlePrefabs) {
            Destroy(prefab);
        }
        bottlePrefabs.Clear();

        SetName(Translate.Simple(questOnBoard.name + ".Name"));
        SetDescription(Translate.Simple(questOnBoard.name + ".Desc"));

        var metaInfo = QuestManager.GetQuestMetadata(questOnBoard.name);

        string requirementsString = string.Empty;
        bool noRequirements = true;

        foreach (EnumWithValue<QuestManager.QuestRequirement> req in metaInfo.Requirements) {
            // Each requirement is translated with its value and appended in metadata order.
            requirementsString += Translate.WithParams("QuestRequirement." + req.Enum, QuestManager.GetTranslatedRequirementValue(req));
            noRequirements = false;
        }

        // An empty requirement list shows the QuestRequirement.None text instead of nothing.
        if (noRequirements) {
            requirementsString = Translate.Simple("QuestRequirement.None");
        }

        SetDetails(requirementsString, (int)metaInfo.Duration);

        expValueLabel.SetText(SpecialMath.FormatNumber(questOnBoard.xpReward));

        int objectsOnTheRight = 1; //EXP

        //TROPHIES
        if (questOnBoard.trophiesReward == 0) {
            // With no trophies, that slot is left for premium: objectsOnTheRight stays 1, so
            // premium lands one spacingX right of exp.
            trophiesObject.SetActive(false);
        } else {
            trophiesObject.SetActive(true);
            trophiesValueLabel.SetText(SpecialMath.FormatNumber(questOnBoard.trophiesReward));
            objectsOnTheRight += 1;
        }

        //PREMIUM
        if (metaInfo.RewardPremiumValue == 0) {
            premiumObject.SetActive(false);
        } else {
            premiumObject.SetActive(true);
            // For example, with trophies shown objectsOnTheRight is 2, so premium sits two steps
            // right of exp.
            Vector3 position = expObject.transform.localPosition;
            position.x += spacingX * objectsOnTheRight;
            premiumObject.transform.localPosition = position;
            premiumValueLabel.SetText(SpecialMath.FormatNumber(metaInfo.RewardPremiumValue));
            objectsOnTheRight += 1;
        }

        //BOTTLES
        GameObject bottleSlot = Resources.Load<GameObject>("GUI/Prefabs/BottleSlot");
        foreach (EnumWithValue<Bottle> bottleReward in metaInfo.RewardBottles) {
            GameObject bottlePrefab = Instantiate(bottleSlot);
            // The slot's reference component leads to the bottle script, which is then told its
            // own slot root.
            BottleButtonScript bottleScript = bottlePrefab.GetComponent<BottleButtonReferenceScript>().childScript;
            bottleScript.parentSlot = bottlePrefab;

            // Parented to the window rather than to expObject, and given expObject's local scale
            // so it matches the other reward icons.
            bottlePrefab.transform.parent = transform;
            Vector3 position = expObject.transform.localPosition;
            position.x += spacingX * objectsOnTheRight;
            // Each bottle advances the count, so exp, trophies, premium and two bottles occupy
            // steps 0 to 4.
            objectsOnTheRight++;
            bottlePrefab.transform.localPosition = position;
            bottlePrefab.transform.localScale = expObject.transform.localScale;

            bottleScript.SetBottle(bottleReward.Enum, bottleReward.Value);
            bottleScript.Disable(Color.white);

            bottlePrefabs.Add(bottlePrefab);
        }
    }

    private void SetName(string name) {
        nameLabel.SetText("<nickName>" + name);
        nameLabel.RenderText();
    }

    private void SetDescription(string descr) {
        descriptionLabel.SetText(descr);
        descriptionLabel.RenderText();
    }

    /// <summary>
    /// Builds three lines: requirements, duration, and a rewards heading whose values are the icon
    /// slots LoadQuest lays out. Each heading uses the lightBrown style, which is closed before its
    /// value.
    /// </summary>
    private void SetDetails(string requirement, int duration) {

        var builder = new System.Text.StringBuilder();

        //requirements
        builder.Append("<lightBrown>");
        builder.Append(Translate.Simple("QuestWindow.Requirement"));
        builder.Append(":</> ");
        builder.AppendLine(requirement);

        //time
        builder.Append("<lightBrown>");
        builder.Append(Translate.Simple("QuestWindow.Duration"));
        builder.Append(":</> ");
        builder.AppendLine(duration.FormatNoZeros());

        //rewards:
        builder.Append("<lightBrown>");
        builder.Append(Translate.Simple("QuestWindow.Rewards"));
        builder.AppendLine(":</>");

        detailsLabel.SetText(builder.ToString());
        detailsLabel.RenderText();
    }
    #endregion QUEST CODE
}
