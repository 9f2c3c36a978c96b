/*
 * Runs a panel of four buttons that open bottle-related windows, highlights the selected button,
 * and shows "new" badges plus a glow on the forge button. Start wires the click handlers. Show
 * turns the panel on or off, and either refreshes the badges or destroys the forge glow. The
 * selection glow is managed through GlowScript, while the forge glow is a separate instance kept
 * in glowFx, created at most once while that field is null.
 */
using UnityEngine;

public class BottlePanelScript : MonoBehaviour
{
    #region Fields and properties
    public ButtonScript bottles;
    public ButtonScript forge;
    public ButtonScript transformCollectables;
    public ButtonScript heroForRunes;
    /// <summary>
    /// Null until the first SelectButton call.
    /// </summary>
    private ButtonScript selectedButton;
    /// <summary>
    /// Null means no forge glow exists, and that is the only state in which RefreshNewIcons creates
    /// one.
    /// </summary>
    private GameObject glowFx;
    public GameObject newItemsIcon;
    public GameObject newStonesIcon;
    #endregion

    #region Private methods
    #region Unity methods
    private void Start()
    {
        bottles.OnClickMethod = OnClickBottles;
        forge.OnClickMethod = OnClickForge;
        transformCollectables.OnClickMethod = OnClickTransformCollectables;
        heroForRunes.OnClickMethod = OnClickHeroForRunes;
    }
    #endregion

    #region Event methods
    private void OnClickBottles()
    {
        WindowManager.OpenWindow(WindowType.BOTTLES, false);
    }

    private void OnClickForge()
    {
        WindowManager.OpenWindow(WindowType.HERO_LIST, false);
    }

    private void OnClickTransformCollectables()
    {
        WindowManager.OpenWindow(WindowType.TRANSFORM_COLLECTABLES, false);
    }

    private void OnClickHeroForRunes()
    {
        WindowManager.OpenWindow(WindowType.HERO_FOR_RUNES, false);
    }
    #endregion

    public void SelectButton(ButtonScript buttonToSelect)
    {
        // Reselecting the same button returns early, so no second glow is stacked on it.
        if (selectedButton == buttonToSelect)
        {
            return;
        }
        // Re-enables the previous button and removes its glow before switching. The new button
        // must not be null, since Disable is called on it.
        if (selectedButton != null)
        {
            selectedButton.Enable(Color.white);
            GlowScript.DeleteGlow(selectedButton.gameObject);
        }
        selectedButton = buttonToSelect;
        selectedButton.Disable(Color.white);
        GlowScript.CreateGlow(selectedButton.gameObject, GlowScript.GLOW_TYPE.BUILDING_ICON);
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);
        if (show)
        {
            RefreshNewIcons();
        }
        else
        {
            // Clearing the field after destroying lets the next Show(true) create the glow again.
            Destroy(this.glowFx);
            this.glowFx = null;
        }
    }

    public void RefreshNewIcons()
    {
        newItemsIcon.SetActive(BottleManager.NewItemsCount() > 0);
        newStonesIcon.SetActive(BottleManager.NewStonesCount() > 0);
        // Spawns the glow only when none exists, neither the hero list nor the hero window is
        // open, and some hero can be summoned or upgraded.
        if (this.glowFx == null && WindowManager.CurrentWindow != WindowType.HERO_LIST && WindowManager.CurrentWindow != WindowType.HERO)
        {
            if (HeroManager.ListSummonableHeroes().Count > 0 || HeroManager.AnyHeroesToUpgade())
            {
                this.glowFx = (Instantiate(Resources.Load("FxPrefabs/CollectablesGlow", typeof(GameObject))) as GameObject);
                // Parents the glow to the forge button and places it at the button's origin with a
                // small z offset.
                this.glowFx.transform.parent = forge.transform;
                this.glowFx.transform.localPosition = new Vector3(0f, 0f, -0.0014f);
            }
        }
    }
    #endregion
}
