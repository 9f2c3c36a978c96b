/*
 * Builds the rich-text snippets that show an amount with its icon, and maps icons back to hero
 * classes and currency names. Every icon goes through Symbol, which wraps one glyph of the symbols
 * font in an opening tag named by the style and a short closing tag. The X and Y styles show the
 * same glyphs in texts clipped along that axis. The class lookups rely on CLASS_SYMBOLS and
 * CLASSES staying index-aligned.
 */
using UnityEngine;

/**
 *  Icon codes that the texts embed: a glyph of the symbols font in a <symbols> tag. The X and Y variants use
 *  the <symbolsx> and <symbolsy> tags, for texts clipped along X or Y.
 */
public static class SpecialIcons
{
    private const string STYLE = "symbols";
    private const string STYLE_X = "symbolsx";
    private const string STYLE_Y = "symbolsy";

    /// <summary>
    /// SymbolToName matches on these same characters, so changing a glyph changes both directions.
    /// </summary>
    private const char PREMIUM = '$';
    private const char PRIMARY = 'P';
    private const char SECONDARY = 'S';
    private const char TROPHIES = 'C';
    private const char KNOWLEDGE = 'K';
    private const char MIGHT = 'M';
    private const char GUILD_POINTS = 'G';
    private const char EXPERIENCE = 'E';
    private const char ELO = 'Q';
    private const char ENERGY = '+';
    private const char SILVER_DUST = 'i';
    private const char EVO_DUST = 'D';
    private const char SHARD = '@';
    private const char STAR = '&';
    private const char SKILL = 'X';
    private const char LEVEL = 'L';

    // Glyphs of the hero classes.
    private static readonly char[] CLASS_SYMBOLS = { 'a', 'm', 'w', 't', 'h' };
    /// <summary>
    /// Same order as CLASS_SYMBOLS: index 0 pairs ARCHER with 'a', and index 4 pairs HEALER with
    /// 'h'.
    /// </summary>
    private static readonly Class[] CLASSES = { Class.ARCHER, Class.MAGE, Class.WARRIOR, Class.TANK, Class.HEALER };

    /**
     *  The icon alone, e.g. "<symbols>$</>".
     */
    private static string Symbol(char symbol, string style = STYLE)
    {
        // Symbol('P', STYLE_Y) gives <symbolsy>P</>.
        return "<" + style + ">" + symbol + "</>";
    }

    /**
     *  A value followed by its icon.
     */
    private static string Value(long value, char symbol, string style = STYLE)
    {
        // The number comes as SpecialMath.FormatNumber writes it, followed directly by the icon
        // with no space.
        return SpecialMath.FormatNumber(value) + Symbol(symbol, style);
    }

    /// <summary>
    /// Each currency has a default getter, and some also have X and Y ones. Only those pass a
    /// style; the rest use STYLE.
    /// </summary>
    public static string GetPremium(long value) { return Value(value, PREMIUM); }
    public static string GetPremiumX(long value) { return Value(value, PREMIUM, STYLE_X); }
    public static string GetPremiumY(long value) { return Value(value, PREMIUM, STYLE_Y); }

    public static string GetPrimary(long value) { return Value(value, PRIMARY); }
    public static string GetPrimaryX(long value) { return Value(value, PRIMARY, STYLE_X); }
    public static string GetPrimaryY(long value) { return Value(value, PRIMARY, STYLE_Y); }

    public static string GetSecondary(long value) { return Value(value, SECONDARY); }
    public static string GetSecondaryX(long value) { return Value(value, SECONDARY, STYLE_X); }
    public static string GetSecondaryY(long value) { return Value(value, SECONDARY, STYLE_Y); }

    public static string GetTrophies(long value) { return Value(value, TROPHIES); }

    public static string GetKnowledge(long value) { return Value(value, KNOWLEDGE); }
    public static string GetKnowledgeY(long value) { return Value(value, KNOWLEDGE, STYLE_Y); }

    public static string GetMight(long value) { return Value(value, MIGHT); }
    public static string GetMightY(long value) { return Value(value, MIGHT, STYLE_Y); }

    public static string GetGuildPoints(long value) { return Value(value, GUILD_POINTS); }
    public static string GetGuildPointsX(long value) { return Value(value, GUILD_POINTS, STYLE_X); }
    public static string GetGuildPointsY(long value) { return Value(value, GUILD_POINTS, STYLE_Y); }

    public static string GetExperience(long value) { return Value(value, EXPERIENCE); }
    public static string GetExperienceY(long value) { return Value(value, EXPERIENCE, STYLE_Y); }

    public static string GetEloY(long value) { return Value(value, ELO, STYLE_Y); }

    public static string GetEnergy(long value) { return Value(value, ENERGY); }

    public static string GetSilverDust(long value) { return Value(value, SILVER_DUST); }

    public static string GetShard(long value) { return Value(value, SHARD); }

    public static string GetStar(long value) { return Value(value, STAR); }

    public static string GetSkill(long value) { return Value(value, SKILL); }

    public static string GetLevel(long value) { return Value(value, LEVEL); }
    public static string GetLevelX(long value) { return Value(value, LEVEL, STYLE_X); }
    public static string GetLevelY(long value) { return Value(value, LEVEL, STYLE_Y); }

    /**
     *  Icon of a hero class.
     */
    public static string ClassSymbol(Class heroClass)
    {
        // A class not in CLASSES gives index -1 and an IndexOutOfRangeException, so only the five
        // listed classes are valid input.
        return Symbol(CLASS_SYMBOLS[System.Array.IndexOf(CLASSES, heroClass)]);
    }

    /**
     *  Hero class of an icon, given as the icon (ClassSymbol) or as its glyph alone.
     */
    public static Class ClassBySymbol(string symbol)
    {
        // Accepts the default-style icon, e.g. <symbols>m</> for MAGE, or the bare glyph m. The X
        // and Y styles are not matched, and like any other text they reach the exception below.
        for (int i = 0; i < CLASSES.Length; i++)
        {
            if (symbol == ClassSymbol(CLASSES[i]) || symbol == CLASS_SYMBOLS[i].ToString())
            {
                return CLASSES[i];
            }
        }

        throw new UnityException("Unknown class symbol: " + symbol);
    }

    /**
     *  Icon of the resource that a farm grows.
     */
    public static string FarmSymbolHarvestIcon(Farm.resourceType resource)
    {
        // Only these six resources have an icon; any other gives an empty string, so no icon is
        // shown.
        switch (resource)
        {
            case Farm.resourceType.PRIMARY:
                return Symbol(PRIMARY);
            case Farm.resourceType.SECONDARY:
                return Symbol(SECONDARY);
            case Farm.resourceType.TROPHIES:
                return Symbol(TROPHIES);
            case Farm.resourceType.KNOWLEDGE:
                return Symbol(KNOWLEDGE);
            case Farm.resourceType.SILVER_DUST:
                return Symbol(SILVER_DUST);
            case Farm.resourceType.EVO_DUST:
                return Symbol(EVO_DUST);
            default:
                return string.Empty;
        }
    }

    /**
     *  Translated name of the currency that an icon (in any of its styles) shows; other icons come back as given.
     */
    public static string SymbolToName(string symbol)
    {
        // The glyph is the character after the first '>'. In <symbolsy>$</> that '>' is at index
        // 9, so the glyph is read at 10. An amount in front of the tag also works, as long as it
        // holds no '>'.
        int start = symbol.IndexOf('>') + 1;
        // With no '>', IndexOf gives -1 and start becomes 0; with a '>' as the last character,
        // start equals the length. Both cases return the input unchanged.
        if (start <= 0 || start >= symbol.Length)
        {
            return symbol;
        }

        // Only the five currencies below get a name. Might, energy, the dusts and the other glyphs
        // fall to default and are returned as given.
        switch (symbol[start])
        {
            case PREMIUM:
                return Translate.Simple("ResourceName.Premium");
            case PRIMARY:
                return Translate.Simple("ResourceName.Primary");
            case SECONDARY:
                return Translate.Simple("ResourceName.Secondary");
            case TROPHIES:
                return Translate.Simple("ResourceName.Trophies");
            case KNOWLEDGE:
                return Translate.Simple("ResourceName.Knowledge");
            default:
                return symbol;
        }
    }
}
