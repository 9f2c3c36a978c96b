/*
 * Wraps one entry offered for consumption in the hero shop's skill-XP window and hands it to that
 * window when picked. The entry is built either around a hero avatar or around a stack of bottles.
 * A hero entry flips its selected state on each transfer, asking for confirmation only before
 * selecting. A bottle entry moves one bottle per click, or one every 0.05 s after a 0.75 s hold,
 * and asks the window to delete it once the stack is empty; AddBottle takes one back. The class is
 * not a component, so its owner must call Update every frame for holds to work. Value gives the
 * amount the entry is worth.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillConsumeButton
{
    private GameObject item;

    private BottleButtonScript bottleButton;
    private AvatarMiniatureScript heroAvatar;

    private Hero hero;
    private Bottle bottle;
    /// <summary>
    /// Bottles left in this entry; it reaches 0 only through TransferBottle.
    /// </summary>
    private int stack;

    public int buttonID = -1;
    private bool isSelected;

    // Holder
    private bool isHolding;
    private bool firstHoldTick;
    /// <summary>
    /// Set by Disable and cleared by Enable; while it is set, new holds cannot start and clicks
    /// stay blocked.
    /// </summary>
    private bool limitDisable;
    private float holdDelay;

    private HeroShopHeroConsumeSkillExpWindow skillWindow;

    /// <summary>
    /// Hero entries leave bottleButton and bottle unset; the other members pick their hero branch
    /// by testing heroAvatar or bottleButton for null.
    /// </summary>
    public SkillConsumeButton(int heroID, GameObject srcPref, Transform parent, float scale)
    {
        hero = HeroManager.DictionaryOfHeroes[heroID];
        heroAvatar = UnityEngine.Object.Instantiate(srcPref).GetComponent<AvatarMiniatureScript>();
        heroAvatar.transform.parent = parent;
        heroAvatar.transform.localPosition = Vector3.zero;
        heroAvatar.transform.localScale = new Vector3(scale, scale, 1);

        ChangeMaterial(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X), ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_X));

        heroAvatar.SetAvatar(hero.HeroType);
        heroAvatar.SetLevel(hero.Level);

        item = heroAvatar.gameObject;

        skillWindow = ElementManager.Get<HeroShopHeroConsumeSkillExpWindow>("WindowType." + WindowType.HERO_SHOP_HERO_CONSUME_SKILL_EXP);

        heroAvatar.OnClickMethod = delegate
        {
            // Deselecting transfers straight away. Selecting first shows the ConsumeHero
            // confirmation and transfers only from its callback, so isSelected flips only when a
            // transfer happens.
            if (isSelected)
            {
                skillWindow.TransferHero(this);
                isSelected = !isSelected;
            }
            else
            {
                DialogWindow.AddTranslatedMessage("ConsumeHero.Title", "ConsumeHero.Body", delegate
                {
                    skillWindow.TransferHero(this);
                    isSelected = !isSelected;
                },
                true);
            }
        };
    }

    /// <summary>
    /// selected sets the initial isSelected, which the bottle click paths never change.
    /// </summary>
    public SkillConsumeButton(Bottle bottle, int stack, GameObject srcPref, Transform parent, float scale, bool selected = false)
    {
        isSelected = selected;
        this.bottle = bottle;
        this.stack = stack;
        GameObject container = UnityEngine.Object.Instantiate(srcPref);
        container.transform.parent = parent;
        container.transform.localPosition = Vector3.zero;
        container.transform.localScale = new Vector3(scale, scale, 1);

        bottleButton = container.GetComponent<BottleButtonReferenceScript>().childScript;
        bottleButton.parentSlot = container;
        // Uses the same clip tags that ChangeMaterial and SetShaderProperties later target.
        bottleButton.style = "<clipX>";
        bottleButton.bottleName.style = "clipx";
        bottleButton.SetBottle(bottle, stack);

        item = container;

        ChangeMaterial(ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X), ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.TEXTBOX_CLIP_X));

        bottleButton.OnDownMethod = delegate
        {
            // An empty or limit-disabled stack never starts a hold.
            if (this.stack > 0 && !limitDisable)
            {
                isHolding = true;
                holdDelay = 0.75f;
                firstHoldTick = false;
            }
        };

        skillWindow = ElementManager.Get<HeroShopHeroConsumeSkillExpWindow>("WindowType." + WindowType.HERO_SHOP_HERO_CONSUME_SKILL_EXP);

        bottleButton.OnUpMethod = delegate
        {
            isHolding = false;
            // Releasing on an empty stack removes the entry from the window, which covers stacks
            // emptied by a hold.
            if (this.stack == 0)
                skillWindow.DeleteBottles(this);
        };

        bottleButton.OnClickMethod = delegate
        {
            // A release that ends a hold has already transferred its bottles in Update, so only a
            // tap transfers here.
            if (!firstHoldTick)
            {
                TransferBottle();

                if (this.stack == 0)
                    skillWindow.DeleteBottles(this);
            }
        };
    }

    public bool IsSelected { get { return isSelected; } }
    public bool IsHero { get { return heroAvatar != null; } }
    public int Stack { get { return stack; } }
    public Bottle Bottle { get { return bottle; } }
    public int HeroID { get { return hero.Id; } }

    public int Value
    {
        get
        {
            // Ordinary bottles are worth their bottle value times the stack. Heroes and hero-type
            // bottles are priced by rarity, with a multiplier of 3 when their hero type matches
            // the window's hero and 2 otherwise.
            if (bottleButton != null && BottleManager.GetBottleType(bottle) != BottleType.HERO)
                return (BottleManager.GetBottleValue(bottle) * stack);
            else
            {
                Rarity rarity = Rarity.UNKNOWN;
                int level = 1;
                HeroType heroType = HeroType.UNKNOWN;
                int strack = 1;

                // A hero counts once, at its own level; a hero bottle uses the bottle's type and
                // rarity, level 1, and the stack as its count.
                if (bottleButton == null)
                {
                    heroType = hero.HeroType;
                    rarity = hero.Rarity;
                    level = hero.Level;
                }
                else
                {
                    heroType = SpecialMath.ToEnum<HeroType>(bottle);
                    rarity = SpecialMath.ToEnum<Rarity>(BottleManager.GetBottleRarity(bottle).ToString());
                    strack = stack;
                }

                int multiplayer = (heroType == skillWindow.Hero.HeroType) ? 3 : 2;

                // For example, a LEGEND hero of level 3 that matches the window's hero is worth 1
                // × (10000 × 3 + 100 × 3) = 30300. A stack of 2 non-matching LEGEND hero bottles
                // is worth 2 × (10000 × 2 + 100 × 1) = 40200. Rarities other than RARE, EPIC and
                // LEGEND fall to the default SKILL_XP_S formula.
                switch (rarity)
                {
                    default: return (strack * (BottleManager.GetBottleValue(Bottle.SKILL_XP_S) * multiplayer + 25 * level));
                    case Rarity.RARE: return (strack * (BottleManager.GetBottleValue(Bottle.SKILL_XP_M) * multiplayer + 50 * level));
                    case Rarity.EPIC: return (strack * (BottleManager.GetBottleValue(Bottle.SKILL_XP_L) * multiplayer + 75 * level));
                    case Rarity.LEGEND: return (strack * (10000 * multiplayer + 100 * level));
                }
            }
        }
    }

    public void Update()
    {
        // Only bottle entries set isHolding, so bottleButton is present here.
        if (isHolding)
        {
            if (!bottleButton.IsDisabled)
            {
                // Forces the button's scale-down on every frame of the hold.
                bottleButton.ForceScaledown();
                holdDelay -= Time.deltaTime;
                // The first transfer comes 0.75 s after the press, then one every 0.05 s, at most
                // once per frame; TransferBottle stops once the stack is 0.
                if (holdDelay < 0f)
                {
                    holdDelay = 0.05f;
                    firstHoldTick = true;
                    TransferBottle();
                }
            }
            else if (limitDisable)
                bottleButton.ForceScaledown();
        }
    }

    private void TransferBottle()
    {
        // Keeps the stack from going below 0; the window is told only after the stack display
        // updates.
        if (stack > 0)
        {
            stack--;
            bottleButton.SetStack(stack);
            skillWindow.TransferBottle(this);
        }
    }

    public void AddBottle()
    {
        // Reverses TransferBottle when a bottle comes back from the window.
        stack++;
        bottleButton.SetStack(stack);
    }

    public void ChangeMaterial(Material material, Material txtMaterial)
    {
        // Hero entries clip the avatar and its name and level text; bottle entries clip the whole
        // container hierarchy plus the bottle's name and stack text.
        if (heroAvatar != null)
        {
            heroAvatar.SetMaterials(material, "clipX");
            SpecialMath.SetMaterialToTextBox(heroAvatar.nameTxt.TextBox, "clipx", txtMaterial);
            SpecialMath.SetMaterialToTextBox(heroAvatar.level.TextBox, "clipx", txtMaterial);
        }
        else
        {
            SpecialMath.SetChildAndParentMaterials(item, material);
            BottleButtonScript itemButton = item.GetComponent<BottleButtonReferenceScript>().childScript;
            SpecialMath.SetMaterialToTextBox(itemButton.bottleName.TextBox, "clipx", txtMaterial);
            SpecialMath.SetMaterialToTextBox(itemButton.stackText, "clipx", txtMaterial);
        }
    }

    public void SetPosition(Vector3 position)
    {
        // Sets the world position, unlike SetPositionX, which keeps the local y and z.
        item.transform.position = position;
    }

    public void SetPositionX(float x)
    {
        item.transform.localPosition = new Vector3(
                                            x,
                                            item.transform.localPosition.y,
                                            item.transform.localPosition.z);
    }

    public void SetShaderProperties(float left, float right)
    {
        // left and right go into the _CLIP_LEFT and _CLIP_RIGHT shader values; for bottles, only
        // the two text boxes are set here.
        if (heroAvatar != null)
        {
            heroAvatar.SetShaderProperties(left, right);
        }
        else
        {
            SpecialMath.SetPropertyToTextBox(bottleButton.stackText, "clipx", "_CLIP_LEFT", left);
            SpecialMath.SetPropertyToTextBox(bottleButton.stackText, "clipx", "_CLIP_RIGHT", right);
            SpecialMath.SetPropertyToTextBox(bottleButton.bottleName.TextBox, "clipx", "_CLIP_LEFT", left);
            SpecialMath.SetPropertyToTextBox(bottleButton.bottleName.TextBox, "clipx", "_CLIP_RIGHT", right);
        }
    }

    public void Destroy()
    {
        UnityEngine.Object.Destroy(item);
    }

    public bool IsClickAllowed
    {
        set
        {
            if (heroAvatar != null)
            {
                heroAvatar.SetClickAllowed = value;
            }
            else
            {
                // A bottle stays clickable during an active hold even when the caller disallows
                // clicks, and is never clickable while limit-disabled.
                bottleButton.SetClickAllowed = (value || firstHoldTick) && !limitDisable;
            }
        }
    }

    public void Disable()
    {
        if (heroAvatar != null)
        {
            heroAvatar.Disable(Color.white);
        }
        else
        {
            bottleButton.Disable(Color.white);
        }
        // limitDisable also stops new holds and keeps clicks blocked through IsClickAllowed.
        limitDisable = true;
        SpecialMath.SetChildAndParentMaterials(item, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION_CLIP_X));
    }

    public void Enable()
    {
        if (heroAvatar != null)
        {
            heroAvatar.Enable();
        }
        else
        {
            bottleButton.Enable();
        }
        limitDisable = false;
        // Restores the CLIP_X material that Disable swapped for the desaturated one.
        SpecialMath.SetChildAndParentMaterials(item, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.CLIP_X));
    }

    public void Rescale(float scale)
    {
        if (heroAvatar != null)
        {
            heroAvatar.transform.localScale = new Vector3(scale, scale, 1);
        }
        else
        {
            // Bottle entries scale the instantiated container, stored as parentSlot, rather than
            // the child button.
            bottleButton.parentSlot.transform.localScale = new Vector3(scale, scale, 1);
        }
    }
}
