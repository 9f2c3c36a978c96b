/*
 * A Unity button that shows one Bottle value in a slot. For each kind of bottle it chooses the
 * icon sprite, frame, material, scale and name text, and it passes press events on to optional
 * delegates. SetBottle assigns the private Bottle property, which calls SetIcon to rebuild the
 * visuals, and then writes the stack count text. SetIcon ends by enabling or disabling the button,
 * and its noEnable flag later stops IsClickAllowed from re-enabling an empty slot. SetIcon reads
 * autoClip, style and overrideBottleText only when it runs, so changes to them show up only once a
 * different bottle is assigned.
 */
using System.Linq;
using UnityEngine;

public class BottleButtonScript : ButtonScript
{
    #region Fields and properties

    public enum ClipDirection { NONE, X, Y }
    // Scale
    private const float DEFAULT_SCALE = 0.5843858f;
    private const float DEFAULT_POS_Y = 0.084f;
    
    /// <summary>
    /// HERO_SCALE applies to hero, unit, collectable and meta-hero icons, which set their scale
    /// directly. SPELL_SCALE is returned by GetIconScale for MAGIC.
    /// </summary>
    private const float HERO_SCALE = 0.7f;
    private const float SPELL_SCALE = .5f;
    private const float HERO_POS_Y = 0f;

    /// <summary>
    /// Per-type scales that GetIconScale returns, each applied to both X and Y with Z kept at 1.
    /// </summary>
    private const float RESOURCE_SCALE = 0.676f;
    private const float SHIELD_SCALE = 0.48216f;
    private const float ENERGY_SCALE = 0.76f;
    private const float BOX_SCALE = 0.825f;

    // These refer to a parent slot
    public GameObject parentSlot;
    public GameObject heroFrame;
    public GameObject spellFrame;
    public GameObject collectableFrame;
    public GameObject cardFrame;
    public GameObject newItemMarker;
    // These are set
    public SpriteRenderer bottleIcon;
    public SpriteRenderer nameBG;
    public SpriteRenderer heroSymbol;
    // Button specific
    public SpriteRenderer collectableFrameTex;
    public SpriteRenderer collectableShard;
    public SpriteRenderer overlay;
    public TextBoxWidthScript bottleName;
    public CatlikeCoding.TextBox.TextBox stackText;

    // Section 2: external controls
    [HideInInspector]
    public string overrideBottleText;
    [HideInInspector]
    public AutoClip autoClip;
    
    // Section 3: local pars
    private int stackSize;
    /// <summary>
    /// Stays null until a bottle is first assigned. Bottle, BottleType and the click handler read
    /// .Value, which throws InvalidOperationException while it is null.
    /// </summary>
    private Bottle? bottle;
    /// <summary>
    /// Set only when SetIcon shows a blank slot, and cleared for every newly assigned bottle. While
    /// it is set, IsClickAllowed cannot re-enable the button.
    /// </summary>
    private bool noEnable;
    private SimpleDelegate onUpMethod;
    private SimpleDelegate onDownMethod;
    // Section 3.5: optional params

    [HideInInspector]
    public Material metaMaterial;
    [HideInInspector]
    public BottleMetaData metaData;
    [HideInInspector]
    public string style = string.Empty;

    /// <summary>
    /// Recomputed through BottleManager on every read, so SetIcon asks for it repeatedly instead of
    /// caching it.
    /// </summary>
    public BottleType BottleType
    {
        get { return BottleManager.GetBottleType(bottle.Value); }
    }

    // Section 4: defined methods
    public float Width
    {
        // The collider size is multiplied by the collider object's lossy scale to give a
        // world-space size. For example, a collider 1.0 wide under a lossy X scale of 0.7 gives
        // 0.7.
        get { return GetColliderSize().x*GetColliderObjectLossyScale().x; }
    }

    public float Height
    {
        get { return GetColliderSize().y*GetColliderObjectLossyScale().y; }
    }

    // Accessing methods

    public SimpleDelegate OnUpMethod
    {
        get { return onUpMethod; }
        set { onUpMethod = value; }
    }

    public SimpleDelegate OnDownMethod
    {
        get { return onDownMethod; }
        set { onDownMethod = value; }
    }

    public Bottle Bottle
    {
        get { return bottle.Value; }
        // Assigning an equal value returns at once, so re-setting the same bottle does not refresh
        // the visuals. noEnable is cleared before SetIcon runs because SetIcon may set it again.
        private set
        {
            if (bottle != null && bottle.Value == value)
            {
                return;
            }
            bottle = value;
            noEnable = false;
            SetIcon();
        }
    }

    /// <summary>
    /// Every frame, the overlay and the meta fields are reset first, so nothing left over from an
    /// earlier bottle on the same slot stays visible. Exactly one branch below then builds the new
    /// look.
    /// </summary>
    private void SetIcon()
    {
        heroFrame.SetActive(false);
        heroSymbol.gameObject.SetActive(false);
        spellFrame.SetActive(false);
        collectableFrame.SetActive(false);
        cardFrame.SetActive(false);
        if (overlay != null) overlay.gameObject.SetActive(false);

        // Optional
        metaMaterial = null;
        metaData = null;
        
        // Check for meta-bottle
        if (BottleManager.IsMeta(bottle.Value))
        {
            // It's indeed a metabottle. Get the metadata.
            metaData = BottleManager.ExtractMetaData(bottle.Value);
            nameBG.gameObject.SetActive(true);
            stackText.SetText(null); // there may be something left to remove from previous icon on the same slot - this guarantees that it isn't
            stackText.RenderText();
            switch (metaData.MetaType)
            {
                // A simple generic metahero.
                case BottleMetaType.HERO_META:
                    // ParamLeft holds a HeroType. It is mapped to a Bottle, then to an avatar key,
                    // and First throws if no sprite reference has that key.
                    Bottle herobottle = SpecialMath.ToEnum<Bottle>((HeroType)metaData.ParamLeft);
                    var typeTMP = SpecialMath.ToEnum<CommonReferences.EAvatar>(herobottle);
                    bottleIcon.sprite = CommonReferences.Get.SpriteReferences.First(adict => adict.key == typeTMP).miniature;
                    // And, since it's a unit, add a unit frame
                    heroFrame.SetActive(true);
                    heroFrame.GetComponent<SpriteRenderer>().sprite =
                        ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.UNIT_FRAME);
                    transform.localScale = new Vector3(HERO_SCALE,HERO_SCALE,1f);
                    transform.localPosition = new Vector3(transform.localPosition.x, DEFAULT_POS_Y,
                        transform.localPosition.z);
                    bottleName.SetText(style + BottleManager.GetBottleName(bottle.Value));
                    // The chained assignment stores the detected material in metaMaterial and also
                    // applies it to the icon.
                    bottleIcon.sharedMaterial = metaMaterial = BottleManager.DetectMaterial(metaData, autoClip);
                    Enable();
                    break;
                default:
                    // Any other meta type throws rather than leaving the slot half drawn.
                    throw new UnityException("Unknown BottleMetaType. Please implement bottle GUI.");
            }
            return;
        }

        // It's not a metabottle, do the default stuff.
        if (autoClip == AutoClip.Y)
        {
            SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_Y));
            if (bottle.Value == Bottle.ULTRA_STONE)
            {
                bottleIcon.sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.PREMIUM_Y);
            }
        }
        else if (autoClip == AutoClip.X)
        {
            SpecialMath.SetChildAndParentMaterials(gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X));
        }
        else if (bottle.Value == Bottle.ULTRA_STONE)
        {
            bottleIcon.sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.PREMIUM);
        }

        // AMBER skips this block even though its type is NONE. LOCKED shows its sprite and stays
        // clickable. Any other NONE bottle becomes a blank, disabled slot that noEnable keeps
        // disabled. Both cases hide the name background and return before the name is written.
        if (BottleType == BottleType.NONE && bottle.Value != Bottle.AMBER)
        {
            if (bottle.Value == Bottle.LOCKED)
            {
                bottleIcon.sprite = ReferenceDictionary.GetSprite(bottle.Value.ToReferenceKey());
                Enable();
            }
            else
            {
                bottleIcon.sprite = null;
                Disable(Color.white);
                noEnable = true;
            }
            nameBG.gameObject.SetActive(false);
            return;
        }
        nameBG.gameObject.SetActive(true);
        
        stackText.SetText(null); // there may be something left to remove from previous icon on the same slot - this guarantees that it isn't
        stackText.RenderText();
        // HERO and UNIT share the avatar miniature and the hero frame. Only HERO shows a rarity
        // symbol, and only UNIT puts the UNIT_FRAME sprite on that frame.
        if (BottleType == BottleType.HERO || BottleType == BottleType.UNIT)
        {
            var typeTMP = SpecialMath.ToEnum<CommonReferences.EAvatar>(bottle.Value);
            bottleIcon.sprite = CommonReferences.Get.SpriteReferences.First(adict => adict.key == typeTMP).miniature;
            heroFrame.SetActive(true);
            if (BottleType == BottleType.HERO)
            {
                heroSymbol.gameObject.SetActive(true);
                switch (BottleManager.GetBottleRarity(bottle.Value))
                {
                    case BottleRarity.COMMON:
                        heroSymbol.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.MINIATURE_HERO_COMMON);
                        break;
                    case BottleRarity.RARE:
                        heroSymbol.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.MINIATURE_HERO_RARE);
                        break;
                    case BottleRarity.EPIC:
                        heroSymbol.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.MINIATURE_HERO_EPIC);
                        break;
                    case BottleRarity.LEGEND:
                        heroSymbol.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.MINIATURE_HERO_LEGEND);
                        break;
                }
            }
            else
            {
                heroFrame.GetComponent<SpriteRenderer>().sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.UNIT_FRAME);
            }
            transform.localScale = new Vector3(HERO_SCALE,HERO_SCALE,1f);
            transform.localPosition = new Vector3(transform.localPosition.x, DEFAULT_POS_Y,
                transform.localPosition.z);
        }
        else if (BottleType == BottleType.COLLECTABLE)
        {
            // Substring(2) drops the first two characters of the enum name. The rest is used both
            // as the avatar key and in the "Hero." translation key.
            string heroName = bottle.Value.ToString().Substring(2);
            var typeTMP = SpecialMath.ToEnum<CommonReferences.EAvatar>(heroName);
            bottleIcon.sprite = CommonReferences.Get.SpriteReferences.First(adict => adict.key == typeTMP).miniature;
            collectableFrame.SetActive(true);
            // The rarity selects a matching pair of frame and shard sprites.
            Rarity heroRarity = Hero.FindCurrentOrDefaultRarity(bottle.Value);
            switch (heroRarity)
            {
                case Rarity.COMMON:
                    collectableFrameTex.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_COMMON);
                    collectableShard.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_SHARD_COMMON);
                    break;
                case Rarity.RARE:
                    collectableFrameTex.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_RARE);
                    collectableShard.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_SHARD_RARE);
                    break;
                case Rarity.EPIC:
                    collectableFrameTex.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_EPIC);
                    collectableShard.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_SHARD_EPIC);
                    break;
                case Rarity.LEGEND:
                    collectableFrameTex.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_LEGEND);
                    collectableShard.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_SHARD_LEGEND);
                    break;
            }
            transform.localScale = new Vector3(HERO_SCALE,HERO_SCALE,1f);
            transform.localPosition = new Vector3(transform.localPosition.x, DEFAULT_POS_Y,
                transform.localPosition.z);
            // Collectables set their own name here, which is why the shared naming step below
            // leaves them out.
            if (string.IsNullOrEmpty(overrideBottleText))
            {
                bottleName.SetText(style + Translate.Simple("Bottle.Collectable", false) +
                                   ": " + Translate.Simple("Hero." + heroName, false));
            }
            else
            {
                bottleName.SetText(style + overrideBottleText);
            }
        }
        else if (BottleType == BottleType.BOX)
        {
            // The overlay tint comes from a color key mapped from the bottle value.
            // RefreshOverlayColor applies the same mapping later.
            bottleIcon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.BOX);
            if (overlay != null)
            {
                overlay.gameObject.SetActive(true);
                overlay.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.BOX_OVERLAY);
                overlay.color = ReferenceDictionary.GetColor(SpecialMath.ToEnum<ReferenceDictionary.COLOR_KEY>(bottle.Value));
            }
            transform.localScale = GetIconScale(BottleType);
            transform.localPosition = new Vector3(transform.localPosition.x, DEFAULT_POS_Y,
                                                  transform.localPosition.z);
        }
        else
        {
            // Any remaining type takes its sprite from its reference key. MAGIC adds the spell
            // frame, RANDOM_HERO adds the card frame, and other types get no frame.
            bottleIcon.sprite = ReferenceDictionary.GetSprite(bottle.Value.ToReferenceKey());

            switch (BottleType)
            {
                case BottleType.MAGIC:
                    spellFrame.SetActive(true);
                    break;
                case BottleType.RANDOM_HERO:
                    cardFrame.SetActive(true);
                    break;

            }

            transform.localScale = GetIconScale(BottleType);
            transform.localPosition = new Vector3(transform.localPosition.x, DEFAULT_POS_Y,
                transform.localPosition.z);
        }
        // An override text replaces the BottleManager name, and the style prefix is added in both
        // cases.
        if (BottleType != BottleType.COLLECTABLE)
        {
            if (string.IsNullOrEmpty(overrideBottleText))
            {
                bottleName.SetText(style + BottleManager.GetBottleName(bottle.Value));
            }
            else
            {
                bottleName.SetText(style + overrideBottleText);
            }
        }
        // Every non-blank, non-meta bottle ends here, enabled.
        Enable();
    }

    /// <summary>
    /// Reapplies the box tint without rebuilding the icon. It does nothing unless the bottle is a
    /// BOX and an overlay exists.
    /// </summary>
    public void RefreshOverlayColor()
    {
        if (BottleType == BottleType.BOX && overlay != null)
        {
            overlay.color = ReferenceDictionary.GetColor(SpecialMath.ToEnum<ReferenceDictionary.COLOR_KEY>(bottle.Value));
        }
    }

    /// <summary>
    /// MAGIC is checked before the switch, and any type not listed falls through to the default.
    /// For example, SHIELD gives (0.48216, 0.48216, 1).
    /// </summary>
    public static Vector3 GetIconScale(BottleType bottleType)
    {
        if (bottleType == BottleType.MAGIC)
        {
            return new Vector3(SPELL_SCALE,SPELL_SCALE,1f);
        }

        switch (bottleType)
        {
            case BottleType.RESOURCE:
                return new Vector3(RESOURCE_SCALE,RESOURCE_SCALE,1f);
            case BottleType.SHIELD:
                return new Vector3(SHIELD_SCALE,SHIELD_SCALE,1f);
            case BottleType.ENERGY:
                return new Vector3(ENERGY_SCALE,ENERGY_SCALE,1f);
            case BottleType.BOX:
                return new Vector3(BOX_SCALE,BOX_SCALE,1f);
        }

        // Neither a spell nor any other special type. It's the standard bottle!
        return new Vector3(DEFAULT_SCALE, DEFAULT_SCALE, 1f);
    }

    /// <summary>
    /// The bottle is assigned first because SetIcon clears the stack text for most bottles; writing
    /// the count afterwards keeps it. A size of 0 leaves the text empty, and any other size is
    /// shown in shortened notation after the style prefix.
    /// </summary>
    public void SetBottle(Bottle bottle, int stackSize)
    {
        Bottle = bottle;
        this.stackSize = stackSize;
        if (stackSize == 0)
        {
            stackText.SetText(null);
        }
        else
        {
            stackText.SetText(style + stackSize.ShortenedNumberNotation());
        }
        stackText.RenderText();
    }

    /// <summary>
    /// Unlike SetBottle, this writes the text even when the stack is 0, and it leaves the icon
    /// untouched.
    /// </summary>
    public void SetStack(int stack)
    {
        stackSize = stack;
        stackText.SetText(style + stack.ShortenedNumberNotation());
        stackText.RenderText();
    }
    
    /// <summary>
    /// Until this is called, clicks do not use the default handler. Calling it replaces any
    /// OnClickMethod assigned earlier.
    /// </summary>
    public void Initialize()
    {

        OnClickMethod = DefaultOnClickMethod;
    }

    /// <summary>
    /// A locked slot starts a purchase of one slot in the bottles window. Any other bottle is used
    /// with the stored stack size, which throws if no bottle has ever been assigned.
    /// </summary>
    public void DefaultOnClickMethod()
    {
        if (bottle != null && bottle.Value == Bottle.LOCKED)
        {
            ClickOnLock();
            return;
        }
        BottleManager.UseBottleWithAction(bottle.Value, stackSize, null);
    }

    private void ClickOnLock()
    {
        BottleManager.BuySlot(null, 1, WindowType.BOTTLES, null);
    }

    /// <summary>
    /// Write-only. True re-enables the button unless noEnable holds. False also clears isDown, so a
    /// press in progress is dropped before the button is disabled.
    /// </summary>
    public bool IsClickAllowed
    {
        set
        {
            if (value == true)
            {
                if (noEnable) return;
                isDisabled = false;
                UpdateScale(false);
                return;
            }
            isDown = false;
            UpdateScale(false);
            isDisabled = true;
        }
    }

    /// <summary>
    /// Press and release are forwarded to the optional delegates, and nothing happens when a
    /// delegate is null.
    /// </summary>
    protected override void OnDown()
    {
        if (onDownMethod != null) onDownMethod();
    }

    protected override void OnUp()
    {
        if (onUpMethod != null) onUpMethod();
    }
        #endregion
}
