/*
 * Shows the magic shop: a horizontally scrolling strip of spells to buy, and a fixed row of slots
 * for spells already bought in the selected offense or defense category. OnWindowManagerStart
 * builds one panel per spell type except UNKNOWN, lays the panels out, sets the scroll limits and
 * wires the buttons. OnGameLoadCompleted records the shop level that unlocks each slot.
 * BeforeWindowIsShown reapplies the stored category and refreshes clipping each time the window
 * opens. Update rebuilds the slots whenever GameData.Magic.GUIchanged is false; category clicks
 * and slot clearing set that shared flag to false to ask for a rebuild.
 */
using System;
using UnityEngine;

public class MagicWindow : GenericWindow
{
    [HideInInspector]
    public BuyMagicPanel[] panels;

    public MagicWindow.SpellSlot[] spellSlots;

    public TextBoxWidthScript windowName;

    private ScrollingManagerX scrollManagerX;

    public GameObject shaderClippingArea;

    public GameObject defenseNumbers;

    private float buttonWidth;

    private GameObject container;

    [HideInInspector]
    public MagicManager.MAGIC_CATEGORY selectedCategory;

    public ButtonScript offenseCat;

    public ButtonScript defenseCat;

    public ButtonScript selectedCat;

    public ButtonScript defenseInfo;

    public float SpaceBetweenSlots = 0.2f;

    public MagicWindow()
    {
    }

    public override void OnWindowManagerStart()
    {
        this.scrollManagerX = new ScrollingManagerX(this.shaderClippingArea, base.gameObject);
        // One entry smaller than the enum, because the loop below skips UNKNOWN and advances index
        // only for the values it fills.
        this.panels = new BuyMagicPanel[Enum.GetValues(typeof(MagicManager.MAGIC_TYPE)).Length - 1];
        this.container = new GameObject("Container");
        this.container.transform.parent = base.transform;
        this.container.transform.localPosition = StaticDefinition.Vector3Zero;
        GameObject panelPrefab = Resources.Load<GameObject>("GUI/Prefabs/BuyMagicPanel");
        this.defenseInfo.OnClickMethod = delegate {
            SpeechBubble.ShowHelper(null, false, 0.5f, null);
            SpeechBubble.AddBubble(Translate.Simple("Magic.Defense.Info", false), false, null);
            SpeechBubble.HideHelper(false);
        };
        int index = 0;
        foreach (MagicManager.MAGIC_TYPE spell in Enum.GetValues(typeof(MagicManager.MAGIC_TYPE)))
        {
            if (spell == MagicManager.MAGIC_TYPE.UNKNOWN)
            {
                continue;
            }
            this.panels[index] = UnityEngine.Object.Instantiate<GameObject>(panelPrefab).GetComponent<BuyMagicPanel>();
            this.panels[index].Spell = spell;
            this.panels[index].transform.parent = this.container.transform;
            this.panels[index].transform.localPosition = StaticDefinition.Vector3Zero;
            Transform panelTransform = this.panels[index].transform;
            // Panels sit side by side from x = 0.1 in world space. With width 2 and spacing 0.2,
            // panels 0, 1 and 2 go to x = 0.1, 2.3 and 4.5.
            float x = index * (this.panels[index].sizeScript.Width + this.SpaceBetweenSlots) + 0.1f;
            float y = this.scrollManagerX.GetShaderAreaY;
            Vector3 position = this.panels[index].transform.position;
            panelTransform.position = new Vector3(x, y, position.z);
            index++;
        }
        // The first panel's width is used as the width of every button, so at least one
        // non-UNKNOWN spell type must exist.
        this.buttonWidth = this.panels[0].sizeScript.Width;
        // n buttons plus n - 1 gaps. For example, 5 panels of width 2 with spacing 0.2 give 10.8.
        // The total is raised to the visible width so a short row still gets limits in the right
        // order.
        float totalWidth = this.buttonWidth * this.panels.Length + this.SpaceBetweenSlots * (this.panels.Length - 1);
        if (totalWidth < this.scrollManagerX.GetShaderAreaWidth)
        {
            totalWidth = this.scrollManagerX.GetShaderAreaWidth;
        }
        // Scroll is the container's local x, so more negative values reveal later panels. With
        // total 10.8, area width 6, button 2 and area x 0, the left limit is -10.8 + 3 + 1 - 0.2 =
        // -7.0.
        this.scrollManagerX.SetSoftScrollLimitLeft = -totalWidth + this.scrollManagerX.GetShaderAreaWidth / 2f + this.buttonWidth / 2f + this.scrollManagerX.GetShaderAreaX - 0.2f;
        // With the same numbers, the right limit is -3 + 1 + 0 = -2, the end of the range at which
        // the first panels show.
        this.scrollManagerX.SetSoftScrollLimitRight = -this.scrollManagerX.GetShaderAreaWidth / 2f + this.buttonWidth / 2f + this.scrollManagerX.GetShaderAreaX;
        this.windowName.SetText(Translate.Simple("MagicWindow.SpellsTitle", false));
        // Clearing GUIchanged makes the next Update refill the slots for the new category. The
        // defense-only help button and numbers are hidden.
        this.offenseCat.OnClickMethod = delegate {
            this.selectedCategory = MagicManager.MAGIC_CATEGORY.OFFENSE;
            GameData.Magic.GUIchanged = false;
            this.SetGlowOnCategory(this.offenseCat);
            this.defenseInfo.gameObject.SetActive(false);
            this.defenseNumbers.SetActive(false);
        };
        this.defenseCat.OnClickMethod = delegate {
            this.selectedCategory = MagicManager.MAGIC_CATEGORY.DEFENSE;
            GameData.Magic.GUIchanged = false;
            this.SetGlowOnCategory(this.defenseCat);
            this.defenseInfo.gameObject.SetActive(true);
            this.defenseNumbers.SetActive(true);
        };
    }

    /// <summary>
    /// Moves the highlight: the previous button loses its glow unless it is the same button, and
    /// the new one is remembered so OnWindowClose can remove it.
    /// </summary>
    private void SetGlowOnCategory(ButtonScript categoryButton)
    {
        if (this.selectedCat != null && this.selectedCat != categoryButton)
        {
            GlowScript.DeleteGlow(this.selectedCat.gameObject);
        }
        GlowScript.CreateGlow(categoryButton.gameObject, GlowScript.GLOW_TYPE.SQUARE, null);
        this.selectedCat = categoryButton;
    }

    /// <summary>
    /// Walks the shop upgrades in order. Whenever a level offers more slots than have been counted
    /// so far, the next slot gets that level as a 1-based unlock level. Slot counts 1, 1, 2, 3 give
    /// unlock levels 1, 3 and 4 to slots 0, 1 and 2.
    /// </summary>
    public override void OnGameLoadCompleted()
    {
        BuildingConfig config = BuildingConfig.Load(Building.BUILDING_TYPE.MAGIC_SHOP);
        int slotCount = 0;
        for (int level = 0; level < config.Upgrades.Length; level++)
        {
            MagicShopUpgradeConfig upgrade = (MagicShopUpgradeConfig)(object)config.Upgrades[level];
            if (upgrade.slots > slotCount)
            {
                this.spellSlots[slotCount].unlockLevel = level + 1;
                slotCount++;
            }
        }
    }

    /// <summary>
    /// Replays the stored category's click handler so the glow, the defense-only elements and a
    /// slot refresh come back after OnWindowClose removed the glow. Any other category value does
    /// nothing here.
    /// </summary>
    public override void BeforeWindowIsShown()
    {
        switch (this.selectedCategory)
        {
            case MagicManager.MAGIC_CATEGORY.OFFENSE:
                this.offenseCat.OnClickMethod();
                break;
            case MagicManager.MAGIC_CATEGORY.DEFENSE:
                this.defenseCat.OnClickMethod();
                break;
        }
        this.Title = Translate.Simple(string.Concat("Building.", Building.BUILDING_TYPE.MAGIC_SHOP), false);
        foreach (BuyMagicPanel panel in this.panels)
        {
            panel.OnTranslation();
        }
        // Each opening puts the strip back at its right soft limit before the clip values are
        // pushed to the materials and panels.
        this.scrollManagerX.SetScrollToSoftLimitRight();
        this.scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.CLIP_X);
        this.scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X);
        this.scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TILING_CLIP_X);
        this.scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.TILING_DESATURE_X);
        this.scrollManagerX.UpdateShaderProperties(ReferenceDictionary.MATERIAL_KEY.PARTICLE_ADDITIVE_X);
        for (int i = 0; i < this.panels.Length; i++)
        {
            this.panels[i].SetShaderProperties(this.scrollManagerX.GetLeftShaderValue, this.scrollManagerX.GetRightShaderValue);
        }
    }

    private void Update()
    {
        // The flag is set back to true first, so the slots are rebuilt once per request rather
        // than every frame.
        if (!GameData.Magic.GUIchanged)
        {
            GameData.Magic.GUIchanged = true;
            for (int i = 0; i < this.spellSlots.Length; i++)
            {
                // Every slot is emptied, then filled if a spell is bought for it, or locked if it
                // lies beyond availableSlots. With 3 available slots and 1 spell bought, slot 0 is
                // filled, slots 1 and 2 stay empty and the rest are locked.
                this.spellSlots[i].SetEmpty();
                if (GameData.Magic.PurchasedMagicCount(this.selectedCategory) > i)
                {
                    // Defense spells use the slot index as their index into
                    // GameData.Magic.MagicTimes. Offense passes 0, which SetSpell does not store.
                    this.spellSlots[i].SetSpell(GameData.Magic.PurchasedMagicType(i, this.selectedCategory), this.selectedCategory, this.selectedCategory == MagicManager.MAGIC_CATEGORY.DEFENSE ? i : 0);
                }
                else if (i >= GameData.Magic.availableSlots)
                {
                    this.spellSlots[i].LockSlot();
                }
            }
        }
        if (this.scrollManagerX.IsScrollChanged)
        {
            this.container.transform.localPosition = new Vector3(this.scrollManagerX.Scroll, 0f, 0f);
        }
        // The panels accept clicks only while the scroll manager allows them.
        if (this.scrollManagerX.IsClickBanChanged)
        {
            foreach (BuyMagicPanel panel in this.panels)
            {
                panel.IsClickAllowed = this.scrollManagerX.IsClickAllowed;
            }
        }
        // Timer labels refresh only when CoreScript.NewSecondStarted is set. A slot whose time has
        // run out clears itself during this pass.
        if (CoreScript.NewSecondStarted)
        {
            for (int i = this.spellSlots.Length - 1; i >= 0; i--)
            {
                this.spellSlots[i].UpdateTimers();
            }
        }
    }

    /// <summary>
    /// Plays the effect on the remove buttons of the available slots and stops at the first slot
    /// beyond availableSlots. Each button grows to 1.4 times its scale over 0.3, then shakes its z
    /// rotation up to 12.5 over 1, then shrinks back over 0.2. Each step is chained to the previous
    /// one's id.
    /// </summary>
    public void AnimateSellButtons()
    {
        for (int i = 0; i < this.spellSlots.Length; i++)
        {
            if (i >= GameData.Magic.availableSlots)
            {
                return;
            }
            GameObject button = this.spellSlots[i].removeSpell.gameObject;
            Vector3 startScale = button.transform.localScale;
            Vector3 bigScale = new Vector3(startScale.x * 1.4f, startScale.y * 1.4f, startScale.z);
            button.transform.localScale = startScale;
            ulong growId = EasingManager.Add(new EasingManager.EasingDelegate(SpecialMath.EasingQuadOut), button, EasingManager.EasingTargetVector3.SCALE, startScale, bigScale, 0.3f);
            ulong shakeId = EasingManager.AddAfter(growId, new EasingManager.EasingDelegate(SpecialMath.EasingShakeDescending), button, EasingManager.EasingTargetVector3.ROTATION, StaticDefinition.Vector3Zero, new Vector3(0f, 0f, 12.5f), 1f);
            EasingManager.AddAfter(shakeId, new EasingManager.EasingDelegate(SpecialMath.EasingLerp), button, EasingManager.EasingTargetVector3.SCALE, bigScale, startScale, 0.2f);
        }
    }

    /// <summary>
    /// selectedCat is cleared so the next SetGlowOnCategory does not delete the glow a second time.
    /// selectedCategory is kept for BeforeWindowIsShown.
    /// </summary>
    public override void OnWindowClose()
    {
        if (this.selectedCat != null)
        {
            GlowScript.DeleteGlow(this.selectedCat.gameObject);
            this.selectedCat = null;
        }
    }

    /// <summary>
    /// One slot of the bought-spells row, shown as locked, empty or holding a spell.
    /// </summary>
    [Serializable]
    public class SpellSlot
    {
        public SpriteRenderer icon;

        public ButtonScript lockIcon;

        public GameObject foreground;

        public GameObject nameBackground;

        public TextBoxWidthScript nameLabel;

        /// <summary>
        /// Filled by OnGameLoadCompleted and shown in the lock dialog.
        /// </summary>
        public int unlockLevel;

        public ButtonScript removeSpell;

        public TextBoxWidthScript timeLabel;

        public GameObject timeLabelBG;

        /// <summary>
        /// Index into GameData.Magic.MagicTimes, also passed to SellMagic when the slot is cleared.
        /// </summary>
        private int timer;

        private MagicManager.MAGIC_TYPE magicType;

        private MagicManager.MAGIC_CATEGORY magicCategory;

        public SpellSlot()
        {
        }

        /// <summary>
        /// Hides everything but the lock icon. Clicking the icon shows a dialog naming unlockLevel.
        /// </summary>
        public void LockSlot()
        {
            this.lockIcon.gameObject.SetActive(true);
            this.foreground.SetActive(false);
            this.nameBackground.SetActive(false);
            this.nameLabel.gameObject.SetActive(false);
            this.icon.gameObject.SetActive(false);
            this.removeSpell.gameObject.SetActive(false);
            this.timeLabel.gameObject.SetActive(false);
            this.timeLabelBG.SetActive(false);
            this.lockIcon.OnClickMethod = delegate {
                DialogWindow.AddMessage(Translate.Simple("MagicWindow.LockInfoTitle", false), Translate.Var("MagicWindow.LockInfoBody", this.unlockLevel.ToString()), null, false, null, null, null);
            };
        }

        public void SetEmpty()
        {
            this.lockIcon.gameObject.SetActive(false);
            this.foreground.SetActive(false);
            this.nameBackground.SetActive(false);
            this.nameLabel.gameObject.SetActive(false);
            this.icon.gameObject.SetActive(false);
            this.removeSpell.gameObject.SetActive(false);
            this.timeLabel.gameObject.SetActive(false);
            this.timeLabelBG.SetActive(false);
        }

        public void SetSpell(MagicManager.MAGIC_TYPE mType, MagicManager.MAGIC_CATEGORY mCat, int timer)
        {
            this.magicType = mType;
            this.magicCategory = mCat;
            this.lockIcon.gameObject.SetActive(false);
            this.foreground.SetActive(true);
            this.nameBackground.SetActive(true);
            this.nameLabel.gameObject.SetActive(true);
            this.nameLabel.SetText(Translate.Simple(string.Concat("Magic.", this.magicType.ToString()), false));
            this.icon.gameObject.SetActive(true);
            this.icon.sprite = ReferenceDictionary.GetSpellSprite(this.magicType);
            this.removeSpell.gameObject.SetActive(true);
            // Only defense spells show and track a remaining time.
            if (this.magicCategory == MagicManager.MAGIC_CATEGORY.DEFENSE)
            {
                this.timeLabel.gameObject.SetActive(true);
                this.timeLabelBG.SetActive(true);
                this.timer = timer;
            }
            this.removeSpell.OnClickMethod = new SimpleDelegate(this.ClearSlot);
        }

        /// <summary>
        /// Returns early for slots whose time label is hidden, such as offense, empty or locked
        /// slots. The shown value is the end time minus the elapsed time, rounded up: an end time
        /// of 100 with 40.3 elapsed shows 59.7, rounded up to 60. Once the end time is below the
        /// elapsed time, the slot sells itself.
        /// </summary>
        public void UpdateTimers()
        {
            if (!this.timeLabel.gameObject.activeInHierarchy)
            {
                return;
            }
            if (GameData.Magic.MagicTimes[this.timer].HasValue)
            {
                this.timeLabel.SetText(SpecialMath.Format(Mathf.CeilToInt((float)GameData.Magic.MagicTimes[this.timer].Value - GameData.Magic.elapsedTime)));
                if ((float)GameData.Magic.MagicTimes[this.timer].Value < GameData.Magic.elapsedTime)
                {
                    this.ClearSlot();
                    return;
                }
            }
            else
            {
                this.timeLabel.SetText("--:--:--");
            }
        }

        /// <summary>
        /// The category comes from the registered MagicWindow instance rather than this slot's
        /// stored magicCategory. The spell is sold, the sell event is raised, and GUIchanged is
        /// cleared so the next Update rebuilds all slots.
        /// </summary>
        private void ClearSlot()
        {
            GameData.Magic.GUIchanged = false;
            MagicManager.MAGIC_CATEGORY mAGICCATEGORY = ElementManager.Get<MagicWindow>(string.Concat("WindowType.", WindowType.MAGIC)).selectedCategory;
            GameData.Magic.SellMagic(MagicConfig.Load(this.magicType), mAGICCATEGORY, this.timer);
            GS_Events.RequestEvent(new SimpleDelegate(GS_Events.SpellsSell), new object[] { this.magicType, mAGICCATEGORY });
            this.SetEmpty();
        }
    }
}
