/*
 * Slot in the item crafting window, shown in one of three states: a bound recipe, a crafter
 * message or empty. BindToRecipe stores the recipe, shows its item icon and a countdown or collect
 * text, and sends clicks with this slot to the given delegate. Update refreshes the countdown once
 * each new second, only while a recipe is bound. BindToMessage clears the recipe and shows the
 * crafter graphic, with reward info only when first is true. ResetToZero blanks everything and
 * disables the button.
 */
using UnityEngine;
using CatlikeCoding.TextBox;


public class CrafterSlotScript : MonoBehaviour
{
    /// <summary>
    /// Gets the clicked slot, so one handler can serve many slots.
    /// </summary>
    public delegate void CraftingJobDelegate(CrafterSlotScript clickedSlot);

    public CatlikeCoding.TextBox.TextBox label;
    public ButtonScript button;
    public SpriteRenderer icon;
    public SpriteRenderer shadow;
    public GameObject glow;
    public GameObject crafter; //changed when using crafter
    public GameObject crafterBonusIcon; //changed when using crafter
    private GameData.CraftingRecipe craftingRecipe;

    public TextBox timesLabel;

    public GameData.CraftingRecipe CraftingRecipe
    {
        get { return craftingRecipe; }
    }

    public void BindToRecipe(GameData.CraftingRecipe craftingRecipe, CraftingJobDelegate action)
    {
        this.craftingRecipe = craftingRecipe;

        ItemCraftingWindow.Recipe recipe = ItemCraftingWindow.FindRecipe(craftingRecipe.RecipeUID);
        // Icon and shadow use the same sprite, that of the item the recipe creates.
        shadow.sprite = icon.sprite = ReferenceDictionary.GetSprite(recipe.CreateItem.ToReferenceKey());

        // Ultra stone gets the premium material; any other item gets the default one, so a reused
        // slot drops the premium look.
        if (recipe.CreateItem == Bottle.ULTRA_STONE)
        {
            icon.sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.PREMIUM);
        }
        else
        {
            icon.sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
        }



        icon.gameObject.SetActive(true);
        crafter.SetActive(false);

        // The lambda captures this slot, so the handler knows which slot was clicked.
        button.OnClickMethod = () => { action(this); };
        button.Enable(Color.white);
        RefreshText();
        glow.SetActive(false);

        // A count of 1 shows no multiplier; a larger count shows x and the shortened count.
        if (craftingRecipe.RecipeCNT == 1) timesLabel.SetTextWithRender(string.Empty);
        else timesLabel.SetTextWithRender("x" + SpecialMath.ShortenedNumberNotation(craftingRecipe.RecipeCNT));
    }

    public void BindToMessage(SimpleDelegate action, bool first)
    {
        // With the recipe cleared, Update no longer overwrites this label with a countdown.
        craftingRecipe = null;
        icon.gameObject.SetActive(false);
        crafter.SetActive(true);

        if (first)
        {
            SpecialMath.SetChildAndParentMaterials(crafter, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
            crafterBonusIcon.SetActive(true);
            var craftWindow = ElementManager.Get<ItemCraftingWindow>("WindowType." + WindowType.ITEM_CRAFTING);
            // Reward shown is the crafter reward at MaxCrafters minus the reward at one fewer,
            // i.e. what the last crafter adds; e.g. 500 minus 400 shows 100 with a K in the
            // symbols style.
            label.SetText (Translate.WithParams("CraftingWindow.CraftsmanRewardInfo",  SpecialMath.ShortenedNumberNotation(
                craftWindow.GetCrafterReward(GameData.MaxCrafters) - craftWindow.GetCrafterReward(GameData.MaxCrafters-1)) 
                + "<symbols>K</>"));
        }
        else
        {
            SpecialMath.SetChildAndParentMaterials(crafter, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
            crafterBonusIcon.SetActive(false);
            label.SetText(string.Empty);
        }

        button.OnClickMethod = action;
        button.Enable(Color.white);
        // Both branches only set the text, so it is rendered once here.
        label.RenderText();
        glow.SetActive(false);
        timesLabel.SetTextWithRender(string.Empty);

    }
    public void ResetToZero()
    {
        craftingRecipe = null;
        icon.gameObject.SetActive(false);
        crafter.SetActive(false);
        label.SetText(string.Empty);
        button.OnClickMethod = null;
        button.Disable(Color.white);
        label.RenderText();
        glow.SetActive(false);
        timesLabel.SetTextWithRender(string.Empty);
        // Returns the icon to the default material, undoing the premium one a recipe may have set.
        icon.sharedMaterial = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
    }

    private void RefreshText()
    {
        // TimeLeft is rounded up, so 0.2 seconds left shows as 1; at zero or below the label reads
        // Collect.
        if (craftingRecipe.TimeLeft > 0f) label.SetText(SpecialMath.FormatShort(Mathf.CeilToInt (craftingRecipe.TimeLeft)));
        else label.SetText(Translate.Simple("Misc.Collect"));

        label.RenderText();
    }

    void Update()
    {
        if (craftingRecipe != null)
        {
            // The text is refreshed only on the frame a new second starts, not every frame.
            if (CoreScript.NewSecondStarted) RefreshText();
        }
    }
}
