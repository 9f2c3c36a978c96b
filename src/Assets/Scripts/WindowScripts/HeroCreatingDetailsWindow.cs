/*
 * Shows one hero from the forge list in detail and lets the player forge that hero from collected
 * stones. BeforeWindowIsShown takes the hero order from the list window. PrepareText then fills
 * the avatar, name, rarity banner, stone cost and progress bar for currentHeroType and calls
 * RefreshPage. RefreshPage draws one of two pages, chosen by firstPageShowing: the skill text for
 * the slider level, or the dungeons and other sources that grant the hero. The next and previous
 * buttons step through the shared order with wrap-around and reopen the window. Forging needs
 * costInStone stones in the hero's stack, and when the hero bottle is new and all slots are full,
 * slots are bought first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class HeroCreatingDetailsWindow : GenericWindow
{
    public SpriteRenderer nameBG;

    public SpriteRenderer avatar;
    public SpriteRenderer avatarShadow;


    public TextBoxWidthScript nameTxt;
    public TextBoxWidthScript skillName;
    public TextBoxWidthScript stonesCount;
    public TextBoxWidthScript forgeLabel;

    public TextBoxWidthScript skillInfoText;
    public TextBoxWidthScript howToGainText;

    public ProgressBarShaderScript stonesCountBar;

    public ButtonScript forgeButton;
    public ButtonScript nextHeroButton;
    public ButtonScript prevHeroButton;
    public ButtonScript skillInfoButton;
    public ButtonScript howToGainButton;

    public SpriteRenderer stoneIcon;

    public SpriteRenderer heroClasIcon;

    /// <summary>
    /// Hero on display, set by SetHero or by the next and previous buttons, and read by every
    /// method that builds the page.
    /// </summary>
    private HeroType currentHeroType;
    private Rarity currentHeroRarity;

    /// <summary>
    /// Hero type values as ints in forge order, copied from the list window in BeforeWindowIsShown;
    /// navigation indexes into it, so it must not be empty.
    /// </summary>
    private List<int> orderedHeroes;

    /// <summary>
    /// Linear search for currentHeroType in orderedHeroes; a hero that is not in the list yields 0,
    /// so navigation treats it as the first entry.
    /// </summary>
    private int currentHeroIndex
    {
        get
        {
            for (int i = 0; i < orderedHeroes.Count; i++)
            {
                if ((int)currentHeroType == orderedHeroes[i])
                {
                    return i;
                }
            }

            return 0;
        }
    }

    /// <summary>
    /// Both are filled by PrepareText: the stones held in the hero's stack, and the stones needed
    /// to forge, which depend on rarity.
    /// </summary>
    private int currentStoneCount;
    private int costInStone;

    /// <summary>
    /// bottle is the stone stack that forging spends; collHeroType is the bottle that forging adds
    /// one of.
    /// </summary>
    private Bottle bottle;
    private Bottle collHeroType;

    private IDictionary<string, object> dungeonConfig;
    private IDictionary<string, object> forgeConfig;

    /// <summary>
    /// Chooses what RefreshPage draws: true for the skill page with the level slider, false for the
    /// page listing where the hero can be gained.
    /// </summary>
    private bool firstPageShowing = true;

    public TextBoxScrollScript scrolledDescription;

    public SliderScript levelSlider;

    /// <summary>
    /// Both configs are read once after game load; the gain-source builders index them later, so
    /// this must have run before the window opens.
    /// </summary>
    public override void OnGameLoadCompleted()
    {
        dungeonConfig = CacheManager.ReadMisc(MiscCache.REWARDS_DUNGEON);
        forgeConfig = CacheManager.ReadMisc(MiscCache.FORGE_CONFIG);
    }

    /// <summary>
    /// Builds one line per dungeon tier, naming the maps whose reward list has an entry keyed "C_"
    /// plus the hero type name. Example: map values 301, 304 and 307 group under tier 3 as [1, 4,
    /// 7] and render as the tier label followed by "1, 4 Or 7", with Or translated.
    /// </summary>
    private List<string> GetMapsForGainHero()
    {
        List<string> amapsStrings = new List<string>();

        Dictionary<int, List<int>> amaps = new Dictionary<int, List<int>>();

        foreach (KeyValuePair<string, object> maps in dungeonConfig)
        {

            object[] arew = ((IEnumerable<object>)((IDictionary<string, object>)maps.Value)["Rewards"]).ToArray();

            foreach (var reward in arew)
            {
                if (((IDictionary<string, object>)reward)["Key"].ToString() == ("C_" + currentHeroType))
                {
                    // The dungeon key parses to a MapName value; the hundreds give the tier and
                    // the remainder gives the map number, so 305 becomes tier 3, map 5.
                    int amap = (int)SpecialMath.ToEnum<DungeonHelper.MapName>(maps.Key);

                    int atmap = amap / 100;

                    if (!amaps.ContainsKey(atmap))
                    {
                        var alist = new List<int>() { amap % 100 };
                        amaps.Add(atmap, alist);
                    }
                    else
                    {
                        amaps[atmap].Add(amap % 100);
                    }
                }

            }
        }

        foreach (KeyValuePair<int, List<int>> kvp in amaps)
        {
            string atframe = "HeroDungeonWindow.Tier" + kvp.Key;

            string atns = kvp.Value[0].ToString();

            // With two or more maps, the middle ones are joined by commas and the last is joined
            // by the translated "Or"; a single map is printed on its own.
            if (kvp.Value.Count > 1)
            {
                for (int i = 1; i < kvp.Value.Count - 1; i++)
                {
                    atns += ", " + kvp.Value[i];
                }
                atns += string.Format(" {0} {1}", Translate.Simple("Or"), kvp.Value[kvp.Value.Count - 1]);
            }

            // The tier name is translated and lowercased before the map numbers are appended.
            amapsStrings.Add(Translate.Simple(atframe).ToLower() + " " + atns);
        }

        return amapsStrings;

    }

    /// <summary>
    /// Turns the hero's forge config entry into translated source lines. Only PREMIUM, DAILY,
    /// TROPHIES and ADS are recognized, and any other string is skipped. The hero type needs a key
    /// in forgeConfig, which holds for every hero the list window orders.
    /// </summary>
    private List<string> GetAnotherPlacesForGain()
    {
        List<string> aplaces = new List<string> {  };

        var placesUs = ((IEnumerable<object>)forgeConfig[currentHeroType.ToString()]);

        foreach (string place in placesUs)
        {
            switch (place)
            {
                case "PREMIUM":
                    aplaces.Add(Translate.Simple("CreatingHeroWindow.GAIN_FROM_PREMIUM"));
                    break;
                case "DAILY":
                    aplaces.Add(Translate.Simple("CreatingHeroWindow.GAIN_FROM_DAILY"));
                    break;
                case "TROPHIES":
                    aplaces.Add(Translate.Simple("CreatingHeroWindow.GAIN_FROM_TROPHIES"));
                    break;
                case "ADS":
                    aplaces.Add(Translate.Simple("CreatingHeroWindow.GAIN_FROM_ADS"));
                    break;
            }

        }

        return aplaces;
    }
    public override void OnWindowManagerStart()
    {
        // Navigation changes currentHeroType first, then asks the window manager to open this
        // window again for the new hero.
        nextHeroButton.OnClickMethod = () =>
        {
            SetNextHero();
            WindowManager.OpenWindow(WindowType.HERO_CREATING, false);
        };

        prevHeroButton.OnClickMethod = () =>
        {
            SetPreviousHero();
            WindowManager.OpenWindow(WindowType.HERO_CREATING, false);
        };

        // The disabled, glowing button marks the page on screen. This click shows the gain-sources
        // page (firstPageShowing false), so skillInfoButton becomes the disabled one.
        skillInfoButton.OnClickMethod = () =>
        {
            firstPageShowing = false;
            RefreshPage();

            skillInfoButton.Disable();
            howToGainButton.Enable();
            GlowScript.CreateGlow(skillInfoButton.gameObject, GlowScript.GLOW_TYPE.BUTTON_230x70);
            GlowScript.DeleteGlow(howToGainButton.gameObject);
        };

        // The starting button state matches firstPageShowing being true: the skill page, with
        // howToGainButton disabled and glowing.
        skillInfoButton.Enable();
        howToGainButton.Disable();
        GlowScript.CreateGlow(howToGainButton.gameObject, GlowScript.GLOW_TYPE.BUTTON_230x70);

        howToGainButton.OnClickMethod = () =>
        {
            firstPageShowing = true;
            RefreshPage();

            skillInfoButton.Enable();
            howToGainButton.Disable();
            GlowScript.CreateGlow(howToGainButton.gameObject, GlowScript.GLOW_TYPE.BUTTON_230x70);
            GlowScript.DeleteGlow(skillInfoButton.gameObject);
        };

        howToGainText.SetText(Translate.Simple("CreatingHeroWindow.HowToGain"));
        skillInfoText.SetText(Translate.Simple("CreatingHeroWindow.SkillInfo"));

        forgeButton.OnClickMethod = () =>
        {
            // The dialog offers a confirm action only when the stack holds enough stones;
            // otherwise it only states the requirement. The stack is read again here instead of
            // using currentStoneCount.
            if (BottleManager.GetBottleStack(bottle) >= costInStone)
                DialogWindow.AddMessage(Translate.Simple("Bottle.Collectable") + ": " + Translate.Simple("Hero." + currentHeroType),
                    Translate.Var("Dialog.CollectableUse", costInStone.ToString()), () =>
                    {
                        // When the hero bottle is not yet in a stack and the used count plus one
                        // exceeds the unlocked slots, slots are bought first and the conversion
                        // runs in the purchase callback. Example: 10 used of 10 unlocked gives
                        // aslots 1.
                        if (!(BottleManager.BottleInStack(collHeroType)) && BottleManager.Count + 1 > BottleManager.UnlockedSlots)
                        {
                            int aslots = BottleManager.Count + 1 - BottleManager.UnlockedSlots;
                            if (aslots < 1) 
                                aslots = 1;
                            BottleManager.BuySlot(() =>
                                                  {
                                                      ConvertCollectables(bottle, collHeroType, costInStone);
                                                  }, aslots, WindowType.BOTTLES);
                        }
                        else
                            ConvertCollectables(bottle, collHeroType, costInStone);
                    }, true);
            else
                DialogWindow.AddMessage(Translate.Simple("Bottle.Collectable") + ": " + Translate.Simple("Hero." + currentHeroType),
                    Translate.Var("Dialog.CollectableReq", costInStone.ToString()), null, false);
        };

        // Skill levels run from 1 to 7 and start at the maximum; RefreshPage passes CurrentValue
        // minus one to Skill.Create, so level 7 becomes index 6.
        levelSlider.Prepare(new DialogSliderConfig {
                initialValue = 7,
                maxValue = 7,
                minValue = 1
            });

        // Either slider step redraws the current page, so the skill text follows the chosen level.
        levelSlider.OnDecrease = OnSliderChange;
        levelSlider.OnIncrease = OnSliderChange;
    }

    private void OnSliderChange(SliderScript param)
    {
        RefreshPage();
    }

    /// <summary>
    /// Adds one hero bottle through BottleManager.GameSparks, then spends count stones from the
    /// bottle field.
    /// </summary>
    private void ConvertCollectables(Bottle collectables, Bottle hero, int count)
    {
        BottleManager.GameSparks.Add(hero, 1);
        BottleManager.UseBottle(bottle, count);
    }

    /// <summary>
    /// The hero order comes from the list window, so navigation follows the same sequence the list
    /// shows; it is loaded before PrepareText and navigation use it.
    /// </summary>
    public override void BeforeWindowIsShown()
    {
        orderedHeroes = ElementManager.Get<HeroCreatingWindow>("WindowType." + WindowType.HERO_CREATING_LIST). GetHeroOrderForCreating();
      
        PrepareText();
        scrolledDescription.RefreshScrollMaterial();
    }

    private void PrepareText()
    {
        Title = Translate.Simple("CreatingHeroWindow.Title2");
        currentHeroRarity = HeroConfig.Get(SpecialMath.ToEnum<HeroType>(currentHeroType)).rarity;

        // The avatar sprite is found by converting the hero type to EAvatar; First throws if no
        // sprite reference has that key.
        CommonReferences.EAvatar heroTypeAvatar = SpecialMath.ToEnum<CommonReferences.EAvatar>(currentHeroType);

        avatar.sprite = CommonReferences.Get.SpriteReferences.First((adict) => adict.key == heroTypeAvatar).avatar;
        avatarShadow.sprite = avatar.sprite;

        nameTxt.SetText(Translate.Simple("Hero." + currentHeroType.ToString()));
        forgeLabel.SetText(Translate.Simple("CreatingHeroWindow.Forge"));

        RefreshPage();

        // The stone data is read after RefreshPage, which does not use it. collHeroType is parsed
        // from the stone bottle's name with its first two characters removed.
        bottle = BottleManager.GetHeroBottleByType(currentHeroType);
        currentStoneCount = BottleManager.GetBottleStack(bottle);
        collHeroType = SpecialMath.ToEnum<Bottle>(bottle.ToString().Substring(2));

        // Rarity sets the shard icon, the banner and the forge cost: 50 for rare, 100 for epic,
        // 300 for legend, and 20 for common or any other rarity.
        switch (currentHeroRarity)
        {
            case Rarity.RARE:
                stoneIcon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_SHARD_RARE);
                nameBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.RARE_BANNER);
                costInStone = 50;
                break;
            case Rarity.EPIC:
                stoneIcon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_SHARD_EPIC);
                nameBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.EPIC_BANNER);
                costInStone = 100;
                break;
            case Rarity.LEGEND:
                stoneIcon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_SHARD_LEGEND);
                nameBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.LEGEND_BANNER);
                costInStone = 300;
                break;
            default:
                stoneIcon.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_SHARD_COMMON);
                nameBG.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COMMON_BANNER);
                costInStone = 20;
                break;
        }

        // The button is enabled only when the stones held cover the cost.
        if (currentStoneCount < costInStone)
        {
            forgeButton.Disable();
        }
        else
        {
            forgeButton.Enable();
        }

        // Ratio of stones held to stones needed; for example, 30 of 50 gives 0.6, and holding more
        // than the cost gives a value above 1.
        stonesCountBar.Percent = (float)currentStoneCount / (float)costInStone;
        stonesCount.SetText(currentStoneCount + "/" + costInStone);
    }

    /// <summary>
    /// Redraws only the parts that depend on the page: the heading, the scrolled text, the class
    /// icon and whether the slider is visible.
    /// </summary>
    private void RefreshPage()
    {
        if (firstPageShowing)
        {
            // The heading shows the skill name with the slider level out of 7, for example
            // "(5/7)".
            skillName.SetText(Translate.Simple("Hero." + currentHeroType.ToString() + ".SkillName") + " (" + levelSlider.CurrentValue +"/7)");

			string aheroDescription = Skill.Create(currentHeroType, levelSlider.CurrentValue - 1).ProcessTranslation();
            string atext = "<clipY>" + aheroDescription;
            scrolledDescription.SetText(atext);

            heroClasIcon.sprite = ReferenceDictionary.GetHeroClassSprite(HeroConfig.Get(currentHeroType).Class);
            levelSlider.gameObject.SetActive(true);
            
        }
        else
        {
            skillName.SetText(Translate.Simple("CreatingHeroWindow.HowToGain"));

            var alistOfMaps = GetMapsForGainHero();

            var stringBuilder = new StringBuilder();

            // Set once any map line or other source line is written; if none is written, the
            // no-information message follows the prefix instead.
            bool afirst = false;

            stringBuilder.Append("<clipY>");

        
            foreach (string map in alistOfMaps)
            {
                stringBuilder.Append(" - "); 
                stringBuilder.Append(Translate.Simple("CreatingHeroWindow.AfterDungeon"));
                stringBuilder.Append(" ");
                stringBuilder.AppendLine(map);
                afirst = true;
            }

            var aanotherPlacesForGain = GetAnotherPlacesForGain();

            foreach (string otherPlace in aanotherPlacesForGain)
            {
                stringBuilder.Append(" - ");
                stringBuilder.AppendLine(otherPlace);
                afirst = true;
            }

            if (!afirst)
            {
                stringBuilder.Append(Translate.Simple("CreatingHeroWindow.NoInformation"));
            }

            scrolledDescription.SetText(stringBuilder.ToString());

            // The slider is hidden because the gain page does not depend on the skill level.
            levelSlider.gameObject.SetActive(false);
            
        }
    }

    /// <summary>
    /// Only stores the type; nothing is redrawn until the window is shown again.
    /// </summary>
    public void SetHero(HeroType heroType)
    {
        currentHeroType = heroType;
    }

    /// <summary>
    /// Steps to the next entry of orderedHeroes, wrapping from the last to the first; with four
    /// heroes, for example, index 3 goes to index 0.
    /// </summary>
    public void SetNextHero()
    {
        currentHeroType = (HeroType)(currentHeroIndex < orderedHeroes.Count -1 ?   (orderedHeroes[currentHeroIndex + 1]): (orderedHeroes[0]));
    }

    /// <summary>
    /// Steps back one entry, wrapping from the first to the last.
    /// </summary>
    public void SetPreviousHero()
    {
        currentHeroType = (HeroType)(currentHeroIndex == 0 ? (orderedHeroes[orderedHeroes.Count - 1]) : (orderedHeroes[currentHeroIndex - 1]));
    }
}
