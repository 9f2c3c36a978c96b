/*
 * Plays the reveal of a bottle bought in the premium shop. Activate sets the info text, spawns an
 * effect coloured by the bottle's rarity, locks the bottle window's scrolling and schedules
 * ShowHero 1.9 seconds later. ShowHero places the bottle in heroSlot and arms the shield, so that
 * a click restores scrolling and destroys this reveal object.
 */
using UnityEngine;
using CatlikeCoding.TextBox;


/// <summary>
/// Script used to show hero on Premium Shop
/// </summary>
public class RandomHeroScript : MonoBehaviour
{
    public EventShieldButtonScript shield;
	public BottleSlotShopScript heroSlot;
    public TextBox info;

	/// <summary>
	/// Activates the hero glow and moves on the button.
	/// </summary>
	/// <param name="bottle">Bottle.</param>
	/// <param name="wentToStorage">If set to <c>true</c> went to storage. Typically true.</param>
    public void Activate(Bottle bottle, bool wentToStorage = true)
    {
        info.SetTextWithRender(Translate.Simple(wentToStorage ? "RandomHero.StorageInfo" : "RandomHero.IsUnpacked"));

        GameObject fxObj = Instantiate(ResourceManager.GetResource("FxPrefabs/RandomHeroFX")) as GameObject;
        fxObj.transform.parent = transform;
        fxObj.transform.localPosition = StaticDefinition.Vector3Zero;

        //color setting:
        fxObj.GetComponent<ParticleColorScript>().SetColor(
            ParticleColorScript.GetRarityColor(BottleManager.GetBottleRarity(bottle))
        );
        
        // The hero appears only after the effect has run for 1.9 seconds.
        DelayDelegate.Add(1.9f,
            delegate()
            {
                ShowHero(bottle);
            }
        );
        
        // Scrolling is locked only when the bottle window is the current one. The shield handler
        // set in ShowHero unlocks it again.
        if (WindowManager.CurrentWindow == WindowType.BOTTLES)
        {
            ElementManager.Get<BottleWindow>("WindowType." + WindowType.BOTTLES).EnableScroll(false);
        }

        SoundManager.PlaySound(SoundName.SINGLE_PREMIUM_ROLL);
    }

    void ShowHero(Bottle bottle)
    {
        //animate
        BottleInShopScript bss = BottleInShopScript.CreateBottle(bottle, 1);
        bss.transform.parent = heroSlot.gameObject.transform;
        // The bottle starts with zero width and height, so it is not visible until it is scaled
        // up.
        bss.transform.localScale = new Vector3(0, 0, 1);
        bss.transform.localPosition = new Vector3(0, 1.3f, -0.01f);

        shield.OnClickMethod =
            delegate()
            {
                // GetIfContains is used because the bottle window may be absent by the time the
                // shield is clicked.
                BottleWindow window = ElementManager.GetIfContains<BottleWindow>("WindowType." + WindowType.BOTTLES);
                if (window != null)
                {
                    window.EnableScroll(true);
                }
                Destroy(gameObject);
            };

        heroSlot.SetName(bottle);
    }
}
