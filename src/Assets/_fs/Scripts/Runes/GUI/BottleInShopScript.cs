/*
 * Builds one shop tile for a bottle from a prefab chosen by the bottle's type, then fills in its
 * counter, icon and extra text and sets what its button does. CreateBottle picks the branch,
 * CreateBiss loads and spawns the prefab, and the collectable, hero and unit branches keep the
 * atlas handle from LoadAndBindAvatar in loadedTexture. OnDestroy passes that handle back to
 * ManagedAtlas when the tile is destroyed. A NONE type creates nothing and returns null, so
 * callers must check the result.
 */
using CatlikeCoding.TextBox;
using UnityEngine;

public class BottleInShopScript : MonoBehaviour
{
    #region Fields and Properties
    public SpriteRenderer icon;
    public SpriteRenderer counterBG;
    public TextBox counter;
    public TextBox bonusData;
    public ButtonScript button;
    /// <summary>
    /// Set only by the avatar branches. It stays null in the default branch, which takes its sprite
    /// from ReferenceDictionary instead of the atlas.
    /// </summary>
    private ManagedAtlas.AtlasName? loadedTexture;
    #endregion

    #region Public methods
    public static BottleInShopScript CreateBottle(Bottle bottle, int count)
    {
        // Left null for BottleType.NONE, and returned that way.
        var bottleInShop = default(BottleInShopScript);
        var bottleType = BottleManager.GetBottleType(bottle);
        switch (bottleType)
        {
            case BottleType.COLLECTABLE:
                bottleInShop = CreateBiss("GUI/Prefabs/CollectableBottleInShop");
                bottleInShop.counter.SetTextWithRender(SpecialIcons.GetShard(count));

                // The bottle name loses its first two characters, and the same trimmed name is
                // parsed as the HeroType below, so the avatar key and the hero type must match.
                bottleInShop.loadedTexture = ManagedAtlas.LoadAndBindAvatar(bottle.ToString().Substring(2), bottleInShop.icon);
                var gemsrequiredToUnlock = 0;
                var heroType = SpecialMath.ToEnum<HeroType>(bottle.ToString().Substring(2));
                var hero = HeroManager.FindFirstHeroOfType(heroType);
                // With no hero of that type, the amount comes from the bottle's creation data.
                // Otherwise it is looked up by a "rarity_stars" key, e.g. rarity EPIC with 3 stars
                // gives "EPIC_3". A missing key leaves -1.
                if (hero == null)
                {
                    gemsrequiredToUnlock = Hero.RarityUpgradeAllData.FindCreationData(bottle).Stones;
                }
                else
                {
                    var rarityStar = hero.Rarity + "_" + hero.Stars;
                    gemsrequiredToUnlock = -1;
                    if (Hero.RarityUpgradeAllEntries.ContainsKey(rarityStar))
                    {
                        gemsrequiredToUnlock = Hero.RarityUpgradeAllEntries[rarityStar].Stones;
                    }
                }
                // Shows the stack over the amount needed, e.g. a stack of 12 and 30 needed gives
                // "12/30" plus the symbol markup. When the amount is -1, the translated "ShortMax"
                // text replaces the number.
                bottleInShop.bonusData.SetTextWithRender(BottleManager.GetBottleStack(bottle) + "/" +
                                                         (gemsrequiredToUnlock != -1
                                                             ? gemsrequiredToUnlock.ToString()
                                                             : Translate.Simple("ShortMax", false)) + "<symbols>@</>");
                // The lambda captures the parsed heroType and opens that hero's MAIN view.
                bottleInShop.button.OnClickMethod = () => HeroWindow.Open(heroType, HeroWindow.View.MAIN, true);
                break;
            
            case BottleType.HERO:
                bottleInShop = CreateBiss("GUI/Prefabs/HeroBottleInShop");
                // A single bottle hides the whole counter background rather than showing "1".
                if (count > 1)
                {
                    bottleInShop.counter.SetTextWithRender(count.ToString());
                }
                else
                {
                    bottleInShop.counterBG.gameObject.SetActive(false);
                }
                bottleInShop.loadedTexture = ManagedAtlas.LoadAndBindAvatar(bottle.ToString(), bottleInShop.icon);
                break;
            
            case BottleType.UNIT:
                bottleInShop = CreateBiss("GUI/Prefabs/UnitBottleInShop");
                if (count > 1)
                {
                    bottleInShop.counter.SetTextWithRender(count.ToString());
                }
                else
                {
                    bottleInShop.counterBG.gameObject.SetActive(false);
                }
                bottleInShop.loadedTexture = ManagedAtlas.LoadAndBindAvatar(bottle.ToString(), bottleInShop.icon);
                break;

            case BottleType.NONE:
                break;
            
            // Covers every type not listed above. The counter always shows the count, even 1, and
            // a click opens the bottles window.
            default:
                bottleInShop = CreateBiss("GUI/Prefabs/OtherBottleInShop");
                bottleInShop.counter.SetTextWithRender(count.ToString());
                bottleInShop.icon.sprite = ReferenceDictionary.GetSprite(bottle.ToReferenceKey());
                bottleInShop.button.OnClickMethod = () => WindowManager.OpenWindow(WindowType.BOTTLES, true);
                break;
        }
        return bottleInShop;
    }

    /// <summary>
    /// The prefab at this Resources path must carry a BottleInShopScript component, or the callers
    /// get null and fail on first use.
    /// </summary>
    private static BottleInShopScript CreateBiss(string path)
    {
        return Instantiate(Resources.Load<GameObject>(path)).GetComponent<BottleInShopScript>();
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Releases the atlas binding made in CreateBottle and stores the value that UnbindMultiSprite
    /// returns back into the field.
    /// </summary>
    private void OnDestroy()
    {
        loadedTexture = ManagedAtlas.UnbindMultiSprite(loadedTexture, icon);
    }

    #endregion

}
