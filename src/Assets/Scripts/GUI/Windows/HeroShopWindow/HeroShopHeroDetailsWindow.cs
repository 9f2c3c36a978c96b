/*
 * Shows one hero's details inside the hero shop and lets the player step through heroes or open
 * the windows that spend experience, change the talent or evolve the hero. OnWindowManagerStart
 * runs once to wire the buttons and build the skill and talent icons. BeforeWindowIsShown then
 * reads the hero stored under heroId, and PrepareText fills every label from that hero. The hero
 * field is only assigned in BeforeWindowIsShown, so the store-XP and evolve handlers rely on the
 * window having been shown first. The next and previous buttons change HeroId and reopen this same
 * window, which reruns BeforeWindowIsShown for the new hero.
 */
using UnityEngine;
using UniLinq;

public class HeroShopHeroDetailsWindow : GenericWindow
{
    public SpriteRenderer nameBG;
    public SpriteRenderer storeXP;
    public SpriteRenderer notStoreXP;
    public SpriteRenderer avatar;
    public SpriteRenderer heroClasIcon;

    public TextBoxWidthScript nameTxt;
    public TextBoxWidthScript levelTxt;
    public TextBoxWidthScript expHeroTxt;
    public TextBoxWidthScript skillTxt;
    public TextBoxWidthScript talentTxt;
    public TextBoxWidthScript heroXP;

    public CatlikeCoding.TextBox.TextBox heroStatTitles;
    public CatlikeCoding.TextBox.TextBox heroStatValues;

    public GameObject skillPos;
    public GameObject talentPos;

    public ProgressBarShaderScript XPProgressBar;

    public ButtonScript talentButton;
    public ButtonScript skillButton;
    public ButtonScript expHeroButton;
    public ButtonScript storeXPButton;
    public ButtonScript nextHero;
    public ButtonScript prevHero;
    public ButtonScript evoButton;

    private SkillIconScript skillIcon;
    private SkillIconScript talentIcon;

    /// <summary>
    /// Callers set this before the window opens, and BeforeWindowIsShown uses it as the key into
    /// HeroManager.DictionaryOfHeroes.
    /// </summary>
    public int HeroId
    {
        get { return heroId; }
        set { heroId = value; }
    }

    private int heroId;
    private Hero hero;

    public override void OnWindowManagerStart()
    {
        // In right-to-left mode the stat title column and the stat value column trade places, with
        // an offset applied by SpecialMath.Swap.
        if (GlobalController.ModeRightToLeft)
        {
            SpecialMath.Swap(heroStatTitles, heroStatValues, new Vector3(-0.25f, 0, 0), false);
        }

        expHeroTxt.SetText(Translate.Simple("HeroShopWindow.HeroXP"));
        skillTxt.SetText(Translate.Simple("HeroShopWindow.SkillXP"));
        talentTxt.SetText(Translate.Simple("HeroShopWindow.Talent"));

        // Changing HeroId alone does not redraw anything, so reopening this window type makes
        // BeforeWindowIsShown reload the hero and its text.
        nextHero.OnClickMethod = delegate
        {
            SetNextHero();
            WindowManager.OpenWindow(WindowType.HERO_SHOP_HERO_DETAILS, false);
        };

        prevHero.OnClickMethod = delegate
        {
            SetPreviousHero();
            WindowManager.OpenWindow(WindowType.HERO_SHOP_HERO_DETAILS, false);
        };

        skillButton.OnClickMethod = delegate
        {
            WindowManager.OpenWindow(WindowType.HERO_SHOP_HERO_CONSUME_SKILL_EXP, true);
        };

        expHeroButton.OnClickMethod = delegate
        {
            WindowManager.OpenWindow(WindowType.HERO_SHOP_HERO_CONSUME_HERO_EXP, true);
        };

        talentButton.OnClickMethod = delegate
        {
            WindowManager.OpenWindow(WindowType.TALENT, true);
        };

        // Both icons come from the same prefab, and each gets its own ButtonScript so that tapping
        // an icon does the same as its matching text button.
        var obj = Resources.Load<GameObject>("GUI/Prefabs/SkillIcon");

        skillIcon = ((GameObject)Instantiate(obj)).GetComponent<SkillIconScript>();
        talentIcon = ((GameObject)Instantiate(obj)).GetComponent<SkillIconScript>();

        skillIcon.gameObject.AddComponent<ButtonScript>().OnClickMethod = delegate
        {
            WindowManager.OpenWindow(WindowType.HERO_SHOP_HERO_CONSUME_SKILL_EXP, true);
        };

        talentIcon.gameObject.AddComponent<ButtonScript>().OnClickMethod = delegate
        {
            WindowManager.OpenWindow(WindowType.TALENT, true);
        };

        // The icons are parented to the window so they move and hide with it, and are then placed
        // at the marker objects' positions.
        skillIcon.transform.parent = transform;
        talentIcon.transform.parent = transform;

        skillIcon.transform.position = skillPos.transform.position;
        talentIcon.transform.position = talentPos.transform.position;

        // Flips experience storing on the local hero, sends the new value with the hero id through
        // GS_Events, shows a dialog matching the new state, and refreshes the two indicator
        // sprites.
        storeXPButton.OnClickMethod = delegate
        {
            if (hero.storeXP)
            {
                hero.storeXP = false;
                GS_Events.RequestEvent(GS_Events.HeroSetStoreXP, hero.Id, false);

                DialogWindow.AddMessage(Translate.Simple("Dialog.StoreXPTitle"), Translate.Simple("Dialog.StoreXPOffBody"));
            }
            else
            {
                hero.storeXP = true;
                GS_Events.RequestEvent(GS_Events.HeroSetStoreXP, hero.Id, true);

                DialogWindow.AddMessage(Translate.Simple("Dialog.StoreXPTitle"), Translate.Simple("Dialog.StoreXPOnBody"));
            }

            SetStoreXP();
        };

        // The evolve window reads its hero from the static OpenForHeroID, so that value has to be
        // set before the window is opened.
        evoButton.OnClickMethod = delegate
        {
            HeroEvoWindow.OpenForHeroID = hero.Id;
            WindowManager.OpenWindow(WindowType.HERO_EVO, true);
        };

        // The markers only supply positions, so they are removed once the icons have copied them.
        Destroy(skillPos);
        Destroy(talentPos);
    }

    public override void BeforeWindowIsShown()
    {
        ManagedAtlas.LoadAtlas(ManagedAtlas.AtlasName.HeroIcons);
        Title = Translate.Simple("Building." + Building.BUILDING_TYPE.HERO_SHOP);

        // Despite its name, this is true only with two or more heroes, so a single hero hides both
        // arrows.
        bool anyHeroes = HeroManager.DictionaryOfHeroes.Count > 1;
        nextHero.gameObject.SetActive(anyHeroes);
        prevHero.gameObject.SetActive(anyHeroes);

        // heroId must already be a key in the dictionary when the window is shown.
        hero = HeroManager.DictionaryOfHeroes[heroId];

        evoButton.gameObject.SetActive(hero.CanEvolve());

        PrepareText();
    }

    public override void OnWindowClose()
    {
        // Releases the icon atlas that BeforeWindowIsShown loaded.
        ManagedAtlas.UnloadAtlas(ManagedAtlas.AtlasName.HeroIcons, 0.15f);
    }

    private void SetStoreXP()
    {
        storeXP.gameObject.SetActive(hero.storeXP);
        notStoreXP.gameObject.SetActive(!hero.storeXP);
    }



    // -----
    // TEXT
    // -----

    private void PrepareText()
    {
        SetStoreXP();

        // The hero type is converted to the avatar enum, and the first sprite reference whose key
        // matches supplies the avatar.
        var heroType = SpecialMath.ToEnum<CommonReferences.EAvatar>(this.hero.HeroType);
        avatar.sprite = CommonReferences.Get.SpriteReferences.First(adict =>
                                                                    {
                                                                        return adict.key == heroType;
                                                                    }).avatar;

        nameTxt.SetText(Translate.Simple("Hero." + this.hero.HeroType.ToString()));

        // At or above the maximum level the bar is full and shows the translated "Max". Otherwise
        // it shows the fraction of experience toward the next level; for example, 150 of 600 gives
        // 0.25 and the text "150/600" after formatting.
        if (this.hero.Level >= this.hero.MaxLevel)
        {
            heroXP.SetText(Translate.Simple("Max"));
            XPProgressBar.Percent = 1;
        }
        else
        {
            XPProgressBar.Percent = (float)this.hero.Experience / (float)this.hero.ExperienceNeededToLevel;
            heroXP.SetText("<symbols>E</>: " + SpecialMath.FormatNumber(this.hero.Experience) + "/" + SpecialMath.FormatNumber(this.hero.ExperienceNeededToLevel));
        }

        skillIcon.skillName.SetText(this.hero.Skill.GetTranslatedName());
        // Levels are shown counting from one against a cap of seven, so a skill at Level 0 reads
        // "1/7".
        skillIcon.skillLevel.SetText((this.hero.Skill.Level + 1) + "/" + 7.ToString());
        skillIcon.skillLevel.RenderText();

        // The skill icon's sprite is looked up by the hero type name, while the talent icon's
        // sprite is looked up by the talent type name.
        ManagedAtlas.BindSprite(ManagedAtlas.AtlasName.HeroIcons, this.hero.HeroType.ToString(), skillIcon.icon);

        talentIcon.skillName.SetText(this.hero.Talent.GetTranslatedName());
        talentIcon.skillLevel.SetText((this.hero.Talent.Level + 1) + "/7");
        talentIcon.skillLevel.RenderText();

        ManagedAtlas.BindSprite(ManagedAtlas.AtlasName.HeroIcons, this.hero.Talent.Type.ToString(), talentIcon.icon);
        talentIcon.SetRecommended(this.hero.Talent.IsRecommendedFor(this.hero.HeroType));

        levelTxt.SetText(this.hero.Level.ToString());

        nameBG.sprite = this.hero.GetHeroBanner();
        heroClasIcon.sprite = ReferenceDictionary.GetHeroClassSprite(HeroConfig.Get(this.hero.HeroType).Class);

        // Titles and values go into two separate text boxes line by line, so the nth title line
        // pairs with the nth value line. The brown tag opens only the titles, and the range entry
        // has no trailing newline.
        const string colorBrown = "<flatBrown>";
        var atkTitle = colorBrown + Translate.Simple("Unit.Upgrade.ATK") + ":\n";
        var defTitle = Translate.Simple("Unit.Upgrade.DEF") + ":\n";
        var cadenceTitle = Translate.Simple("Unit.Upgrade.ATKSPD") + ":\n";
        var speedTitle = Translate.Simple("Unit.Upgrade.MOVE") + ":\n";
        var rangeTitle = Translate.Simple("Unit.Upgrade.RANGE") + ":\n";

        var atkValue = SpecialMath.FormatNumber(this.hero.Dmg) + "\n";
        var defValue = SpecialMath.FormatNumber(this.hero.HP) + "\n";
        var cadenceValue = this.hero.AttackSpeed.ToString("0.00") + "\n";
        // The speed shown includes the talent's multiplier; for example, a base of 1.5 with a
        // multiplier of 1.2 shows "1.80".
        var speedValue = (this.hero.BaseSpeed * (this.hero.Talent.GetMovementSpeedMultiplier())).ToString("0.00") + "\n";
        var rangeValue = this.hero.AttackRange.ToString("0.00");

        heroStatTitles.SetText(atkTitle + defTitle + cadenceTitle + speedTitle + rangeTitle);
        heroStatValues.SetText(atkValue + defValue + cadenceValue + speedValue + rangeValue);

        heroStatTitles.RenderText();
        heroStatValues.RenderText();
    }

    //--------------
    // CALLBACKS
    //--------------
    public override void OnCloseButtonClick()
    {
        // Closing the details puts the shop list back in DEFAULT mode, so it shows its bottom
        // buttons again instead of a selection prompt.
        HeroShopWindow heroShopWindow = ElementManager.Get<HeroShopWindow>("WindowType." + WindowType.HERO_SHOP);
        heroShopWindow.currentDisplayMode = HeroShopWindow.DISPLAY_MODE.DEFAULT;
    }

    /// <summary>
    /// Moves to the following hero in HeroManager.OrderOfHeroes, wrapping from the last hero to the
    /// first. For example, with order [4, 7, 9] and HeroId 9, the index is 2, which is the last, so
    /// HeroId becomes 4. If IndexOf gives -1, the result is the first entry.
    /// </summary>
    public void SetNextHero()
    {
        var id = HeroManager.OrderOfHeroes.IndexOf(HeroId);

        if (id < HeroManager.OrderOfHeroes.Count - 1)
        {
            id++;
        }
        else
        {
            id = 0;
        }

        HeroId = HeroManager.OrderOfHeroes[id];
    }

    /// <summary>
    /// Mirrors SetNextHero by stepping back and wrapping from the first entry to the last; an
    /// IndexOf result of -1 also lands on the last entry.
    /// </summary>
    public void SetPreviousHero()
    {
        var id = HeroManager.OrderOfHeroes.IndexOf(HeroId);

        if (id > 0)
        {
            id--;
        }
        else
        {
            id = HeroManager.OrderOfHeroes.Count - 1;
        }

        HeroId = HeroManager.OrderOfHeroes[id];
    }
}
