/*
 * Shows a scrolling list whose first row is the current invader, followed by the player's player
 * influences, then guild influences, then empty or buy-slot placeholders, all inside a vertically
 * clipped area. SetInfluencesFromData rebuilds every row from server data. RefreshInvadedWP and
 * RefreshIncomes update rows already in place, and RefreshScroll recomputes the scroll limits.
 * Update then positions every row each frame and hides rows that fall fully outside the clip area.
 * Update also counts down a timer and sends one lightweight refresh request, and RefreshSync must
 * be called to arm it again. Totals and the collect button state are recomputed by RefreshWPValue
 * after every data change.
 */
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Core;
using System.Linq;
using CatlikeCoding.TextBox;

public class InfluencesWindow : GenericWindow
{
    /// <summary>
    /// Seconds between automatic GetInfluencesSimple requests sent from Update.
    /// </summary>
    const float REFRESH_TIME = 15f;

    /// <summary>
    /// Vertical gap added below each row, on top of the row height, in both Update and
    /// RefreshScroll.
    /// </summary>
    const float SPACE_BETWEEN_ITEMS = 0.4f;
    /// <summary>
    /// Starting vertical offset, before the two section labels each add 0.6 to it.
    /// </summary>
    const float OFFSET = 0.15f;

    /// <summary>
    /// In SetInfluencesFromData, index 0 is always the invader row, followed by player rows and
    /// then guild rows. RefreshWPValue and the collect-all request count on that first slot being
    /// the invader.
    /// </summary>
    public List<InfluenceEntryScript> influencesEntries;
    /// <summary>
    /// Placeholder rows placed after all influence rows. When a buy-slot row exists, it is the last
    /// element, and inserts with putLast false go just before it.
    /// </summary>
    public List<InfluenceEmptyEntryScript> influencesEmptyEntries;    

    public TextBoxWidthScript collectValue;
    public TextBoxWidthScript collectLabel;
    public TextBoxWidthScript wisdomPoints;

    public GameObject shaderClippingArea;
    public GameObject influencesList;
    
    /// <summary>
    /// Both objects are created only when the server data contains "M". SetShieldToInvader and
    /// SetOnlineToInvader dereference them without checking.
    /// </summary>
    GameObject invaderShield;
    GameObject invaderOnline;   


    ScrollingManagerY scrollManagerY;        
       
    /// <summary>
    /// Stays 0 until RefreshScroll sees at least one row, then set to 1.25. Update uses it for row
    /// spacing and for visibility tests.
    /// </summary>
    float anyItemHeight;
    float totalItemHeight;

    public TextBox invaderLabel;
    public TextBox myInfluencesLabel;
    public TextBox totalIncomeLabel;

    public Sprite iconOnline;
    public Sprite iconShield;
    public Sprite iconOffline;

    public ButtonScript collectAll;
    public ButtonScript infoButton;

    /// <summary>
    /// Set when collect-all is clicked. While it is true, RefreshWPValue keeps the collect button
    /// disabled and desaturated.
    /// </summary>
    public bool serverSync;

    /// <summary>
    /// True while a simple refresh request is outstanding, so Update does not send it again every
    /// frame after the timer expires.
    /// </summary>
    bool refreshSync = false;
    float refreshTimer;

    public ButtonScript categoryEXP;
    public ButtonScript categorySKILL;
    public ButtonScript categoryEVO;

    public ButtonScript storage;

    public TextBox craftingQueueLabel;

    /// <summary>
    /// Sum of per-hour incomes of the rows counted so far. It is rebuilt in SetInfluencesFromData
    /// and RefreshIncomes, and reduced in RemoveInfluence.
    /// </summary>
    int totalIncome;

    public override void OnWindowManagerStart() {
        // Each category button selects the first training camp, scrolls the camera to its tile and
        // opens crafting at one category. BeforeWindowIsShown hides these three buttons when no
        // training camp is found on the map.
        categoryEXP.OnClickMethod = () => {
            Building b = Map.FindFirstBuildingByType(Building.BUILDING_TYPE.TRAINING_CAMP);
            Map.SelectBuilding((int)b.SavedPosition.x, (int)b.SavedPosition.y);
            DraggableCamera.ScrollCameraToTile((int)b.SavedPosition.x, (int)b.SavedPosition.y);
            ItemCraftingWindow.OpenAtCategory(ItemCraftingWindow.RecipeCategory.EXP);
        };

        categorySKILL.OnClickMethod = () => {
			Building b = Map.FindFirstBuildingByType(Building.BUILDING_TYPE.TRAINING_CAMP);
            Map.SelectBuilding((int)b.SavedPosition.x, (int)b.SavedPosition.y);
            DraggableCamera.ScrollCameraToTile((int)b.SavedPosition.x, (int)b.SavedPosition.y);
            ItemCraftingWindow.OpenAtCategory(ItemCraftingWindow.RecipeCategory.SKILL);
        };

        categoryEVO.OnClickMethod = () => {
			Building b = Map.FindFirstBuildingByType(Building.BUILDING_TYPE.TRAINING_CAMP);
            Map.SelectBuilding((int)b.SavedPosition.x, (int)b.SavedPosition.y);
            DraggableCamera.ScrollCameraToTile((int)b.SavedPosition.x, (int)b.SavedPosition.y);
            ItemCraftingWindow.OpenAtCategory(ItemCraftingWindow.RecipeCategory.EVO);
        };

        // Same flow as the category buttons, but for the main building and the bottles window.
        storage.OnClickMethod = () => {
			Building b = Map.FindFirstBuildingByType(Building.BUILDING_TYPE.MAIN_BUILDING);
            Map.SelectBuilding((int)b.SavedPosition.x, (int)b.SavedPosition.y);
            DraggableCamera.ScrollCameraToTile((int)b.SavedPosition.x, (int)b.SavedPosition.y);
            WindowManager.OpenWindow(WindowType.BOTTLES);
        };

        influencesEntries = new List<InfluenceEntryScript>();
        influencesEmptyEntries = new List<InfluenceEmptyEntryScript>();
        // The scroll manager takes the clip area and the container that it moves. Every row and
        // label is parented to influencesList so that it scrolls.
        scrollManagerY = new ScrollingManagerY(shaderClippingArea, influencesList);

        // Both section labels are parented into the scrolled list, so Update can place them in the
        // same local space as the rows.
        invaderLabel.transform.parent = influencesList.transform;
        invaderLabel.transform.localPosition = StaticDefinition.Vector3Zero;

        myInfluencesLabel.transform.parent = influencesList.transform;
        myInfluencesLabel.transform.localPosition = StaticDefinition.Vector3Zero;

        invaderLabel.SetText("<clipY>" + Translate.Simple("InfluenceWindow.InvaderLabel") + ":");
        myInfluencesLabel.SetText("<clipY>" + Translate.Simple("InfluenceWindow.MyInfluencesLabel") + ":");
        invaderLabel.RenderText();
        myInfluencesLabel.RenderText();

        collectLabel.SetText(Translate.Simple("InfluenceWindow.Collect") + ":");

        // Parented to the my-influences label, so it follows that label's position set in Update,
        // offset to its right.
        totalIncomeLabel.transform.parent = myInfluencesLabel.transform;
        totalIncomeLabel.transform.localPosition = new Vector3(11.41f, 0);

        // serverSync is set before the request, so the next RefreshWPValue disables the button.
        // The count excludes the invader row at index 0; for example, an invader plus 3 influences
        // sends 3.
        collectAll.OnClickMethod = () => {
            serverSync = true;
            MainBuilding.ShowMarker(false);           
            GS_Events.RequestEvent(GS_Events.InfluenceCollect, influencesEntries.Count-1);		
        };
        infoButton.OnClickMethod = () => { InvadersManager.Instance.ShowInfoButtonTutorial(); };
    }

    /// <summary>
    /// Loads hero icons, which OnWindowClose unloads, and requests the full influence list. The
    /// section labels stay hidden until RefreshScroll turns them on.
    /// </summary>
    public override void BeforeWindowIsShown() {
        ManagedAtlas.LoadAtlas(ManagedAtlas.AtlasName.HeroIcons);
        GS_Events.RequestEvent(GS_Events.GetInfluences);

        Title = Translate.Simple("InfluencesWindow.Title");

        // Pushes the clip area into each clipping material, covering sprites, desaturated sprites,
        // text and text symbols, so rows are cut at the window edges.
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);

        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_SYMBOL_CLIP_Y);

        invaderLabel.gameObject.SetActive(false);
        myInfluencesLabel.gameObject.SetActive(false);

        RefreshWPValue();
        refreshTimer = REFRESH_TIME;


        Dictionary<int, Building> trainings = Map.FindAllBuildingsByType(Building.BUILDING_TYPE.TRAINING_CAMP);
        bool somethingOnMap = false;
        // The category buttons are shown only when at least one training camp exists.
        if (trainings.Count > 0) {
            somethingOnMap = true;
        }
        categoryEXP.gameObject.SetActive(somethingOnMap);
        categorySKILL.gameObject.SetActive(somethingOnMap);
        categoryEVO.gameObject.SetActive(somethingOnMap);

        RefreshXPCounts();
    }

    /// <summary>
    /// Shows free crafter slots over the maximum. For example, MaxCrafters 3 with 1 queued item
    /// gives "2/3". Update calls this every frame.
    /// </summary>
    void RefreshXPCounts() {
        int rem = GameData.MaxCrafters - GameData.CraftingArray.Count;
        craftingQueueLabel.SetText(rem + "/" + GameData.MaxCrafters);
        craftingQueueLabel.RenderText();
    }

    /// <summary>
    /// Lays out rows each frame from the current scroll value. Each row sits at Scroll -
    /// i*(1.25+0.4) - 0.2 - yOffest, where yOffest grows by 0.6 at i==0 and again at i==1 for the
    /// two labels. For example, row 0 lands at Scroll-0.95 and row 1 at Scroll-3.2.
    /// </summary>
    void Update() {
        float yOffest = OFFSET;

        // Bottom and top edges of the clip area, in the same local units as the rows.
        float limitMin = scrollManagerY.GetShaderAreaY - (scrollManagerY.GetShaderAreaHeight / 2f);
        float limitMax = scrollManagerY.GetShaderAreaY + (scrollManagerY.GetShaderAreaHeight / 2f);
        

        for (int i = 0; i < (influencesEntries.Count+influencesEmptyEntries.Count); i++) {

            if (i == 0) {
                invaderLabel.transform.localPosition = new Vector3(-5.776f, scrollManagerY.Scroll - (i * anyItemHeight) - yOffest + 0.3f, -0.07f);
                yOffest += 0.6f;
            }

            if (i == 1) {
                // The i==0 step has already raised yOffest from 0.15 to 0.75, so the comparison is
                // true and -0.06 is applied.
                myInfluencesLabel.transform.localPosition = new Vector3(-5.776f, scrollManagerY.Scroll - (i * anyItemHeight) - yOffest + (yOffest > OFFSET ? -0.06f : 0.3f), -0.07f);
                yOffest += 0.6f;
            }


            float finalPosY = scrollManagerY.Scroll - (i * (anyItemHeight + SPACE_BETWEEN_ITEMS)) - 0.2f - yOffest;

            GameObject go = null;

            // Indices past the influence rows map into the empty list by subtracting its count.
            // For example, with 4 influence rows, i=5 gives influencesEmptyEntries[1].
            if (i < influencesEntries.Count) {
                go = influencesEntries[i].gameObject;
                influencesEntries[i].SetClickAllowed(scrollManagerY.IsClickAllowed);
            }
            else {

                go = influencesEmptyEntries[i - influencesEntries.Count].gameObject;
                // Plain empty rows may have no buy button, so the scroll manager's click
                // permission is forwarded only when one exists.
                if (influencesEmptyEntries[i - influencesEntries.Count].buyNewSlot != null) {
                    influencesEmptyEntries[i - influencesEntries.Count].buyNewSlot.SetClickAllowed = scrollManagerY.IsClickAllowed;
                }
            }

            // A row spans finalPosY ± half its height. It is hidden only when it lies wholly below
            // or above the clip area. Partly visible rows stay active and are trimmed by the clip
            // shaders.
            if ((finalPosY + anyItemHeight / 2f < limitMin) || (finalPosY - anyItemHeight / 2f > limitMax)) {
                go.SetActive(false);
            } else {
                go.SetActive(true);
                go.transform.localPosition = new Vector3(0.075f, finalPosY, -0.01f);
            }
        }

        // The timer keeps decreasing after it reaches zero. A request goes out once, and no other
        // goes out until RefreshSync clears refreshSync and resets the timer.
        refreshTimer -= Time.deltaTime;
        if (refreshTimer <= 0 && !refreshSync) {
            refreshSync = true;
            GS_Events.RequestEvent(GS_Events.GetInfluencesSimple);
        }


        RefreshXPCounts();
    }


    /// <summary>
    /// Re-arms the periodic refresh that Update sent.
    /// </summary>
    public void RefreshSync() {
        refreshSync = false;
        refreshTimer = REFRESH_TIME;
    }

    /// <summary>
    /// Rebuilds every row from scratch after ClearList. The invader row is always created first,
    /// even with no invader, in which case its playerID is null. Its might, wisdom, shield and
    /// online icons are filled only when "M" is present. Player rows come from "Inf", then guild
    /// rows from "GuildInf". Empty rows fill the count up to InfluenceLimit, and a buy-slot row is
    /// appended when more slots remain in the cache.
    /// </summary>
    public void SetInfluencesFromData(GSData gsData) {
        IEnumerable<object> playersList = gsData.GetObjectList("Inf");
        IEnumerable<object> guildList = gsData.GetObjectList("GuildInf");

        ClearList();

        
        GameObject prefab = Resources.Load<GameObject>("GUI/Prefabs/InfluenceEntry");
        GameObject prefabEmpty = Resources.Load<GameObject>("GUI/Prefabs/InfluenceEmptyEntry");

        InfluenceEntryScript ies = GameObject.Instantiate(prefab).GetComponent<InfluenceEntryScript>();
        ies.transform.parent = influencesList.transform;
        ies.transform.localPosition = StaticDefinition.Vector3Zero;
        ies.transform.localScale = StaticDefinition.Vector3One;
        influencesEntries.Add(ies);
        ies.enemyInvader = true;
        if (InvadersManager.Instance.InvaderID != null) {
            ies.playerID = InvadersManager.Instance.InvaderID;
            ies.nickStr = InvadersManager.Instance.InvaderNick;
            ies.nick.SetText("<nickNameY>" + ies.nickStr);
            ies.might.SetText(SpecialIcons.GetMightY(0));
            ies.heroID = InvadersManager.Instance.InvaderHero.Id;
            ies.nickLabel.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.EPIC_BANNER);
            ies.enemyInvader = true;
            // Shield and online icons become children of the entry's normalView, so destroying the
            // entry in ClearList removes them too.
            if (gsData.ContainsKey("M")) {
                ies.might.SetText(SpecialIcons.GetMightY(gsData.GetInt("M").Value));
                ies.WPValue = gsData.GetInt("I").Value;
                Vector3 pos = ies.wisdomPoints.transform.localPosition;
                // The invader row shows no hourly income, so the wisdom text is moved to y 0.05
                // and the per-hour text is hidden.
                pos.y = 0.05f;
                ies.wisdomPoints.transform.localPosition = pos;
                ies.wisdomPointsPerHour.gameObject.SetActive(false);

                invaderShield = new GameObject("Shield");
                invaderShield.AddComponent<SpriteRenderer>().sprite = iconShield;
                invaderShield.transform.parent = ies.normalView.transform;
                invaderShield.transform.localPosition = new Vector3(-2.71f, 0.629f, -0.011f);
                invaderShield.transform.localScale = new Vector3(0.157643f, 0.1576429f, 1f);
                // Called only after invaderShield is assigned, because SetShieldToInvader uses it
                // directly.
                SetShieldToInvader(gsData.GetBoolean("S").Value);

                invaderOnline = new GameObject("Online");
                invaderOnline.AddComponent<SpriteRenderer>();
                // The SpriteRenderer is added first, because SetOnlineToInvader reads it to swap
                // the sprite.
                SetOnlineToInvader(gsData.GetBoolean("O").Value);

                invaderOnline.transform.parent = ies.normalView.transform;
                invaderOnline.transform.localPosition = new Vector3(-2.71f, 0.210f, -0.011f);
                invaderOnline.transform.localScale = new Vector3(0.8391046f, 0.8391045f, 1f);

                // Gives the new icons the clip material, so they are cut at the scroll edges like
                // the rest of the row.
                SpecialMath.SetChildAndParentMaterials(invaderShield, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
                SpecialMath.SetChildAndParentMaterials(invaderOnline, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
            }
        } else {
            ies.playerID = null;
        }
        ies.Initialize();
        // Reset after the invader row, so only player and guild incomes are summed.
        totalIncome = 0;

        foreach (IDictionary<string, object> data in playersList) {
            ies = GameObject.Instantiate(prefab).GetComponent<InfluenceEntryScript>();
            influencesEntries.Add(ies);

            ies.playerID = data["ID"].ToString();

            // A null name falls back to an anonymous name generated from the player ID.
            ies.nickStr = (data["N"] == null ? SpecialMath.GenerateAnonymousName(ies.playerID) : data["N"].ToString());
            ies.nick.SetText("<nickNameY>" + ies.nickStr);

            ies.might.SetText(SpecialIcons.GetMightY(SpecialMath.ToInt(data["M"])));
            ies.WPValue = SpecialMath.ToInt(data["I"]);

            int income = SpecialMath.ToInt(data["IH"]);
            totalIncome += income;
            ies.Income = income;

            ies.heroID = SpecialMath.ToInt(data["H"]);
            ies.transform.parent = influencesList.transform;
            ies.transform.localPosition = StaticDefinition.Vector3Zero;
            ies.transform.localScale = StaticDefinition.Vector3One;
            ies.Initialize();
        }

        foreach (IDictionary<string, object> guild in guildList) {
            ies = GameObject.Instantiate(prefab).GetComponent<InfluenceEntryScript>();
            influencesEntries.Add(ies);

            // Guild rows get the shared guild name and no player ID from the data.
            // RefreshInvadedWP and RefreshIncomes match them by heroID.
            ies.isGuildInfluence = true;
            ies.guildName.SetText("<cyanY>" + GameData.GuildName);
            ies.WPValue = SpecialMath.ToInt(guild["I"]);

            int income = SpecialMath.ToInt(guild["IH"]);
            totalIncome += income;
            ies.Income = income;

            ies.heroID = SpecialMath.ToInt(guild["H"]);
            ies.transform.parent = influencesList.transform;
            ies.transform.localPosition = StaticDefinition.Vector3Zero;
            ies.transform.localScale = StaticDefinition.Vector3One;
            ies.Initialize();
        }

        totalIncomeLabel.SetTextWithRender("<clipY>" + SpecialIcons.GetKnowledgeY(totalIncome) + "/" + Translate.Simple("Info.Hour"));


        string emptyLabel = "<clipY>" + Translate.Simple("ToolTip.Empty");

        // Fills the remaining capacity. For example, limit 5 with 2 players and 1 guild row adds 2
        // empty rows; if the count is already at or above the limit, none are added.
        for (int i = playersList.Count() + guildList.Count(); i < InvadersManager.Instance.InfluenceLimit; i++) {
            AddEmptySlot(prefabEmpty, false, emptyLabel);
        }

        // Appends the buy row last while more slots are listed in the cache. For example, limit 5
        // and 7 cached slot entries gives 4 < 7, so a buy row is added.
        if ((InvadersManager.Instance.InfluenceLimit - 1) < CacheManager.ReadMisc(MiscCache.INFLUENCE_SLOTS).Count) {
            AddEmptySlot(prefabEmpty, true);
        }


        RefreshScroll();
    }

    /// <summary>
    /// Creates one placeholder row, labelled only when a label is given. With putLast false it is
    /// inserted before the current last element, which needs a non-empty list; callers use this to
    /// keep a buy row at the end.
    /// </summary>
    void AddEmptySlot(GameObject srcPrefab, bool isBuyButton, string label = null, bool putLast = true) {
        InfluenceEmptyEntryScript empty = GameObject.Instantiate(srcPrefab).GetComponent<InfluenceEmptyEntryScript>();
        if (label != null) {
            empty.label.SetTextWithRender(label);
        }
        empty.ManualActivate(isBuyButton);

        if (putLast) {
            influencesEmptyEntries.Add(empty);
        } else {
            influencesEmptyEntries.Insert(influencesEmptyEntries.Count - 1, empty);
        }

        empty.transform.parent = influencesList.transform;
        empty.transform.localPosition = StaticDefinition.Vector3Zero;
        empty.transform.localScale = StaticDefinition.Vector3One;
    }

    /// <summary>
    /// Updates wisdom values in place. Players are matched by playerID string and guild rows by the
    /// "ID" value against heroID. Rows missing from the data keep their old values.
    /// </summary>
    public void RefreshInvadedWP(GSData gsData) {
        IEnumerable<object> playersList = gsData.GetObjectList("Inf");

        foreach (IDictionary<string, object> data in playersList) {
            string pID = data["ID"].ToString();
            foreach (InfluenceEntryScript ies in influencesEntries) {
                if (pID == ies.playerID) {
                    ies.WPValue = SpecialMath.ToInt(data["I"]);
                    break;
                }
            }
        }



        playersList = gsData.GetObjectList("GuildInf");

        foreach (IDictionary<string, object> data in playersList) {
            int heroID = SpecialMath.ToInt(data["ID"]);

            foreach (InfluenceEntryScript ies in influencesEntries) {
                // heroID can be null after the invader is cleared, and a null nullable int never
                // equals an int, so such rows are skipped.
                if (heroID == ies.heroID) {
                    ies.WPValue = SpecialMath.ToInt(data["I"]);
                    break;
                }
            }
        }
        RefreshWPValue();
    }

    /// <summary>
    /// Rebuilds totalIncome only from rows matched in "Incomes". A row matches by player ID, or,
    /// for guild rows only, by "HID". Unmatched rows keep their Income but drop out of the total.
    /// </summary>
    public void RefreshIncomes(GSData gsData) {
        IEnumerable<object> playersList = gsData.GetObjectList("Incomes");
        totalIncome = 0;
        foreach (IDictionary<string, object> data in playersList) {

            string pID = null;
            int hID = -1;

            if (data.ContainsKey("ID")) {
                pID = data["ID"].ToString();
            }

            if (data.ContainsKey("HID")) {
                hID = SpecialMath.ToInt(data["HID"]);
            }

            foreach (InfluenceEntryScript ies in influencesEntries) {
                // hID keeps -1 when "HID" is absent, and pID stays null when "ID" is absent, so a
                // data row with neither key matches no entry.
                if ((pID != null && pID == ies.playerID) || (ies.isGuildInfluence == true && hID != -1 && ies.heroID == hID)) {
                    int income = SpecialMath.ToInt(data["I"]);
                    totalIncome += income;
                    ies.Income = income;
                    break;
                }
            }
        }
        totalIncomeLabel.SetTextWithRender("<clipY>" + SpecialIcons.GetKnowledgeY(totalIncome) + "/" + Translate.Simple("Info.Hour"));
        RefreshWPValue();
    }

    /// <summary>
    /// Shows the player's whole experience pool, not the amount collectable from influences.
    /// </summary>
    public void RefreshTotalWPValue() {
		wisdomPoints.SetText(SpecialMath.FormatNumber(GameData.ExperiencePool)+"<symbols>K</>");
	}

    void RefreshWPValue() {
        RefreshTotalWPValue();

        // Skips index 0, the invader row. The clamp gives 0 when the list is still empty before
        // data arrives.
        int firstIndex = 1;
        int showInfluence = Mathf.Max(0, influencesEntries.Count- firstIndex);

        // The bonus is scaled by 100 to show a percentage for the current influence limit.
        myInfluencesLabel.SetText("<clipY>" + Translate.Simple("InfluenceWindow.MyInfluencesLabel") +" ("+ showInfluence+"/"+InvadersManager.Instance.InfluenceLimit + ") +"+ (InvadersManager.Instance.GetBonusExp(InvadersManager.Instance.InfluenceLimit) * 100f) +"%<symbolsy>E</>:");
        myInfluencesLabel.RenderText();

        int collect = 0;
        int max = 0;
        for (int i = firstIndex; i < influencesEntries.Count; i++) {
            // The maximum sums a fixed cap per row: 500 for a guild row and 2500 for a player row.
            // For example, 2 players and 1 guild give 5500.
            max += influencesEntries[i].isGuildInfluence == true ? 500 : 2500;
            collect += influencesEntries[i].WPValue;
        }
        collectValue.SetText(SpecialMath.FormatNumber(collect) + "/" + SpecialMath.FormatNumber(max) + "<symbols>K</>");
        // Disabled while a collect request is outstanding or when nothing is collectable, and
        // shown with the desaturated material.
        if (serverSync || collect == 0) {
            collectAll.Disable();
            SpecialMath.SetChildAndParentMaterials(collectAll.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
        } else {
            collectAll.Enable();
            SpecialMath.SetChildAndParentMaterials(collectAll.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
        }
    }

    /// <summary>
    /// Zeroes every row except the invader.
    /// </summary>
    public void SetAllWPToZero() {
        foreach (InfluenceEntryScript ies in influencesEntries) {
            if (!ies.enemyInvader) {
                ies.WPValue = 0;
            }
        }
        RefreshWPValue();
    }

    /// <summary>
    /// Recomputes content height and scroll limits. The invader label is always shown and adds 0.6.
    /// The my-influences label is shown and adds another 0.6 only when there are more than one row,
    /// matching Update. For example, 6 rows give 6*1.25+6*0.4+0.15+1.2 = 11.25.
    /// </summary>
    void RefreshScroll(bool scrollUp = true) {
        invaderLabel.gameObject.SetActive(false);
        myInfluencesLabel.gameObject.SetActive(false);

        int count = influencesEntries.Count + influencesEmptyEntries.Count;

        if (count > 0) {
            anyItemHeight = 1.25f;
            totalItemHeight = anyItemHeight * (count) + SPACE_BETWEEN_ITEMS * (count);
        } else {
            anyItemHeight = 0;
            totalItemHeight = 0;
        }

        float yOffset = OFFSET;

        yOffset += 0.6f;

        invaderLabel.gameObject.SetActive(true);
        if (count > 1) {
            yOffset += 0.6f;
            myInfluencesLabel.gameObject.SetActive(true);
        }

        totalItemHeight += yOffset;

        // Short lists are padded to the clip height, so the limits below stay ordered.
        if (totalItemHeight < scrollManagerY.GetShaderAreaHeight) {
            totalItemHeight = scrollManagerY.GetShaderAreaHeight;
        }

        // The top limit puts the first row's centre half a row below the top edge of the clip
        // area. The bottom limit adds the content height beyond one screen.
        scrollManagerY.SetSoftScrollLimitTop = scrollManagerY.GetShaderAreaHeight / 2f - anyItemHeight / 2f + scrollManagerY.GetShaderAreaY;
        scrollManagerY.SetSoftScrollLimitBot = -scrollManagerY.GetShaderAreaHeight / 2f + totalItemHeight - anyItemHeight / 2f + scrollManagerY.GetShaderAreaY;

        // Clamped so the bottom limit is never above the top limit.
        if (scrollManagerY.GetSoftScrollLimitBot < scrollManagerY.GetSoftScrollLimitTop) {
            scrollManagerY.SetSoftScrollLimitBot = scrollManagerY.GetSoftScrollLimitTop;
        }

        // BuyNewSlot passes false so the list jumps to the bottom, where the new slot appears.
        if (scrollUp) {
            scrollManagerY.SetScrollToSoftLimitTop();
        } else {
            scrollManagerY.SetScrollToSoftLimitBot();
        }
        RefreshWPValue();
    }

    /// <summary>
    /// Destroys the row objects, then clears both lists so that no destroyed references remain.
    /// </summary>
    void ClearList() {
        foreach (InfluenceEntryScript ies in influencesEntries) {
            GameObject.Destroy(ies.gameObject);
        }
        foreach(InfluenceEmptyEntryScript iees in influencesEmptyEntries) {
            GameObject.Destroy(iees.gameObject);
        }

        influencesEntries.Clear();
        influencesEmptyEntries.Clear();
    }

    //First game object on the list is invader, not influence
    public void RemoveInfluence(int heroID) {
        // Removes the first row whose heroID matches, and this can be the invader row at index 0.
        for (int k = 0; k < influencesEntries.Count; k++) {
            if (influencesEntries[k].heroID == heroID) {
                RemoveInfluence(influencesEntries[k]);
                return;
            }
        }
    }

    /// <summary>
    /// Returns the playerID of the first row with a matching heroID, or null when none matches.
    /// </summary>
    public string FindPlayerIDByInvaderHeroID(int heroID) {
        for (int k = 0; k < influencesEntries.Count; k++) {
            if (influencesEntries[k].heroID == heroID) {
                return influencesEntries[k].playerID;
            }
        }
        return null;
    }

    //First game object on the list is invader, not influence
    public void RemoveInfluence(InfluenceEntryScript ies) {
        // A normal row is replaced by an empty slot. The slot goes at the end, or just before a
        // buy row when one is last, and the row's income is subtracted from the total. The invader
        // row is only cleared and re-initialised, so it keeps its place at index 0.
        if (!ies.enemyInvader) {
            bool putLast = influencesEmptyEntries.Count == 0;
            if (!putLast && influencesEmptyEntries[influencesEmptyEntries.Count - 1].buyNewSlot == null) {
                putLast = true;
            }
            AddEmptySlot(Resources.Load<GameObject>("GUI/Prefabs/InfluenceEmptyEntry"), false, "<clipY>" + Translate.Simple("ToolTip.Empty"), putLast);
            totalIncome -= ies.Income;
            totalIncomeLabel.SetTextWithRender("<clipY>" + SpecialIcons.GetKnowledgeY(totalIncome) + "/" + Translate.Simple("Info.Hour"));
            GameObject.Destroy(ies.gameObject);
            influencesEntries.Remove(ies);
        } else {
            ies.playerID = null;
            ies.heroID = null;
            ies.Initialize();
        }
        RefreshWPValue();
    }

    /// <summary>
    /// Undoes BeforeWindowIsShown by destroying all rows and unloading the hero icon atlas.
    /// </summary>
    public override void OnWindowClose() {
        ClearList();
        ManagedAtlas.UnloadAtlas(ManagedAtlas.AtlasName.HeroIcons);
    }

    /// <summary>
    /// Needs invaderShield, which SetInfluencesFromData creates only when the data has "M".
    /// </summary>
    public void SetShieldToInvader(bool isActive) {
        invaderShield.SetActive(isActive);
    }
    
    public void SetOnlineToInvader(bool isOnline) {
        invaderOnline.GetComponent<SpriteRenderer>().sprite = (isOnline ? iconOnline : iconOffline);
    }

    /// <summary>
    /// Inserts a new empty row before the buy row. If no further slots remain in the cache, the buy
    /// row, now last, is destroyed and removed; otherwise its cost label is refreshed. The view
    /// then scrolls to the bottom.
    /// </summary>
    public void BuyNewSlot() {
        AddEmptySlot(Resources.Load<GameObject>("GUI/Prefabs/InfluenceEmptyEntry"), false, "<clipY>" + Translate.Simple("ToolTip.Empty"), false);

        if ((InvadersManager.Instance.InfluenceLimit - 1) >= CacheManager.ReadMisc(MiscCache.INFLUENCE_SLOTS).Count) {
            Destroy(influencesEmptyEntries[influencesEmptyEntries.Count - 1].gameObject);
            influencesEmptyEntries.RemoveAt(influencesEmptyEntries.Count - 1);
        } else {
            influencesEmptyEntries[influencesEmptyEntries.Count - 1].SetCostLabel();
        }

        RefreshScroll(false);
    }

    /// <summary>
    /// Triggers the click handler of the first placeholder row's buy button, if that handler is
    /// set.
    /// </summary>
    public void ClickOnEmptySlot() {
        if (influencesEmptyEntries.Count > 0 && influencesEmptyEntries[0].buyNewSlot.OnClickMethod != null) {
            influencesEmptyEntries[0].buyNewSlot.OnClickMethod();
        }
    }
}
