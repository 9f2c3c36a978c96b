using UnityEngine;

/// <summary>
/// The hero window: a hero of the player, or a hero type that he can get, shown on one of its views.
/// </summary>
public class HeroWindow : GenericWindow {

    public enum View {
        MAIN,
        ATTRIBUTES,
        HERO_XP,
        SKILL_XP,
        TALENT,
        EVO_STONES,
        HERO_STONES
    }

    // What the window shows when it opens; the id is -1 for a hero type that the player has not got
    public static int HeroId { get; private set; }
    public static HeroType HeroType { get; private set; }
    public static View CurrentView { get; private set; }

    public static void Open(int heroId, View view = View.MAIN) {
        Show(heroId, HeroManager.DictionaryOfHeroes[heroId].HeroType, view, true);
    }

    /// <summary>
    /// Opens the player's hero of this type, or the type itself if he has none.
    /// </summary>
    public static void Open(HeroType heroType, View view, bool pushToHistory = true) {
        int ownedId = -1;
        foreach (int id in HeroManager.OrderOfHeroes) {
            if (HeroManager.DictionaryOfHeroes[id].HeroType == heroType) {
                ownedId = id;
                break;
            }
        }
        Show(ownedId, heroType, view, pushToHistory);
    }

    /// <summary>
    /// Opens the hero of the selected hero platform.
    /// </summary>
    public static void OpenAsSelectedPlatform(bool pushToHistory) {
        int platformHeroId = Map.GetSelectedBuildingInfo().AsHeroPlatformGetHeroId;
        HeroType platformHeroType = platformHeroId == -1 ? HeroType.UNKNOWN : HeroManager.DictionaryOfHeroes[platformHeroId].HeroType;
        Show(platformHeroId, platformHeroType, View.MAIN, pushToHistory);
    }

    /// <summary>
    /// The bonus that one of the hero's attributes gives at the given power, in percent, for skill descriptions.
    /// </summary>
    public static string GetFormattedAttributeString(Hero hero, int attributeIndex, float power) {
        float value = power * hero.Attributes[attributeIndex] * HeroManager.GetAttributeScalingPerLevel(hero.HeroType, attributeIndex);
        return (value * 100f).ToString("0.##") + "%";
    }

    private static void Show(int id, HeroType type, View view, bool pushToHistory) {
        HeroId = id;
        HeroType = type;
        CurrentView = view;
        WindowManager.OpenWindow(WindowType.HERO, pushToHistory);
    }

    public override void BeforeWindowIsShown() {
        Title = Translate.Simple("Unit." + HeroType);
    }
}
