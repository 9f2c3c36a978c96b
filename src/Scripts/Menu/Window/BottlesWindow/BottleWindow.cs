/*
 * Shows the player's bottle inventory as a vertically scrolling grid of clipped slot buttons,
 * beside a panel that shows either a resource summary or the details of one selected bottle. Slots
 * are built once the game has loaded, sized from the slot prefab and the unlocked slot count, and
 * rebuilt whenever the needed row count changes; BottleManager then fills them with content.
 * Selection is held in three fields (the button, its index and the bottle it held), so it can be
 * restored after a refresh moves bottles between slots. Each frame, Update rewrites the resource
 * text, reacts to the manager's refresh trigger, hides slots outside the clip area and keeps the
 * sell dialog text current. Ordinary bottles are sold through a slider dialog, while hero bottles
 * go through a destroy dialog that may charge premium currency before an event is requested.
 */
using System;
using UnityEngine;
using CatlikeCoding.TextBox;
using SmartLocalization;
using System.Text;
using System.Collections.Generic;

public class BottleWindow : GenericWindow
{
	/// <summary>
	/// Columns per row, and also the divisor that turns a slot count into a row count.
	/// </summary>
	private const int SLOTS_PER_ROW = 3;
	/// <summary>
	/// Minimum row count, so the grid always has at least 12 slots however few are unlocked.
	/// </summary>
	private const int BASE_ROWS = 4;

	/// <summary>
	/// Horizontal gap added to the scaled prefab width to get the column step.
	/// </summary>
	private const float SPACE_BETWEEN_SLOTS_X = 0.15F;
	/// <summary>
	/// Vertical gap added to the scaled prefab height to get the row step, which is used both for
	/// layout and for the scroll range.
	/// </summary>
	private const float SPACE_BETWEEN_SLOTS_Y = 0.35F;
	private const float CONTAINER_OFFSET_Y = 0.5f;

	public GameObject		shaderClippingArea;

	public TextBox			resourceLabel;
	public TextBoxWidthScript	resourceTitleLabel;

	public ButtonScript		btSell;
	public ButtonScript		btUse;

	public TextBoxWidthScript	lbButtonSell;
	public TextBoxWidthScript	lbButtonUse;

	public GameObject		basicView;
	public GameObject		detailsView;
	public SpriteRenderer		ribbonBG;
	public SpriteRenderer		heroIcon;
	public SpriteRenderer		heroIconShadow;
	public SpriteRenderer		basicIcon;
	public SpriteRenderer		basicIconShadow;
	public SpriteRenderer		darkenedArea;
	public SpriteRenderer		spellBG;
	public SpriteRenderer		shardIcon;
	public SpriteRenderer		basicIconOverlay;
	public GameObject			heroIconGO;
	public GameObject			basicIconGO;
	public GameObject			cardGO;
	public TextBox itemDescription;

	/// <summary>
	/// Button scripts of every slot in row-major order, so index i is row i / 3, column i % 3.
	/// </summary>
	private BottleButtonScript[] slots = null;
	/// <summary>
	/// Parent of all slot objects; Update moves it by the scroll value, which scrolls the whole
	/// grid at once.
	/// </summary>
	private GameObject bottleContainer;
	private ScrollingManagerY scrollManagerY;
	/// <summary>
	/// One slot's size after bottleScale, measured from the prefab in CreateSlots.
	/// </summary>
	private Vector2 prefabSize;

	/// <summary>
	/// Root object of every instantiated slot, kept so that all of them can be destroyed before a
	/// rebuild.
	/// </summary>
	private List<GameObject> allObjects;

	private float rows;
    private readonly Vector3 bottleScale = new Vector3(1.25f, 1.25f, 1);

	/// <summary>
	/// Index in slots of the selected button, or -1 when nothing is selected;
	/// RefreshButtonSelection falls back to it when the bottle can't be found.
	/// </summary>
	private int selectedBottleID = -1;
	/// <summary>
	/// Id of the open sell dialog; Update compares it with the current dialog to know when to
	/// rewrite the body text.
	/// </summary>
	private ulong messageID;

	/// <summary>
	/// Bottle being sold, captured in Sell so that the dialog callback and Update still read it if
	/// the selection changes.
	/// </summary>
	private Bottle activeBottle;

	private BottleButtonScript selectedBottle;
	/// <summary>
	/// Bottle held by the selected slot when it was selected, so that selection can follow the
	/// bottle after slots are refilled.
	/// </summary>
	private Bottle? bottleFinder;

    /// <summary>
    /// Icon positions captured at start; SelectBottle restores them before each layout because the
    /// random-hero layout moves the basic icon.
    /// </summary>
    private Vector3 defaultPosition;
    private Vector3 defaultPositionShadow;
    private Vector3 defaultPositionOverlay;

    /// <summary>
    /// Atlas bound to the hero icons, or null when none is bound; UnbindAvatar releases it.
    /// </summary>
    private ManagedAtlas.AtlasName? loadedTexture;
	/// <summary>
	/// Creates the scroll manager, container and button callbacks; slots are built later in
	/// OnGameLoadCompleted because their count depends on loaded data.
	/// </summary>
	public override void OnWindowManagerStart()
	{
		scrollManagerY = new ScrollingManagerY(shaderClippingArea, this.gameObject);
		allObjects = new List<GameObject>();

		bottleContainer = new GameObject("Container");
		bottleContainer.transform.parent = this.transform;
		bottleContainer.transform.localPosition = StaticDefinition.Vector3Zero;

        btSell.OnClickMethod = new SimpleDelegate(OnClickSell);
        btUse.OnClickMethod = new SimpleDelegate(OnClickUse);

		lbButtonUse.SetText(Translate.Simple("Shop.Use"));

        defaultPosition = basicIcon.transform.localPosition;
        defaultPositionShadow = basicIconShadow.transform.localPosition;
        defaultPositionOverlay = basicIconOverlay.transform.localPosition;
	}

	public override void OnGameLoadCompleted()
	{
		// Unlocked slots plus one, in rows of three, never fewer than BASE_ROWS: 10 unlocked gives
		// ceil(11 / 3) = 4 rows, and 13 unlocked gives ceil(14 / 3) = 5 rows.
		rows = (int) Mathf.Max(BASE_ROWS, Mathf.Ceil((BottleManager.UnlockedSlots + 1.0f) / SLOTS_PER_ROW));
		CreateSlots();
    }

    public override void BeforeWindowIsShown()
    {
        BottlePanelScript bottlePanel = ElementManager.Get<BottlePanelScript>("BottlePanel");

        bottlePanel.Show(true);
        bottlePanel.SelectButton(bottlePanel.bottles);

        // Refresh first, since it may rebuild the grid, then recompute the limits, which depend on
        // the row count, and only then jump to the top.
        RefreshSlotsGUI();
        RecalculateLimits();

        scrollManagerY.SetScrollToSoftLimitTop();
        // The clip parameters are pushed to each material variant the slots use: sprites, text and
        // additive particles.
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_Y);
        scrollManagerY.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.PARTICLE_ADDITIVE_Y);

        // Runs after RefreshSlotsGUI, which may have re-selected a bottle, so the window always
        // opens with the basic view and no selection.
        UnselectBottle();

        TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK73);
        TasksManager.Synchronize();

        // Tutorial tasks point an arrow at the bottle they are about.
        if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK77)
        {
            FindSlotAndShowTutorialArrow(Bottle.SHIELD_S);
        }
        if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK78)
        {
            FindSlotAndShowTutorialArrow(Bottle.HERO_XP_S);
        }
    }

    /// <summary>
    /// Releases the hero avatar and hides the shared bottle panel.
    /// </summary>
    public override void OnWindowClose()
    {
        UnbindAvatar();
        ElementManager.Get<BottlePanelScript>("BottlePanel").Show(false);
    }

    /// <summary>
    /// Arrows the root object (the button's parent) of the first slot holding the bottle; does
    /// nothing if the manager reports the bottle is not in stack or no slot holds it.
    /// </summary>
    private void FindSlotAndShowTutorialArrow(Bottle bottle)
    {
        if (BottleManager.BottleInStack(bottle))
        {
            GameObject target = null;
            foreach (BottleButtonScript script in slots)
            {
                if (script.Bottle == bottle)
                {
                    target = script.transform.parent.gameObject;
                    break;
                }
            }

            if (target != null)
            {
                ArrowManager.ShowArrow(target, ArrowManager.ParentType.ELEMENT, 0.4f, 0, -90, 1.5f, -0.5f, ReferenceDictionary.MATERIAL_KEY.CLIP_Y, ViewType.Normal);
            }
        }
    }

    /// <summary>
    /// For the last selected task, picking another bottle points the arrow back at the wanted one,
    /// and picking the wanted one points it at Use. While the task is present at all, the wanted
    /// bottle's Sell button is desaturated and disabled; SelectBottle re-enables it at the start of
    /// the next selection.
    /// </summary>
    private void ShowArrowOnSelectedItem(Bottle bottle, TasksManager.TaskID task, BottleButtonScript bbs)
    {
        if (TasksManager.LastSelectedTask == task)
        {
            if(bbs.Bottle != bottle)
            {
                FindSlotAndShowTutorialArrow(bottle);
            }
            else
            {
                ArrowManager.ShowArrow(btUse.gameObject, ArrowManager.ParentType.WINDOW, 0.7f, 0, -90, 1.25f, -0.5f, ReferenceDictionary.MATERIAL_KEY.DEFAULT, ViewType.Normal);
            }
        }

        if (TasksManager.ContainsTask(task) && bbs.Bottle == bottle)
        {
            SpecialMath.SetChildAndParentMaterials(btSell.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
            btSell.Disable(Color.white);
        }
    }

    /// <summary>
    /// Forcing a scroll change makes the next Update place the container and recompute slot
    /// visibility.
    /// </summary>
    public override void AfterWindowIsShown()
	{
        base.AfterWindowIsShown();
		SpecialOffersManager.TryShow(SpecialOffersManager.en_PopupStartupPlace.BottlesWindowShown);
		scrollManagerY.ForceScrollChange();
	}

	/// <summary>
	/// The top limit is fixed at -0.5, and the bottom limit is grid height minus clip height,
	/// clamped to the top limit so short grids don't scroll. For example, a scaled slot height of
	/// 1.0 with 5 rows gives 6.75, and a clip height of 4 leaves a bottom limit of 2.75.
	/// </summary>
	private void RecalculateLimits()
	{
		scrollManagerY.SetSoftScrollLimitTop = -1.0f / 2;

		float scroll = rows * (prefabSize.y + SPACE_BETWEEN_SLOTS_Y) - scrollManagerY.GetShaderAreaHeight;
		if(scroll < scrollManagerY.GetSoftScrollLimitTop) scroll = scrollManagerY.GetSoftScrollLimitTop; 
		scrollManagerY.SetSoftScrollLimitBot = scroll;
	}

	/// <summary>
	/// Instantiates rows × 3 slots under the container, lays them out, applies clipping styles and
	/// material, and wires clicks; callers must destroy old slots first, because this only appends.
	/// </summary>
	private void CreateSlots()
	{
		GameObject prefab = Resources.Load<GameObject>("GUI/Prefabs/BottleSlot");

		List<BottleButtonScript> parentObjects = new List<BottleButtonScript>();
		BottleButtonScript prefabChild = prefab.GetComponent<BottleButtonReferenceScript>().childScript;

        // Measured on the prefab's child script before any instance exists, so every slot position
        // can be derived from it.
        prefabSize = new Vector2(prefabChild.Width * bottleScale.x, prefabChild.Height * bottleScale.y);

		Material clipMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y);

		for(int row = 0; row < rows; row++)
		{
			for(int column = 0; column < SLOTS_PER_ROW; column++)
			{
				GameObject go = GameObject.Instantiate(prefab);
				allObjects.Add(go);

				go.transform.parent = bottleContainer.transform;
				// Column centres fall at -w - 1.5g, -0.5g and w + 0.5g from the clip-area X (w is
				// the slot width, g the gap); row 0's top edge meets the top of the clip area, and
				// each later row is one step lower.
				go.transform.localPosition = new Vector3(				
					(-SLOTS_PER_ROW / 2.0f + column) * (prefabSize.x + SPACE_BETWEEN_SLOTS_X) + scrollManagerY.GetShaderAreaX + prefabSize.x / 2f,
					-row * (prefabSize.y + SPACE_BETWEEN_SLOTS_Y) + scrollManagerY.GetShaderAreaY + scrollManagerY.GetShaderAreaHeight / 2f - prefabSize.y / 2f, 0);
				go.transform.localScale = bottleScale;

				BottleButtonScript script = go.GetComponent<BottleButtonReferenceScript>().childScript;

                script.style = "<clipY>";
				script.bottleName.style = "clipy";

				// script is declared inside the loop, so each lambda captures its own slot.
				script.OnClickMethod = () => {OnClickBottle(script); };

				parentObjects.Add(script);
				script.autoClip = AutoClip.Y;

				SpecialMath.SetChildAndParentMaterials(go, clipMaterial);
			}
		}
		slots = parentObjects.ToArray();
		// The bottom scroll limit depends on the new row count.
		RecalculateLimits();
	}

	/// <summary>
	/// A locked slot runs its own default click, clicking the selected slot again deselects it and
	/// restores the tutorial arrows, and any other slot becomes selected.
	/// </summary>
	private void OnClickBottle(BottleButtonScript script)
	{
		if(script.Bottle == Bottle.LOCKED)
		{
			script.DefaultOnClickMethod();
		}
		else if(selectedBottle == script)
		{
			UnselectBottle();

            if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK77)
            {
                FindSlotAndShowTutorialArrow(Bottle.SHIELD_S);
            }
            if (TasksManager.LastSelectedTask == TasksManager.TaskID.TASK78)
            {
                FindSlotAndShowTutorialArrow(Bottle.HERO_XP_S);
            }
		}
		else
		{
			SelectBottle(script);
		}
    }

	/// <summary>
	/// Use hands over to the selected slot's default click; it does nothing without a selection.
	/// </summary>
	private void OnClickUse()
    {
        if (selectedBottle != null)
        {
            selectedBottle.DefaultOnClickMethod();
        }
    }

    /// <summary>
    /// Hero bottles open the destroy dialog at z -25, and other bottles go to the sell slider; the
    /// callback reads selectedBottle when it fires, not when the dialog opened.
    /// </summary>
    private void OnClickSell()
	{
		if(selectedBottle != null && selectedBottle.Bottle != Bottle.LOCKED)
        {
            if (selectedBottle.BottleType == BottleType.HERO)
            {
                GameObject go = GameObject.Instantiate(ResourceManager.Load("GUI/Prefabs/DestroyHeroDialog")) as GameObject;

                go.transform.localPosition = new Vector3(0, 0, -25);
                DestroyHeroDialog dlg = go.GetComponent<DestroyHeroDialog>();

                // A hero bottle's enum name is parsed directly as a HeroType.
                HeroType heroType = selectedBottle.Bottle.ToEnum<HeroType>();
                dlg.Initialise(heroType, null, 0, (isPaid) => { OnHeroBottleDestroy(selectedBottle.Bottle, heroType, isPaid); } );
            }
            else
            {
                Sell(selectedBottle);
            }
        }
	}

    /// <summary>
    /// Paid destruction costs according to the hero's rarity. With enough premium it is spent and
    /// destruction is confirmed; otherwise the buy dialog's callback reopens the stashed window and
    /// replays a click on the first slot holding that bottle, then on Sell.
    /// </summary>
    private void OnHeroBottleDestroy(Bottle bottle, HeroType heroType, bool isPaid)
    {
        if (isPaid)
        {
            Rarity rarity = HeroConfig.Get(heroType).rarity;
            int cost = DestroyHeroDialog.GetPaidCost(rarity);
            if (GameData.Premium >= cost)
            {
                GameData.SpendPremium(cost);
                DestroyHeroBottleConfirmed(bottle, true);
            }
            else
            {
                WindowType stashedWindow = WindowManager.CurrentWindow;
                DialogWindow.UsePremiumBuyDialog(cost, () => {
                    WindowManager.OpenWindow(stashedWindow, false);

                    foreach (BottleButtonScript script in slots)
                    {
                        if (script.Bottle == bottle)
                        {
                            OnClickBottle(script);
                            OnClickSell();
                            break;
                        }
                    }
                } );
            }
        }
        else
        {
            DestroyHeroBottleConfirmed(bottle, false);
        }
    }
    
    /// <summary>
    /// The collectable counterpart is the Bottle value with the same name prefixed by C_. A global
    /// lock with no minimum time and a fully transparent shield colour is passed along with the
    /// event request.
    /// </summary>
    private void DestroyHeroBottleConfirmed(Bottle bottle, bool isPremium)
    {
        Bottle collectableType = ("C_" + bottle).ToEnum<Bottle>();
        
        LockItem lockItem = GlobalLock.Create();
        lockItem.minimalTime = 0f;
        lockItem.shieldColor = new Color(0f, 0f, 0f, 0f);
        GS_Events.RequestEvent(GS_Events.DestroyHeroBottle, isPremium, bottle, collectableType, lockItem);
    }

	/// <summary>
	/// Restores selection after a refill, preferring the slot that now holds the remembered bottle
	/// and otherwise using the old index. If a sale emptied slot 4 and the bottle is found nowhere
	/// else, slot 4 now holds NONE and the selection stays cleared.
	/// </summary>
	private void RefreshButtonSelection()
	{
		if(selectedBottleID != -1)
		{
			BottleButtonScript script = null;

			if(bottleFinder != null)
			{
				for(int i = 0; i < slots.Length; i++)
				{
					if(slots[i].Bottle == bottleFinder)
					{
						script = slots[i];
						break;
					}
				}
			}

			if(script == null) script = slots[selectedBottleID];

			UnselectBottle();
			if(script.Bottle != Bottle.NONE && script.Bottle != Bottle.LOCKED) SelectBottle(script);
		}
	}

	private void SelectBottle(BottleButtonScript script)
	{
		// Undoes any disabling by a previous ShowArrowOnSelectedItem; this must run before the
		// calls below, which may disable the button again.
		if(btSell.IsDisabled)
		{
			SpecialMath.SetChildAndParentMaterials(btSell.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
			btSell.Enable();
        }

        ShowArrowOnSelectedItem(Bottle.SHIELD_S, TasksManager.TaskID.TASK77, script);
        ShowArrowOnSelectedItem(Bottle.HERO_XP_S, TasksManager.TaskID.TASK78, script);

        // The glow moves from the old slot root to the new one.
        if (selectedBottle != null) GlowScript.DeleteGlow(selectedBottle.transform.parent.gameObject);
        selectedBottle = script;

		// Stays 0 if the button is not found in slots.
		selectedBottleID = 0;
		for(int i = 0; i < slots.Length; i++)
		{
			if(slots[i] == selectedBottle)
			{
				selectedBottleID = i;
				break;
			}
		}

        // Hero bottles are destroyed rather than sold, so the button label changes to match.
        if (selectedBottle.BottleType == BottleType.HERO)
        {
            lbButtonSell.SetText(Translate.Simple("Shop.Destroy"));
        }
        else
        {
            lbButtonSell.SetText(Translate.Simple("Shop.Sell"));
        }

		bottleFinder = selectedBottle.Bottle;

		GlowScript.CreateGlow(selectedBottle.transform.parent.gameObject, GlowScript.GLOW_TYPE.SLOT, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));

		basicView.SetActive(false);
		detailsView.SetActive(true);

		resourceTitleLabel.SetText(BottleManager.GetBottleName(script.Bottle));

		//overlay object
		bool metaBottle = (script.metaData != null);

        // The previous avatar, overlay, scales and positions are reset so nothing carries over
        // from the last bottle type shown.
        UnbindAvatar();
		basicIconOverlay.gameObject.SetActive(false);
		basicIconOverlay.transform.localScale = basicIcon.transform.localScale = basicIconShadow.transform.localScale = Vector3.one;

		basicIcon.transform.localPosition = defaultPosition;
		basicIconShadow.transform.localPosition = defaultPositionShadow;
		basicIconOverlay.transform.localPosition = defaultPositionOverlay;

		//hero icon object
		if(script.BottleType == BottleType.HERO || script.BottleType == BottleType.COLLECTABLE || script.BottleType == BottleType.UNIT || metaBottle)
		{
			Bottle bottle = script.Bottle;

			// A meta bottle shows the hero whose HeroType is stored in metaData.ParamLeft.
			if(metaBottle) bottle = ((HeroType) script.metaData.ParamLeft).ToEnum<Bottle>();

			heroIconGO.SetActive(true);
			heroIcon.sharedMaterial = BottleManager.DetectMaterial(script.metaData, AutoClip.DISABLED);

			basicIconGO.SetActive(false);
			cardGO.SetActive(false);

            // Collectables drop the C_ prefix so that they load the same avatar as their hero.
            string tag = bottle.ToString().Replace("C_", string.Empty);
            loadedTexture = ManagedAtlas.LoadAndBindAvatar(tag, new SpriteRenderer[] { heroIcon });
            ManagedAtlas.BindSprite(loadedTexture.Value, tag, heroIconShadow);

			
			// Sets the banner, and for non-default rarities also the shard sprite, from the
			// bottle's rarity.
			switch(BottleManager.GetBottleRarity(bottle))
			{
				case BottleRarity.DEFAULT: ribbonBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.DEFAULT_BANNER); break;
				case BottleRarity.COMMON: ribbonBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COMMON_BANNER);
				shardIcon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_SHARD_COMMON);
				break;
				case BottleRarity.RARE: ribbonBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.RARE_BANNER);
				shardIcon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_SHARD_RARE);
				break;
				case BottleRarity.EPIC: ribbonBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.EPIC_BANNER);
				shardIcon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_SHARD_EPIC);
				break;
				case BottleRarity.LEGEND: ribbonBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.LEGEND_BANNER);
				shardIcon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_SHARD_LEGEND);
				break;
			}
			// Collectables show the hero at 0.48 alpha together with the shard icon, while heroes,
			// units and meta bottles show it opaque.
			if(script.BottleType == BottleType.COLLECTABLE)
			{
				shardIcon.gameObject.SetActive(true);
				heroIcon.color = new Color(1, 1, 1, 0.48f);
			}
			else
			{
				shardIcon.gameObject.SetActive(false);
				heroIcon.color = Color.white;
			}
		}
		else if(script.BottleType == BottleType.BOX)
		{
			// Boxes are drawn at 1.5 scale, and their overlay is tinted with the colour whose key
			// shares the bottle's name.
			basicIcon.transform.localScale = basicIconOverlay.transform.localScale = basicIconShadow.transform.localScale = new Vector3(1.5f, 1.5f, 1);
			heroIconGO.SetActive(false);
			basicIconGO.SetActive(true);
			cardGO.SetActive(false);

			spellBG.gameObject.SetActive(false);
			basicIcon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.BOX);

            basicIconOverlay.gameObject.SetActive(true);
			basicIconOverlay.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.BOX_OVERLAY);
			basicIconOverlay.color = ReferenceDictionary.GetColor(script.Bottle.ToEnum<ReferenceDictionary.COLOR_KEY>());

			basicIconShadow.sprite = basicIcon.sprite;

			switch(BottleManager.GetBottleRarity(script.Bottle))
			{
				case BottleRarity.DEFAULT: ribbonBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.DEFAULT_BANNER); break;
				case BottleRarity.COMMON: ribbonBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COMMON_BANNER); break;
				case BottleRarity.RARE: ribbonBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.RARE_BANNER); break;
				case BottleRarity.EPIC: ribbonBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.EPIC_BANNER); break;
				case BottleRarity.LEGEND: ribbonBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.LEGEND_BANNER); break;
			}
		}
		else
		{
			// Other types take their icon from the bottle's reference key. Magic bottles use the
			// spell background as the shadow, and random heroes show the card and raise the icon
			// to y 0.32.
			heroIconGO.SetActive(false);
			basicIconGO.SetActive(true);
            basicIcon.sprite = ReferenceDictionary.GetSprite(script.Bottle.ToReferenceKey());

			if(script.BottleType == BottleType.MAGIC)
			{
				cardGO.SetActive(false);
				spellBG.gameObject.SetActive(true);
				basicIconShadow.sprite = spellBG.sprite;
				basicIconShadow.transform.localScale = spellBG.transform.localScale;
			}
			else
			{
				if(script.BottleType == BottleType.RANDOM_HERO)
				{
					cardGO.SetActive(true);
                    basicIcon.transform.localPosition = new Vector3(defaultPosition.x, 0.32f, defaultPosition.z);
				}
				else
				{
					cardGO.SetActive(false);
                    basicIcon.transform.localPosition = defaultPosition;
				}
				spellBG.gameObject.SetActive(false);
				basicIconShadow.sprite = basicIcon.sprite;
				basicIconShadow.transform.localScale = basicIcon.transform.localScale;
			}
            // These types always use the default banner.
            ribbonBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.DEFAULT_BANNER);
		}

        // Only ULTRA_STONE gets the premium material on its icon.
        if (script.Bottle == Bottle.ULTRA_STONE)
        {
            basicIcon.sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.PREMIUM);
        }
        else
        {
            basicIcon.sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
        }

		itemDescription.SetText(BottleManager.GetBottleDescription(script.Bottle, script.BottleType));
		// The text is rendered now so that its bounds are up to date for sizing the darkened
		// background below.
		itemDescription.RenderText();

		Vector3 darkScale = darkenedArea.transform.localScale;
		var bounds = SpecialMath.FindTextBoxRenderer(itemDescription, "main").bounds;
		// The background height is the text height plus 0.75, times 100.
		darkScale.y = (bounds.size.y + 0.75f) * 100;

		darkenedArea.transform.localScale = darkScale;
	}

	/// <summary>
	/// Removes the glow, clears all three selection fields and returns to the resource view.
	/// </summary>
	private void UnselectBottle()
	{
		if(selectedBottle != null) GlowScript.DeleteGlow(selectedBottle.transform.parent.gameObject);

		selectedBottle = null;
		selectedBottleID = -1;
		bottleFinder = null;

		basicView.SetActive(true);
		detailsView.SetActive(false);

		resourceTitleLabel.SetText(Translate.Simple("Shop.Resources"));

		ribbonBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.DEFAULT_BANNER);
	}

	private void Sell(BottleButtonScript t_Bottle)
	{
		#region no sell

		// Blocked bottles get a not-for-sale message and no dialog.
		if(BottleManager.GetBottleBlockSell(t_Bottle.Bottle))
		{
			DialogWindow.AddMessage(BottleManager.GetBottleName(t_Bottle.Bottle), Translate.Simple("Shop.ItemIsNotForSale"), null, false, null, null, t_Bottle.Bottle);
			return;
		}

		#endregion

        // Scrolling stays off while the dialog is open; both confirm and close re-enable it.
        scrollManagerY.Disable();

        activeBottle = t_Bottle.Bottle;

		int stack = BottleManager.GetBottleStack(activeBottle);
		
		messageID = DialogWindow.AddMessage(Translate.Simple("Shop.SellBottleTitle"), string.Empty, () =>
			{
				BottleManager.SellBottle(activeBottle, DialogWindow.GetLastKnownSliderValue);
				// The slider runs from 1 to the whole stack and starts at the whole stack;
				// confirming sells the slider's last value.
				dialogSellBottle_Close();
			}, true, dialogSellBottle_Close, new DialogSliderConfig { maxValue = stack, initialValue = stack, minValue = 1 });
	}

	private void dialogSellBottle_Close()
    {
        scrollManagerY.Enable();
    }

	private void RefreshSlotsGUI()
	{
		// The title shows the stored count over the unlocked slot count.
		Title = string.Concat(Translate.Simple("Bottles.Title"), " [", BottleManager.Count, "/", BottleManager.UnlockedSlots, "]");

		// Uses the larger of count and unlocked slots plus one, so 14 bottles with 12 unlocked
		// slots gives ceil(15 / 3) = 5 rows.
		int newRows = (int) Mathf.Max(BASE_ROWS, Mathf.Ceil((Mathf.Max(BottleManager.Count, BottleManager.UnlockedSlots) + 1.0f) / SLOTS_PER_ROW));
		if(newRows != rows)
		{
			rows = newRows;
			foreach(GameObject go in allObjects)
			{
				Destroy(go);
			}
			allObjects.Clear();

			CreateSlots();
		}

		// New-item markers are set before the list is cleared, so each new item is flagged only at
		// this refresh.
		BottleManager.RefreshSlots(slots);
        foreach (BottleButtonScript script in slots)
        {
			script.newItemMarker.SetActive(BottleManager.ContainsNewItem(script.Bottle));
        }

		RefreshButtonSelection();
		ElementManager.Get<BottlePanelScript>("BottlePanel").RefreshNewIcons();
        BottleManager.ClearNewItemList();
	}

	/// <summary>
	/// Rebuilt every frame from Update: each resource becomes one line, with its formatted value
	/// inside a line-spacing tag and its symbol after it.
	/// </summary>
	private void RefreshResourceLabel()
	{
		StringBuilder sb = new StringBuilder();

		AddResourceInfo(sb, GameData.Premium, "<symbols>$</>");
		AddResourceInfo(sb, GameData.Player.Primary, "<symbols>P</>");
		AddResourceInfo(sb, GameData.Player.Secondary, "<symbols>S</>");
		AddResourceInfo(sb, GameData.Trophies, "<symbols>C</>");
		AddResourceInfo(sb, GameData.ExperiencePool, "<symbols>K</>");
		AddResourceInfo(sb, GameData.Might, "<symbols>M</>");
		// Workers are passed as a ready-made "available/limit" string, using the string overload.
		AddResourceInfo(sb, GameData.AvailableWorkers + "/" + GameData.WorkerLimit, "<symbols>W</>");

		resourceLabel.SetText(sb.ToString());
		resourceLabel.RenderText();
	}

	private void AddResourceInfo(StringBuilder sb, int value, string symbol)
	{
		AddResourceInfo(sb, SpecialMath.FormatNumber(value), symbol);
	}

	private void AddResourceInfo(StringBuilder sb, string value, string symbol)
	{
		sb.Append("<lineSpacing>");
		sb.Append(value);
		sb.Append("</>");
		sb.AppendLine(symbol);
	}

	private void Update()
	{
		#region Message window

		// While the sell dialog is on top, the body follows the slider: 3 bottles at a sell price
		// of 20 each show 60.
		if(DialogWindow.IsCurrent(messageID))
		{
			DialogWindow.ModifyCurrentBody(Translate.WithParams("Shop.SellBottleBody", SpecialIcons.GetKnowledge(DialogWindow.GetLastKnownSliderValue * BottleManager.GetBottleSell(activeBottle))) +
			                               "\n" +
			                               Translate.WithParams("Shop.SellBottleSubtext", BottleManager.GetBottleName(activeBottle), DialogWindow.GetLastKnownSliderValue));
		}
		#endregion

		RefreshResourceLabel();

		if(BottleManager.GUIRefreshTrigger) RefreshSlotsGUI();

		#region Scroll change

		// Moves the container, then keeps each slot root active only while its vertical extent,
		// padded to a height plus 0.15, overlaps the clip area.
		if(scrollManagerY.IsScrollChanged)
		{
			bottleContainer.transform.localPosition = new Vector3(0, scrollManagerY.Scroll, 0);

			float barrier1 = scrollManagerY.GetShaderAreaY - scrollManagerY.GetShaderAreaHeight / 2;
			float barrier2 = scrollManagerY.GetShaderAreaY + scrollManagerY.GetShaderAreaHeight / 2;

			float objectHeight = slots[0].Height + SPACE_BETWEEN_SLOTS_X;

            foreach (BottleButtonScript script in slots)
			{
				float elementY = script.gameObject.transform.parent.position.y;

				bool visible = !((elementY + objectHeight / 2) < barrier1 || (elementY - objectHeight / 2) > barrier2);
				script.gameObject.transform.parent.gameObject.SetActive(visible);
				// Visible slots that have their own meta material need the clip parameters as
				// well.
				if(visible && script.metaMaterial != null) scrollManagerY.UpdateShaderProperties(script.metaMaterial);
			}
		}

		// Copies the scroll manager's click permission to every slot, but only on frames when it
		// changes.
		if(scrollManagerY.IsClickBanChanged)
		{
            foreach (BottleButtonScript script in slots)
			{
				script.IsClickAllowed = scrollManagerY.IsClickAllowed;
			}
		}

		#endregion
	}

	/// <summary>
	/// The null check covers calls made before OnWindowManagerStart has created the manager.
	/// </summary>
	public void EnableScroll(bool enable)
	{
		if(scrollManagerY != null)
		{
			if(enable) scrollManagerY.Enable();
			else scrollManagerY.Disable();
		}
    }

    /// <summary>
    /// Unbinds both hero renderers from the loaded atlas; it is called before every selection and
    /// when the window closes.
    /// </summary>
    private void UnbindAvatar()
    {
        ManagedAtlas.UnbindMultiSprite(loadedTexture, new SpriteRenderer[] { heroIcon });
        ManagedAtlas.UnbindMultiSprite(loadedTexture, new SpriteRenderer[] { heroIconShadow });
        loadedTexture = null;
    }
}
