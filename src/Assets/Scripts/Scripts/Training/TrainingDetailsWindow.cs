using UnityEngine;
using CatlikeCoding.TextBox;
using System.Collections.Generic;

/// <summary>
/// Training Window.
/// </summary>
public class TrainingDetailsWindow : GenericWindow
{

    /// <summary>
    /// If you close window and open it again, last opeend unit type is saved in player settings.
    /// </summary>
	private const string PLAYER_PREFS_KEY = "TrainingDetailsWindow.LastUnit";


    /// <summary>
    /// Training part color change speed.
    /// </summary>
	private const float CHANGE_COLOR_SPEED = 0.9f;

    /// <summary>
    /// Gets or sets the active unit. Every time is called value saved in player prefs.
    /// </summary>
    /// <value>The active unit.</value>
	public Unit.UnitType ActiveUnit
	{
		get
		{
			return activeUnit;
		}

		set
		{
            if (activeUnit != Unit.UnitType.UNKNOWN)
            {
                // remove highlight from old unit
                GlowScript.DeleteGlow(miniatures[(int)(activeUnit - 1)].frame.gameObject);
            }
			
			activeUnit = value;

            if (activeUnit != Unit.UnitType.UNKNOWN)
            {
                // highlight selected unit
                GlowScript.CreateGlow(miniatures[(int)(activeUnit - 1)].frame.gameObject, GlowScript.GLOW_TYPE.MINIATURE, null);
            }

            // saving in playerPrefs
			if(!dontSaveActive)
			{
				PlayerPrefs.SetInt(PLAYER_PREFS_KEY,(int)activeUnit);
				PlayerPrefs.Save();
			}
            
		}
	}

	/// <summary>
	/// It is called when you confirm exchange for premium, closes detail box.
	/// </summary>
	/// <param name="ignoreCost">Specifies if cost should be payed.</param>
	/// <param name="id">Row (upgrade index) in table that is currently in progress (not completion) and needs to fill some unit characteristic.</param>
	/// <param name="cost">Cost of unit upgrade.</param>
	public void StartUpgrade(bool ignoreCost, int id, int cost)
	{
		if (!ignoreCost)
		{
			GameData.SpendPrimary(cost);
		}
		TrainingManager.Instance.StartTraining(ActiveUnit, id,ignoreCost);

        // reset variable for display
		trainingPartColorChange = 0;
        
        CloseDetailBox();

        // sets FX to selected upgrade button and current unit type
        SetButtonFX();
        SetTrainingFX();
	}


	/// <summary>
	/// Start value of last index (better said upgrade type) user pressed.
	/// </summary>
	public int lastIndex = -1;

    public GameObject miniaturesPosition;
    public GameObject upgradesPosition;

    public GameObject firstUpgradePosition;

    /// <summary>
    /// Currently selected upgrade.
    /// </summary>
    public TrainingUpgradeScript currentUpgrade;

    /// <summary>
    /// Training progress bar script.
    /// </summary>
    public ProgressBarShaderScript progressBar;

    public ButtonScript premiumSkip;
    public ButtonScript upgradeButton;
    public TextBoxWidthScript premiumSkipLabel;
    public TextBoxWidthScript premiumSkipCost;
    
    public TextBoxWidthScript progressTime;
    public TextBoxWidthScript progressInfo;

    public TextBoxWidthScript dialogName;
    public TextBoxWidthScript dialogOld;
    public TextBoxWidthScript dialogNew;
    public TextBoxWidthScript dialogCurrOnMax;
    public TextBoxWidthScript dialogUpgradeLabel;
    public TextBoxWidthScript dialogCost;
    public TextBoxWidthScript dialogTime;
    public TextBox dialogDescription;
    public ButtonScript dialogUpgrade;
    public ButtonScript dialogClose;
    
    /// <summary>
    /// Detail dialog object.
    /// </summary>
    public GameObject detailDialog;

    /// <summary>
    /// It is set to true when modifying dialog. It is used for positioning.
    /// </summary>
    private bool changeDialogPos = true;

    /// <summary>
    /// The dialog upgrade info.
    /// </summary>
    public GameObject dialogUpgradeInfo;

    /// <summary>
    /// Event shield. Stops clicking through WindowManager.isWindowShown bool.
    /// </summary>
    public GameObject eventShield;

    /// <summary>
    /// The arrow icon.
    /// </summary>
	public GameObject arrowIcon;

    /// <summary>
    /// Dialog for choosing the style of the active unit.
    /// </summary>
    public UnitStyleDialogScript unitStyleDialogScript;

    /// <summary>
    /// Button that opens the unit style dialog.
    /// </summary>
    public ButtonScript styleButton;

    private const float ITEM_DISTANCE_X = 1.4f;
    private const float ITEM_DISTANCE_Y = 1.05f;
    private const float MINIATURE_DISTANCE_X = 0.5f;
    private const float MINIATURE_DISTANCE_Y = 0.7f;
    private const float MARGIN_TOP = 0.3f;
    private const float MARGIN_DOWN = 0.3f;

    /// <summary>
    /// The scroll manager y.
    /// </summary>
    private ScrollingManagerY scrollManagerY;

    /// <summary>
    /// Top scroll offset.
    /// </summary>
    private float scrollHeroTop;

    /// <summary>
    /// Bottom scroll offset.
    /// </summary>
    private float scrollHeroBottom;

    /// <summary>
    /// The scroll window shader setter.
    /// </summary>
    private bool scrollSet = false;

    /// <summary>
    /// The shader clipping area.
    /// </summary>
    public GameObject shaderClippingArea;

    /// <summary>
    /// Array of 4 skill buttons instead of skill tree.
    /// </summary>
    private TrainingSkillButtonScript[] upgrades;

    /// <summary>
    /// Upgrade whose detail dialog was opened last.
    /// </summary>
    private TrainingUpgradeScript lastOpened;

    /// <summary>
    /// Array of delegates depending of unit type used for displaying.
    /// </summary>
    private SimpleDelegate[] displaySkill = new SimpleDelegate[4];

    /// <summary>
    /// Change color of overytetty part of training 
    /// </summary>
	private float trainingPartColorChange = 0;

    /// <summary>
    /// Direction of the training part color change.
    /// </summary>
    private bool colorAsc = true;

	#region change to default
    /// <summary>
    /// Occures if opening this window from attack window building click.
    /// </summary>
	public bool changeToDefault = false;

    /// <summary>
    /// Like a name said.
    /// </summary>
    private bool dontSaveActive = false; //block saving in playerprefs now. Just setting ActiveUnit is enough to load.
	#endregion

    #region on complete FX fields

    /// <summary>
    /// List of ON COMPLETE FX objects. Used for destroying while closing window.
    /// </summary>
    private List<GameObject> onCompleteFX;


    /// <summary>
    /// List of ON COMPLETE FX objects for framed. Used for destroying while closing window.
    /// </summary>
    private List<GameObject> onCompleteFrameFX;

    /// <summary>
    /// List of ON COMPLETE FX objects for buttons. Used for destroying while closing window.
    /// </summary>
    private List<GameObject> onCompleteButtonFX;


    /// <summary>
    /// The training FX. Placed above active unit.
    /// </summary>
    private GameObject trainingFX;

    private GameObject buttonFX;

    
    /// <summary>
    /// Index of currently used upgrade.
    /// </summary>
    private int currentUpgradeIndex;

    #endregion

    #region troop miniature stuff (moved to another file as separate file)

    /// <summary>
    /// Miniatures holder.
    /// </summary>
    private TrainingCampMiniature[] miniatures;
    
    /// <summary>
    /// Identifier of unit.
    /// </summary>
    [HideInInspector]
    private Unit.UnitType activeUnit = Unit.UnitType.UNKNOWN;
    #endregion

    private const float slotSize = 1.5f;

    /// <summary>
    /// Initializes variables, objects and sets texts to object fields. Is called after Awake.
    /// </summary>
    override public void OnWindowManagerStart()
    {
        onCompleteFX = new List<GameObject>();
        onCompleteFrameFX = new List<GameObject>();
        onCompleteButtonFX = new List<GameObject>();

        miniatures = new TrainingCampMiniature[8];

        CloseDetailBox();
        DisablePremium();
        dialogClose.OnClickMethod = CloseDetailBox;

        unitStyleDialogScript.gameObject.SetActive(false);
        styleButton.OnClickMethod = () =>
        {
            unitStyleDialogScript.Open(ActiveUnit);
        };

        //til this moment troop miniatures do not exist. It is preffered to create them trough unit enum.

        GameObject temp = Resources.Load<GameObject>("GUI/Prefabs/TrainingCampMiniature");
        float miniatureWidth = ((BoxCollider2D)temp.GetComponent<Collider2D>()).size.x * temp.transform.localScale.x;
        float miniatureHeight = ((BoxCollider2D)temp.GetComponent<Collider2D>()).size.y * temp.transform.localScale.y;

        for (int i = 0; i < miniatures.Length; i++)
        {
            TrainingCampMiniature miniature = GameObject.Instantiate(temp).GetComponent<TrainingCampMiniature>();
            miniature.gameObject.transform.parent = miniaturesPosition.transform;
            miniature.SetIcon((Unit.UnitType)(i + 1));
            miniature.gameObject.transform.position = new Vector3(miniaturesPosition.transform.position.x + ((i % 3) * (miniatureWidth + MINIATURE_DISTANCE_X)),
                                                                miniaturesPosition.transform.position.y - (i / 3 * (miniatureHeight + MINIATURE_DISTANCE_Y)),
                                                                miniaturesPosition.transform.position.z);
            miniatures[i] = miniature;
        }
        

        upgrades = new TrainingSkillButtonScript[4];
        temp = Resources.Load<GameObject>("GUI/Prefabs/SkillButtonIcon");
        for (int i = 0; i < upgrades.Length; i++)
        {
            upgrades[i] = GameObject.Instantiate(temp).GetComponent<TrainingSkillButtonScript>();
            upgrades[i].gameObject.transform.parent = upgradesPosition.transform;
            upgrades[i].gameObject.transform.position = new Vector3(firstUpgradePosition.transform.position.x,
                                                                    firstUpgradePosition.transform.position.y - i * ITEM_DISTANCE_Y,
                                                                    firstUpgradePosition.transform.position.z);
        }
        
        premiumSkipLabel.SetText(Translate.Simple("TrainingWindow.Finish"));

    }
    private float iconHigh = 1.0f;
    private float iconWidth = 1.0f;

    /// <summary>
    /// Upates everything. Used for display. Since localization texts are set in awake functions, here are manually translated everything that could be inactive while
    /// state has not changed. Example is premium skip label, that is translated in Awake because it will be set active after victory or failing.
    /// </summary>
    private void Update()
    {
        if (TrainingManager.Instance.TotalTrainingTime == 0)
        {
            progressBar.Percent = 0;
        }
        else
        {
            progressBar.Percent = TrainingManager.Instance.CurrTrainingTime / TrainingManager.Instance.TotalTrainingTime;
        }

        
        if (TrainingManager.Instance.IsTraining)
        {
            // training is in progress, showing values...
            if (TrainingManager.Instance.trainingUnit == ActiveUnit)
            {
				int unitLevel = GameData.VillageOwner.GetUnitLevels(ActiveUnit)[TrainingManager.Instance.trainingUpgradeID];

				if (currentUpgradeIndex == TrainingManager.Instance.trainingUpgradeID)
				{
					currentUpgrade.parts[unitLevel].gameObject.SetActive(true);
				}

				Color temp = currentUpgrade.parts[unitLevel].color;
				temp.a = trainingPartColorChange;
				currentUpgrade.parts[unitLevel].color = temp;

				if (colorAsc)
				{
					trainingPartColorChange += Time.deltaTime * CHANGE_COLOR_SPEED;
					if (trainingPartColorChange >= 1)
					{
						trainingPartColorChange = 1;
						colorAsc = false;
					}
				}
				else
				{
					trainingPartColorChange -= Time.deltaTime * CHANGE_COLOR_SPEED;
					if (trainingPartColorChange <= 0)
					{
						trainingPartColorChange = 0;
						colorAsc = true;
					}
				}
				
				if (currentUpgradeIndex != TrainingManager.Instance.trainingUpgradeID)
				{
					currentUpgrade.parts[unitLevel].color = Color.white;
				}
            }

            progressInfo.SetText(Translate.Simple("TrainingWindow.Training") + ": " + Translate.Simple("Unit." + TrainingManager.Instance.trainingUnit.ToString()));
            progressTime.SetText(SpecialMath.Format((int)(TrainingManager.Instance.TotalTrainingTime - TrainingManager.Instance.CurrTrainingTime + 1)));

            premiumSkipCost.SetText(SpecialMath.FormatNumber(GameData.TimeExchange(TrainingManager.Instance.TotalTrainingTime - TrainingManager.Instance.CurrTrainingTime)) + "<symbols>$</>");

            if (!premiumSkipLabel.gameObject.activeInHierarchy)
            {
                premiumSkip.Enable();
                premiumSkipLabel.gameObject.SetActive(true);
                premiumSkip.OnClickMethod = () =>
                {
                    TrainingManager.Instance.PremiumSkipTime();
                };

                RefreshUpgradeArrow();
            }
        }
        else if (premiumSkipLabel.gameObject.activeInHierarchy)
        {
            DisablePremium();
        }

         

        UpdateScroll();
    }

    /// <summary>
    /// Updates the scrollbar.
    /// </summary>
    private void UpdateScroll()
    {
        if (scrollManagerY.IsScrollChanged)
        {
            for (int i = 0; i < miniatures.Length; i++)
            {
                miniatures[i].transform.localPosition = new Vector3(miniatures[i].transform.localPosition.x,
                                                                    scrollManagerY.Scroll - ((i/2)*(iconHigh + MINIATURE_DISTANCE_Y)),
                                                                    miniatures[i].transform.localPosition.z);
            }
        }

        if (scrollManagerY.IsClickBanChanged)
        {
            foreach (var miniature in miniatures)
            {
                miniature.SetClickAllowed = scrollManagerY.IsClickAllowed;
                miniature.info.SetClickAllowed = scrollManagerY.IsClickAllowed;
            }
        }
    }

    /// <summary>
    /// Updates the unit miniatures depending on if they are unlocked or not. If unit is not unlocked, it will be converted to grayscale effect.
    /// </summary>
    public void UpdateButtons()
    {
        if (WindowManager.CurrentWindow != WindowType.TRAINING_DETAILS)
        {
            return;
        }

        for (int i = 0; i < miniatures.Length; i++)
        {
            if (GameData.Player.IsUnitUnlocked(miniatures[i].UnitType))
            {
                miniatures[i].unitName.SetTextStyle("clipY", false);
                SpecialMath.SetChildAndParentMaterials(miniatures[i].gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));

                miniatures[i].Enable();
                miniatures[i].OnClickAvailable();

                miniatures[i].icon.sharedMaterial = GameData.GetUnitSkin(miniatures[i].UnitType, true, AutoClip.Y);
                scrollManagerY.CustomMaterialsToUpdate.Add(miniatures[i].icon.sharedMaterial);

                scrollManagerY.RequestMaterialUpdate();
            }
            else
            {
                miniatures[i].Disable(Color.white);
                miniatures[i].OnClickNotAvailable();

                SpecialMath.SetChildMaterials(miniatures[i].transform, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y));
                miniatures[i].info.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
                miniatures[i].infoIcon.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
            }
        }
    }

    /// <summary>
    /// Sets up scroll bar for 2 columns display. If amount of unit miniatures is bigger than two columns can accept, scroll offset will be modified to exact size.
    /// </summary>
    private void SetUpScroll()
    {
        scrollManagerY = new ScrollingManagerY(shaderClippingArea, miniatures[0].transform.parent.gameObject);
        float shaderOffsetX = scrollManagerY.GetShaderAreaX - scrollManagerY.GetShaderAreaWidth / 2 + iconWidth/2 + MINIATURE_DISTANCE_X;

        for (int i = 0; i < miniatures.Length; i++)
        {
            miniatures[i].transform.localScale = new Vector3(slotSize, slotSize, 1);
            iconWidth = miniatures[i].frame.bounds.size.x;
            iconHigh = miniatures[i].frame.bounds.size.y;

            miniatures[i].transform.position = new Vector3(shaderOffsetX + (i % 2) * (iconWidth + MINIATURE_DISTANCE_X),
                                                            miniatures[i].transform.position.y,
                                                            miniatures[i].transform.position.z);

            miniatures[i].unitName.SetTextStyle("clipY", false);
            SpecialMath.SetChildAndParentMaterials(miniatures[i].gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
        }


        float realHeight = 0;

        if (miniatures.Length > 0)
        {
            int columnsCount = Mathf.CeilToInt(((float)miniatures.Length / 2));
            realHeight = iconHigh * columnsCount + (MINIATURE_DISTANCE_Y * (columnsCount - 1));
            if (realHeight < scrollManagerY.GetShaderAreaHeight)
            {
                realHeight = scrollManagerY.GetShaderAreaHeight;
            }
        }
        //real hegiht needs to be calculated before this
        scrollManagerY.SetSoftScrollLimitTop = scrollManagerY.GetShaderAreaHeight / 2 - iconHigh / 2 + scrollManagerY.GetShaderAreaY - MARGIN_TOP;
        scrollManagerY.SetSoftScrollLimitBot = -scrollManagerY.GetShaderAreaHeight / 2 + realHeight - iconHigh / 2 + scrollManagerY.GetShaderAreaY + MARGIN_DOWN;

        scrollManagerY.SetScrollToSoftLimitTop();

        scrollSet = true;
        UpdateShaders();
    }

    /// <summary>
    /// Disables premium button and changes its label.
    /// </summary>
    private void DisablePremium()
    {
        premiumSkip.OnClickMethod = () =>
        {
            currentUpgrade.upgradeButton.OnClickMethod();
        };
        premiumSkipCost.SetText(Translate.Simple("TrainingDetails.Upgrade"));
        progressInfo.SetText(Translate.Simple("TrainingWindow.Available"));
        progressTime.SetText(string.Empty);
        premiumSkipLabel.gameObject.SetActive(false);

        upgradeButton.OnClickMethod = () =>
        {
            currentUpgrade.upgradeButton.OnClickMethod();
        };
    }
        /// <summary>
    /// It's called before window is opened. Since is called after Awake, ActiveUnit property is set by preferences here.
    /// Shows title, closes detail box, show display informations and, if not already, sets up scrolling bar, then updates buttons.
    /// </summary>
    public override void BeforeWindowIsShown()
    {
        reopened = false;
        dontSaveActive = true;


		if (changeToDefault)
		{
			ActiveUnit = TrainingManager.Instance.trainingUnit;
			lastIndex = TrainingManager.Instance.trainingUpgradeID;
		}

        if (ActiveUnit == Unit.UnitType.UNKNOWN) //none is not preffered to use as a value of ActiveUnit
        {
            ActiveUnit = (Unit.UnitType)PlayerPrefs.GetInt(PLAYER_PREFS_KEY, (int)Unit.UnitType.VIKING); //Default is viking
            lastIndex = -1;
        }

		trainingPartColorChange = 0;
        
        Title = Translate.Simple("Building." + Building.BUILDING_TYPE.TRAINING_CAMP);

		CloseDetailBox();
		ShowInfo(); //after close detail box else problem with selecting button

		if (!scrollSet)
		{
			SetUpScroll();
		}

		UpdateButtons();

        if (changeToDefault)
        {
            scrollManagerY.SetScrollToSoftLimitTop();
            UpdateScroll();
            if (miniatures[(int)(activeUnit - 1)].gameObject.transform.position.y < scrollManagerY.GetShaderAreaY - scrollManagerY.GetShaderAreaHeight / 2)
            {
                scrollManagerY.Scroll = -miniatures[(int)(activeUnit - 1)].gameObject.transform.position.y;
                if (scrollManagerY.Scroll > scrollManagerY.GetSoftScrollLimitBot)
                {
                    scrollManagerY.SetScrollToSoftLimitBot();
                }
            }
        }

        // highlight button for selected unit upgrade
        SetButtonFX();

        dontSaveActive = false;
    }

    /// <summary>
    /// Sets visual highlight to selected button upgrade
    /// </summary>
    private void SetButtonFX()
    {
        if (buttonFX == null && TrainingManager.Instance.IsTraining && TrainingManager.Instance.trainingUnit == activeUnit)
        {
            buttonFX = GameObject.Instantiate(ResourceManager.GetResource("FxPrefabs/thall_selected_skill")) as GameObject;
            buttonFX.transform.parent = upgrades[TrainingManager.Instance.trainingUpgradeID].gameObject.transform;
            buttonFX.transform.localPosition = new Vector3(0, 0, -0.09f);
        }
    }

    /// <summary>
    /// Creates FX while training
    /// </summary>
    private void SetTrainingFX()
    {
        // add FX for unit training
        if (TrainingManager.Instance.IsTraining)
        {
            if (trainingFX == null)
            {
                trainingFX = GameObject.Instantiate(ResourceManager.GetResource("FxPrefabs/thall_selected_unit")) as GameObject;
            }
            trainingFX.transform.parent = miniatures[(int)TrainingManager.Instance.trainingUnit - 1].transform;
            trainingFX.transform.localPosition = new Vector3(0, 0, -0.019f);
        }
    }

    /// <summary>
    /// Sets training FX after the window is shown.
    /// </summary>
    public override void AfterWindowIsShown()
    {
        SetTrainingFX();
    }

    /// <summary>
    /// Destroys FXs in provided list.
    /// </summary>
    private void ClearFXList(List<GameObject> fxList)
    {
        foreach (var item in fxList)
        {
            GameObject.Destroy(item);
        }

        fxList.Clear();
    }

    /// <summary>
    /// Flag for some kind of behaviour that would not allow window to close.
    /// </summary>
    public bool reopened = false;

    /// <summary>
    /// Method that is called when window should be closed. Training is enabled for destruction.
    /// </summary>
    public void OnReopen()
    {
        if(trainingFX != null)
        {
            trainingFX.transform.parent = null;
        }
    }

    /// <summary>
    /// It's called on window close. Disables all ON COMPLETE FX and resets this flag.
    /// </summary>
    override public void OnWindowClose()
	{
		changeToDefault = false;


        ClearFXList(onCompleteFX);
        ClearFXList(onCompleteFrameFX);
        ClearFXList(onCompleteButtonFX);

        if (!reopened)
        {
            GameObject.Destroy(trainingFX);
        }

        // destroys selected button upgrade FX
        GameObject.Destroy(buttonFX);
	}

    /// <summary>
    /// Shows on complete training FX, training frame on unit, option frame and right panel over unit sprite click.
    /// </summary>
    public void ShowOnCompleteFX()
    {
        if (WindowManager.CurrentWindow == WindowType.TRAINING_DETAILS)
        {
            // destroys "long training FX"
            GameObject.Destroy(trainingFX);

            // shows on complete training FX
            GameObject fx = GameObject.Instantiate(ResourceManager.GetResource("FxPrefabs/thall_selected_unit_boom")) as GameObject;
            
            fx.transform.parent = miniatures[(int)TrainingManager.Instance.trainingUnit - 1].gameObject.transform;
            fx.transform.localPosition = new Vector3(0, 0, -0.019f);
            GameObject.Destroy(fx, 2.5f);
            onCompleteFX.Add(fx);

            if (activeUnit == TrainingManager.Instance.trainingUnit)
            {
                //destroys selected button upgrade FX
                GameObject.Destroy(buttonFX);

                // shows on complete upgrade FX
                fx = GameObject.Instantiate(ResourceManager.GetResource("FxPrefabs/thall_selected_skill_boom")) as GameObject;

                fx.transform.parent = upgrades[TrainingManager.Instance.trainingUpgradeID].gameObject.transform;
                fx.transform.localPosition = new Vector3(0, 0, -2.09f);
                GameObject.Destroy(fx, 2.5f);
                onCompleteFrameFX.Add(fx);

	        	if (currentUpgradeIndex == TrainingManager.Instance.trainingUpgradeID)
				{
					// shows on complete right panel over unit
					fx = GameObject.Instantiate(ResourceManager.GetResource("FxPrefabs/thall_frame_5_boom")) as GameObject;

					fx.transform.parent = currentUpgrade.gameObject.transform;
					fx.transform.localPosition = new Vector3(0, 0, -0.09f);

					// Destroys when right animation is played..
					GameObject.Destroy(fx, 6f);
					onCompleteFrameFX.Add(fx);
				}
            }
        }
    }

    /// <summary>
    /// Shows the infromation. Fills skill buttons (4) with options (active unit changes or disables others) and uses delegates for right panel and other actions.
    /// Finds buttons with async style. Determines which type of action is used.
    /// </summary>
    public void ShowInfo()
	{
		if (WindowManager.CurrentWindow != WindowType.TRAINING_DETAILS)
		{
			return;
		}
		#region Display Unit Type Methods
		switch (ActiveUnit)
		{
			case Unit.UnitType.VIKING:
				displaySkill[0] = new SimpleDelegate(DisplayAttack);
				displaySkill[1] = new SimpleDelegate(DisplayDefense);
				displaySkill[2] = new SimpleDelegate(DisplayMove);
				displaySkill[3] = new SimpleDelegate(DisplayAttackSpeed);
				break;
			case Unit.UnitType.SHIELDMAIDEN:
				displaySkill[0] = new SimpleDelegate(DisplayAttack);
				displaySkill[1] = new SimpleDelegate(DisplayDefense);
				displaySkill[2] = new SimpleDelegate(DisplayAttackSpeed);
				displaySkill[3] = new SimpleDelegate(DisplayRange);
				break;
			case Unit.UnitType.DRAGON:
				displaySkill[0] = new SimpleDelegate(DisplayAttack);
				displaySkill[1] = new SimpleDelegate(DisplayAttackSpeed);
				displaySkill[2] = new SimpleDelegate(DisplayRange);
				displaySkill[3] = new SimpleDelegate(DisplayAoE);
				break;
			case Unit.UnitType.BERSERKER:
				displaySkill[0] = new SimpleDelegate(DisplayAttack);
				displaySkill[1] = new SimpleDelegate(DisplayDefense);
				displaySkill[2] = new SimpleDelegate(DisplaySlowRes);
				displaySkill[3] = new SimpleDelegate(DisplayFury);
				break;
			case Unit.UnitType.DESTROYER:
				displaySkill[0] = new SimpleDelegate(DisplayAttack);
				displaySkill[1] = new SimpleDelegate(DisplayDefense);
				displaySkill[2] = new SimpleDelegate(DisplayAttackSpeed);
				displaySkill[3] = new SimpleDelegate(DisplaySiege);
				break;
			case Unit.UnitType.THIEF:
				displaySkill[0] = new SimpleDelegate(DisplayMove);
				displaySkill[1] = new SimpleDelegate(DisplayAttackSpeed);
				displaySkill[2] = new SimpleDelegate(DisplayThievery);
				displaySkill[3] = new SimpleDelegate(DisplaySlowRes);
				break;
			case Unit.UnitType.VALKYRIE:
				displaySkill[0] = new SimpleDelegate(DisplayAttack);
				displaySkill[1] = new SimpleDelegate(DisplayDefense);
				displaySkill[2] = new SimpleDelegate(DisplayMove);
				displaySkill[3] = new SimpleDelegate(DisplayAttackSpeed);
				break;
			case Unit.UnitType.WITCH:
				displaySkill[0] = new SimpleDelegate(DisplayMove);
				displaySkill[1] = new SimpleDelegate(DisplayHeal);
				displaySkill[2] = new SimpleDelegate(DisplayHealSpeed);
				displaySkill[3] = new SimpleDelegate(DisplayHealRange);
				break;
		}
		#endregion

		int tmpLastIndex = lastIndex;
		bool init = true;
		for (int i = 0; i < 4; i++)
		{
			var tmpDelegate = displaySkill[i];
			var tmpIndex = i;
			upgrades[i].selectButton.OnClickMethod = () =>
			{
				bool wasOpened = lastIndex == tmpIndex;
				lastIndex = tmpIndex;
				currentUpgradeIndex = tmpIndex;
				tmpDelegate();
				foreach (var upg in upgrades)
				{
					upg.UpdateLevel(tmpIndex);
				}
				if (!wasOpened && !init)
				{
					RefreshUpgradeArrow();
				}
				if (!init)
				{
					if (wasOpened)
					{
						currentUpgrade.upgradeButton.OnClickMethod();
					}
					else
					{
						ClearFXList(onCompleteFrameFX);
					}
				}

			};
			upgrades[i].selectButton.OnClickMethod(); //needs to be done in order to fill 4 skill buttons with proper information
			upgrades[i].index = tmpIndex;
			upgrades[i].icon.sprite = currentUpgrade.icon.sprite;			
			int counter = 0;
			foreach (var part in currentUpgrade.parts)
			{
				counter += part.gameObject.activeSelf ? 1 : 0;
			}
			upgrades[i].Level = counter + "/5";
		}
		lastIndex = tmpLastIndex;
		upgrades[(lastIndex != -1) ? lastIndex : 0].selectButton.OnClickMethod();	//should be done to fill right panel

		init = false;

		bool openState = detailDialog.gameObject.activeInHierarchy;
		CloseDetailBox();
		if (openState)
		{
			changeDialogPos = false;
			lastOpened.upgradeButton.OnClickMethod();
		}

		if (scrollManagerY != null)
		{
			UpdateShaders();
		}
		RefreshUpgradeArrow();
        foreach (var miniature in miniatures)
        {
            miniature.RefreshLevelLabel();
        }
	}

	/// <summary>
	/// Sets the upgrade parts. They are set from left to right, active from right to left.
	/// </summary>
	private void SetUpgradeParts()
	{
		int[] levels = GameData.VillageOwner.GetUnitLevels(ActiveUnit);
		for (int i = 0; i < currentUpgrade.parts.Length; i++)
		{
			currentUpgrade.parts[i].gameObject.SetActive(i < levels[currentUpgradeIndex]);
			if (i < levels[currentUpgradeIndex])
			{
				Color temp = currentUpgrade.parts[i].color;
				temp.a = 1f;
				currentUpgrade.parts[i].color = temp;
			}
		}
	}
    #region display methods

    private void DisplayAoE()
    {
        SetUpgradeParts();
        currentUpgrade.TranslationKey = "Unit.Upgrade.AOE";
        currentUpgrade.icon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.STAT_AOE);
        int[] levels = GameData.VillageOwner.GetUnitLevels(ActiveUnit);
        float valNow = 2 * UnitConfig.Get(ActiveUnit).GetFinalAreaOfEffectBonus(levels);
        float valAfter = 0;
        int nextLvl = levels[currentUpgradeIndex];
        bool isMax = true;
        if (nextLvl < 5)
        {
            int[] nextLvls = new int[levels.Length];
            levels.CopyTo(nextLvls, 0);

            nextLvls[currentUpgradeIndex] = nextLvl + 1;
            valAfter = 2 * UnitConfig.Get(ActiveUnit).GetFinalAreaOfEffectBonus(nextLvls);
            isMax = false;
        }
        currentUpgrade.upgradeButton.OnClickMethod = () => { OnUpdateClick(currentUpgrade, valNow.ToString("0.00"), valAfter.ToString("0.00"), isMax, currentUpgradeIndex); };
    }

    private void DisplayAttack()
    {
        SetUpgradeParts();
        currentUpgrade.TranslationKey = "Unit.Upgrade.ATK";
        currentUpgrade.icon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.STAT_ATK);
        int[] levels = GameData.VillageOwner.GetUnitLevels(ActiveUnit);
        int valNow = UnitConfig.Get(ActiveUnit).GetFinalDamage(levels, 1);
        int valAfter = 0;
        int nextLvl = levels[currentUpgradeIndex];
        bool isMax = true;
        if (nextLvl < 5)
        {
            int[] nextLvls = new int[levels.Length];
            levels.CopyTo(nextLvls, 0);

            nextLvls[currentUpgradeIndex] = nextLvl + 1;
            valAfter = UnitConfig.Get(ActiveUnit).GetFinalDamage(nextLvls, 1);
            isMax = false;
        }
        currentUpgrade.upgradeButton.OnClickMethod = () => { OnUpdateClick(currentUpgrade, SpecialMath.FormatNumber(valNow), SpecialMath.FormatNumber(valAfter), isMax, currentUpgradeIndex); };
    }

    private void DisplayAttackSpeed()
    {
        SetUpgradeParts();
        currentUpgrade.TranslationKey = "Unit.Upgrade.ATKSPD";
        currentUpgrade.icon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.STAT_ATKSPD);
        int[] levels = GameData.VillageOwner.GetUnitLevels(ActiveUnit);
        float valNow = UnitConfig.Get(ActiveUnit).GetFinalAtkSpeed(levels);
        float valAfter = 0;
        int nextLvl = levels[currentUpgradeIndex];
        bool isMax = true;
        if (nextLvl < 5)
        {
            int[] nextLvls = new int[levels.Length];
            levels.CopyTo(nextLvls, 0);

            nextLvls[currentUpgradeIndex] = nextLvl + 1;
            valAfter = UnitConfig.Get(ActiveUnit).GetFinalAtkSpeed(nextLvls);
            isMax = false;
        }
        currentUpgrade.upgradeButton.OnClickMethod = () => { OnUpdateClick(currentUpgrade, valNow.ToString("0.00"), valAfter.ToString("0.00"), isMax, currentUpgradeIndex); };
    }

    private void DisplayDefense()
    {
        SetUpgradeParts();
        currentUpgrade.TranslationKey = "Unit.Upgrade.DEF";
        currentUpgrade.icon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.STAT_DEF);
        int[] levels = GameData.VillageOwner.GetUnitLevels(ActiveUnit);
        int valNow = UnitConfig.Get(ActiveUnit).GetFinalHealth(levels, 1);
        int valAfter = 0;
        int nextLvl = levels[currentUpgradeIndex];
        bool isMax = true;
        if (nextLvl < 5)
        {
            int[] nextLvls = new int[levels.Length];
            levels.CopyTo(nextLvls, 0);

            nextLvls[currentUpgradeIndex] = nextLvl + 1;
            valAfter = UnitConfig.Get(ActiveUnit).GetFinalHealth(nextLvls, 1);
            isMax = false;
        }
        currentUpgrade.upgradeButton.OnClickMethod = () => { OnUpdateClick(currentUpgrade, SpecialMath.FormatNumber(valNow), SpecialMath.FormatNumber(valAfter), isMax, currentUpgradeIndex); };
    }

    private void DisplayFury()
    {
        SetUpgradeParts();
        currentUpgrade.TranslationKey = "Unit.Upgrade.FURY";
        currentUpgrade.icon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.STAT_FURY);
        int[] levels = GameData.VillageOwner.GetUnitLevels(ActiveUnit);
        float valNow = UnitConfig.Get(ActiveUnit).GetFinalFurySpeed(levels, 0);
        float valAfter = 0;
        int nextLvl = levels[currentUpgradeIndex];
        bool isMax = true;
        if (nextLvl < 5)
        {
            int[] nextLvls = new int[levels.Length];
            levels.CopyTo(nextLvls, 0);

            nextLvls[currentUpgradeIndex] = nextLvl + 1;
            valAfter = UnitConfig.Get(ActiveUnit).GetFinalFurySpeed(nextLvls, 0);
            isMax = false;
        }
        currentUpgrade.upgradeButton.OnClickMethod = () => { OnUpdateClick(currentUpgrade, valNow.ToString("0.00"), valAfter.ToString("0.00"), isMax, currentUpgradeIndex); };
    }

    private void DisplayHeal()
    {
        SetUpgradeParts();
        currentUpgrade.TranslationKey = "Unit.Upgrade.HEAL";
        currentUpgrade.icon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.STAT_HEAL);
        int[] levels = GameData.VillageOwner.GetUnitLevels(ActiveUnit);
        int valNow = UnitConfig.Get(ActiveUnit).GetFinalHealingPower(levels, 1);
        int valAfter = 0;
        int nextLvl = levels[currentUpgradeIndex];
        bool isMax = true;
        if (nextLvl < 5)
        {
            int[] nextLvls = (int[])levels.Clone();

            nextLvls[currentUpgradeIndex] = nextLvl + 1;
            valAfter = UnitConfig.Get(ActiveUnit).GetFinalHealingPower(nextLvls, 1);
            isMax = false;
        }
        currentUpgrade.upgradeButton.OnClickMethod = () => { OnUpdateClick(currentUpgrade, SpecialMath.FormatNumber(valNow), SpecialMath.FormatNumber(valAfter), isMax, currentUpgradeIndex); };
    }

    private void DisplayHealRange()
    {
        SetUpgradeParts();
        currentUpgrade.TranslationKey = "Unit.Upgrade.HEALRA";
        currentUpgrade.icon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.STAT_HEALRA);
        int[] levels = GameData.VillageOwner.GetUnitLevels(ActiveUnit);
        float valNow = UnitConfig.Get(ActiveUnit).GetFinalHealingRange(levels);
        float valAfter = 0;
        int nextLvl = levels[currentUpgradeIndex];
        bool isMax = true;
        if (nextLvl < 5)
        {
            int[] nextLvls = (int[])levels.Clone();

            nextLvls[currentUpgradeIndex] = nextLvl + 1;
            valAfter = UnitConfig.Get(ActiveUnit).GetFinalHealingRange(nextLvls);
            isMax = false;
        }
        currentUpgrade.upgradeButton.OnClickMethod = () => { OnUpdateClick(currentUpgrade, valNow.ToString("0.00"), valAfter.ToString("0.00"), isMax, currentUpgradeIndex); };
    }

    private void DisplayHealSpeed()
    {
        SetUpgradeParts();
        currentUpgrade.TranslationKey = "Unit.Upgrade.HEALSPD";
        currentUpgrade.icon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.STAT_HEALSPD);
        int[] levels = GameData.VillageOwner.GetUnitLevels(ActiveUnit);
        float valNow = UnitConfig.Get(ActiveUnit).GetFinalHealingSpeed(levels);
        float valAfter = 0;
        int nextLvl = levels[currentUpgradeIndex];
        bool isMax = true;
        if (nextLvl < 5)
        {
            int[] nextLvls = (int[])levels.Clone();

            nextLvls[currentUpgradeIndex] = nextLvl + 1;
            valAfter = UnitConfig.Get(ActiveUnit).GetFinalHealingSpeed(nextLvls);
            isMax = false;
        }
        currentUpgrade.upgradeButton.OnClickMethod = () => { OnUpdateClick(currentUpgrade, valNow.ToString("0.00"), valAfter.ToString("0.00"), isMax, currentUpgradeIndex); };
    }

    private void DisplayMove()
    {
        SetUpgradeParts();
        currentUpgrade.TranslationKey = "Unit.Upgrade.MOVE";
        currentUpgrade.icon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.STAT_MOVE);
        int[] levels = GameData.VillageOwner.GetUnitLevels(ActiveUnit);
        float valNow = UnitConfig.Get(ActiveUnit).GetFinalMovement(levels);
        float valAfter = 0;
        int nextLvl = levels[currentUpgradeIndex];
        bool isMax = true;
        if (nextLvl < 5)
        {
            int[] nextLvls = (int[])levels.Clone();

            nextLvls[currentUpgradeIndex] = nextLvl + 1;
            valAfter = UnitConfig.Get(ActiveUnit).GetFinalMovement(nextLvls);
            isMax = false;
        }
        currentUpgrade.upgradeButton.OnClickMethod = () => { OnUpdateClick(currentUpgrade, valNow.ToString("0.00"), valAfter.ToString("0.00"), isMax, currentUpgradeIndex); };
    }

    private void DisplayRange()
    {
        SetUpgradeParts();
        currentUpgrade.TranslationKey = "Unit.Upgrade.RANGE";
        currentUpgrade.icon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.STAT_RANGE);
        int[] levels = GameData.VillageOwner.GetUnitLevels(ActiveUnit);
        float valNow = UnitConfig.Get(ActiveUnit).GetFinalRange(levels);
        float valAfter = 0;
        int nextLvl = levels[currentUpgradeIndex];
        bool isMax = true;
        if (nextLvl < 5)
        {
            int[] nextLvls = (int[])levels.Clone();

            nextLvls[currentUpgradeIndex] = nextLvl + 1;
            valAfter = UnitConfig.Get(ActiveUnit).GetFinalRange(nextLvls);
            isMax = false;
        }
        currentUpgrade.upgradeButton.OnClickMethod = () => { OnUpdateClick(currentUpgrade, valNow.ToString("0.00"), valAfter.ToString("0.00"), isMax, currentUpgradeIndex); };
    }

    private void DisplaySiege()
    {
        SetUpgradeParts();
        currentUpgrade.TranslationKey = "Unit.Upgrade.SIEGE";
        currentUpgrade.icon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.STAT_SIEGE);
        int[] levels = GameData.VillageOwner.GetUnitLevels(ActiveUnit);
        int valNow = UnitConfig.Get(ActiveUnit).GetFinalSiegeDamage(levels, 1);
        int valAfter = 0;
        int nextLvl = levels[currentUpgradeIndex];
        bool isMax = true;
        if (nextLvl < 5)
        {
            int[] nextLvls = (int[])levels.Clone();

            nextLvls[currentUpgradeIndex] = nextLvl + 1;
            valAfter = UnitConfig.Get(ActiveUnit).GetFinalSiegeDamage(nextLvls, 1);
            isMax = false;
        }
        currentUpgrade.upgradeButton.OnClickMethod = () => { OnUpdateClick(currentUpgrade, SpecialMath.FormatNumber(valNow), SpecialMath.FormatNumber(valAfter), isMax, currentUpgradeIndex); }; 
    }

    private void DisplaySlowRes()
    {
        SetUpgradeParts();
        currentUpgrade.TranslationKey = "Unit.Upgrade.SLOWRES";
        currentUpgrade.icon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.STAT_SLOWRES);
        int[] levels = GameData.VillageOwner.GetUnitLevels(ActiveUnit);
        float valNow = UnitConfig.Get(ActiveUnit).GetFinalSlowResist(levels);
        float valAfter = 0;
        int nextLvl = levels[currentUpgradeIndex];
        bool isMax = true;
        if (nextLvl < 5)
        {
            int[] nextLvls = (int[])levels.Clone();

            nextLvls[currentUpgradeIndex] = nextLvl + 1;
            valAfter = UnitConfig.Get(ActiveUnit).GetFinalSlowResist(nextLvls);
            isMax = false;
        }
        currentUpgrade.upgradeButton.OnClickMethod = () => { OnUpdateClick(currentUpgrade, valNow.ToString("0.00"), valAfter.ToString("0.00"), isMax, currentUpgradeIndex); };
    }

    private void DisplayThievery()
    {
        SetUpgradeParts();
        currentUpgrade.TranslationKey = "Unit.Upgrade.THIEVERY";
        currentUpgrade.icon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.STAT_THIEVERY);
        int[] levels = GameData.VillageOwner.GetUnitLevels(ActiveUnit);
        int valNow = UnitConfig.Get(ActiveUnit).GetFinalThieveryDamage(levels, 1);
        int valAfter = 0;
        int nextLvl = levels[currentUpgradeIndex];
        bool isMax = true;
        if (nextLvl < 5)
        {
            int[] nextLvls = (int[])levels.Clone();

            nextLvls[currentUpgradeIndex] = nextLvl + 1;
            valAfter = UnitConfig.Get(ActiveUnit).GetFinalThieveryDamage(nextLvls, 1);
            isMax = false;
        }
        currentUpgrade.upgradeButton.OnClickMethod = () => { OnUpdateClick(currentUpgrade, SpecialMath.FormatNumber(valNow), SpecialMath.FormatNumber(valAfter), isMax, currentUpgradeIndex); };
    }
    #endregion

    /// <summary>
    /// Enables / disables select buttons (upgrade tree).
    /// </summary>
    /// <param name="enable">If set to <c>true</c> buttons are enabled, disabled if <c>false</c>.</param>
    private void EnableSkillButtons(bool enable)
    {
		if (upgrades != null)
		{
			foreach (var upgrade in upgrades)
			{
				if (enable)
				{
					upgrade.selectButton.Enable();
				}
				else
				{
					upgrade.selectButton.Disable(Color.white);
				}
			}
		}
    }

    /// <summary>
    /// Closes the detail dialog when pressed OK, Cancel or Close. Sets detailDialog object inactive.
    /// </summary>
    public void CloseDetailBox()
    {
        if (scrollManagerY != null)
        {
            scrollManagerY.Enable();
        }
        eventShield.gameObject.SetActive(false);
        detailDialog.gameObject.SetActive(false);
    }

    /// <summary>
    /// Upgrades the unit.
    /// </summary>
    /// <param name="id">Row (upgrade index) in table that is currently in progress (not completion) and needs to fill some unit characteristic.</param>
    /// <param name="cost">Cost of unit upgrade.</param>
    private void UpgradeUnit(int id, int cost)
    {
		int myPrimaryBalance = GameData.VillageOwner.Primary;
		if(cost > myPrimaryBalance)
		{
			int premiumCost = GameData.CurrencyExchange(cost - myPrimaryBalance);
            DialogWindow.UsePremiumToBuyDialog(premiumCost, myPrimaryBalance, cost - myPrimaryBalance, true, () => StartUpgrade(true, id, cost), () =>
            {
                WindowManager.OpenWindow(WindowType.TRAINING_DETAILS,true);
                UpgradeUnit(id, cost); //reopening window and try again with it after bying pr
            });
		}
		else
		{
			StartUpgrade(false, id, cost);
		}
		
	}

	private void RefreshUpgradeArrow()
	{
		bool arrowState = !TrainingManager.Instance.IsTraining;
		if (arrowState)
		{	
			int[] unitLevels = GameData.VillageOwner.GetUnitLevels(ActiveUnit);
			int skillLvl = unitLevels[currentUpgradeIndex];
			arrowState = skillLvl < 5;
		}
        
		arrowIcon.SetActive(true);
		if (arrowState)
		{
			arrowIcon.GetComponent<ButtonScript>().Enable(Color.white);
			arrowIcon.GetComponent<TutorialArrowAnimation>().enabled = true;
		}
		else
		{
			arrowIcon.GetComponent<ButtonScript>().Disable(Color.white);
			arrowIcon.GetComponent<TutorialArrowAnimation>().enabled = false;
			arrowIcon.transform.localScale = Vector3.one;
		}
	}

    /// <summary>
    /// Shows information of selected upgrade in right panel, meant for setting upgrade button action properly.
    /// </summary>
    /// <param name="upgradeScript">Training upgrade script. Used for text and translate key.</param>
    /// <param name="oldValue">Currently value as string.</param>
    /// <param name="newValue">Would be new value as string after upgrade.</param>
    /// <param name="lockUpgrade">Locks upgrade if the unit is already upgraded to max.</param>
    /// <param name="upgID">ID (Index) of currently selected upgrade.</param>
    public void OnUpdateClick(TrainingUpgradeScript upgradeScript, string oldValue, string newValue, bool lockUpgrade, int upgID)
    {
        lastOpened = upgradeScript;
		dialogName.SetText(upgradeScript.NameText);
        dialogDescription.SetText(Translate.Simple(upgradeScript.TranslationKey + ".Descr"));
        dialogDescription.RenderText();
        dialogOld.SetText(oldValue);
        dialogCurrOnMax.SetText(oldValue);

		if (TrainingManager.Instance.trainingUnit == Unit.UnitType.UNKNOWN && !lockUpgrade)
		{
            dialogUpgrade.Enable();
            dialogUpgrade.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
        }
        else
        {
            dialogUpgrade.Disable(Color.white);
            dialogUpgrade.GetComponent<Renderer>().sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION);

        }

        

        if (!lockUpgrade)
        {
            dialogNew.SetText("<statGain>" + newValue + "</>");

            int nextLvl = GameData.VillageOwner.GetUnitLevels(ActiveUnit)[upgID];
            int cost = UnitConfig.Get(ActiveUnit).ResearchCost[nextLvl];
            dialogCost.SetText(SpecialMath.FormatNumber(cost) + "<symbols>P</>");
            dialogTime.SetText(SpecialMath.Format((int)UnitConfig.Get(ActiveUnit).ResearchTime[nextLvl]));

            dialogUpgrade.OnClickMethod =
				() => UpgradeUnit(upgID, cost);
			dialogUpgradeLabel.SetText(Translate.Simple("TrainingDetails.Upgrade"));
        }
        else
        {
            dialogUpgrade.OnClickMethod = null;
            dialogUpgradeLabel.SetText(Translate.Simple("Max"));
        }

        dialogCurrOnMax.gameObject.SetActive(lockUpgrade);
        dialogUpgradeInfo.gameObject.SetActive(!lockUpgrade);

        if (changeDialogPos)
        {
            detailDialog.gameObject.transform.position = new Vector3(0, 0, detailDialog.gameObject.transform.position.z); 
        }

        changeDialogPos = true;

        scrollManagerY.Disable();
        eventShield.gameObject.SetActive(true);
        detailDialog.gameObject.SetActive(true);

		

    }

    /// <summary>
    /// Sets the custom properties of shader material. Uses custom delegates.
    /// </summary>
    private void UpdateShaders()
    {
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.PARTICLE_ADDITIVE_Y);

        scrollManagerY.RequestMaterialUpdate();
    }

    /// <summary>
    /// Contains some legacy targeting options. Attackers could have more targeting options then other units. Not implemented...
    /// </summary>
    private enum TARGET_TYPE
    {
        CLOSEST,
        DEFENSE,
        UNIT,
        FRIENDLY,
        STORAGE
    }
}
