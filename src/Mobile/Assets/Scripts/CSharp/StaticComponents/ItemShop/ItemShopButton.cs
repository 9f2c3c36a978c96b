/*
 * One slot of the item shop. ManualStart swaps the placeholder icon for a bottle-slot prefab and
 * sends clicks back to the owning window by slot index. Each SetBottle call fills the labels and
 * stores the offer's type, count, price, currency and stock flags, and HideBottle blanks the slot
 * again. The stored Currency string drives both CanAfford, which compares Price with the matching
 * balance in GameData, and GetCurrencySymbol. ManualStart must run first, because the other
 * methods use the bottle-slot script it creates.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class ItemShopButton : ButtonScript
{
    public TextBoxWidthScript nameLabel;
    public TextBoxWidthScript priceLabel;
    public TextBoxWidthScript countLabel;
    public GameObject icon;
    /// <summary>
    /// Bottle-slot script created in ManualStart; it draws the item icon where the destroyed
    /// placeholder was.
    /// </summary>
    private BottleButtonScript bottleButtonScript;
    public GameObject unavailableObject;
    /// <summary>
    /// Effect shown while the offer has infinite stock. It is created on first need, then reused by
    /// toggling its active state.
    /// </summary>
    private GameObject stockFx;
    public int ID { get; private set; }
    public Bottle ItemType { get; private set; }
    public int ItemCount { get; private set; }
    public string PriceString { get; private set; }
    public int Price { get; private set; }
    public string Currency { get; private set; }
    public bool Available { get; private set; }
    public bool InfiniteStock { get; private set; }

    public void ManualStart(int id, ItemShopWindow.ItemShopOnClick itemShopOnClick)
    {
        // The cloned prefab is parented beside the placeholder icon and takes its x and y, with a
        // local z of -0.05.
        var tmp = (Instantiate(Resources.Load<GameObject>("GUI/Prefabs/BottleSlot")) as GameObject);
        tmp.GetComponent<SpriteRenderer>().enabled = false;
        this.bottleButtonScript = tmp.GetComponent<BottleButtonReferenceScript>().childScript;
        tmp.transform.parent = this.icon.transform.parent;
        tmp.transform.localPosition = new Vector3(this.icon.transform.localPosition.x, this.icon.transform.localPosition.y, -0.05f);
        this.bottleButtonScript.transform.localScale = new Vector3(2, 2, 1);
        // The inner slot's collider is off, so it takes no clicks itself; clicks go through this
        // button's OnClickMethod.
        this.bottleButtonScript.SetColliderEnable(false);
        // The placeholder is destroyed only after its parent and local position were copied to the
        // new slot.
        Destroy(this.icon);

        this.ID = id;
        // The lambda reads ID at click time, and the window's handler uses that value as an index
        // into its button array.
        this.OnClickMethod = () =>
        {
            itemShopOnClick(this.ID);
        };

        // The slot starts disabled and empty until the window fills it with SetBottle.
        Disable();
        ItemType = global::Bottle.NONE;
        HideBottle();
    }

    /// <summary>
    /// Sets ItemType to NONE, which makes the window's click handler ignore this slot. The labels
    /// are blanked and the bottle and out-of-stock marker are hidden.
    /// </summary>
    public void HideBottle()
    {
        Disable();
        this.bottleButtonScript.gameObject.SetActive(false);
        this.nameLabel.SetText(string.Empty);
        this.priceLabel.SetText(string.Empty);
        this.countLabel.SetText(string.Empty);
        this.bottleButtonScript.nameBG.gameObject.SetActive(false);
        this.bottleButtonScript.stackText.gameObject.SetActive(false);

        ItemType = global::Bottle.NONE;
        unavailableObject.SetActive(false);
    }

    /// <summary>
    /// Currency is checked first, so an unknown string throws before any label or stored value
    /// changes. Example: PRIMARY with cost 120 and itemCount 3 gives priceString from
    /// SpecialIcons.GetPrimary(120) and count text x3.
    /// </summary>
    public void SetBottle(global::Bottle bottle, int itemCount, string currency, int cost, bool available, bool infiniteStock)
    {
        string priceString;
        switch (currency)
        {
            case "PREMIUM":
                priceString = SpecialIcons.GetPremium(cost);
                break;
            case "PRIMARY":
                priceString = SpecialIcons.GetPrimary(cost);
                break;
            case "SECONDARY":
                priceString = SpecialIcons.GetSecondary(cost);
                break;
            case "TROPHIES":
                priceString = SpecialIcons.GetTrophies(cost);
                break;
            case "KNOWLEDGE":
                priceString = SpecialIcons.GetKnowledge(cost);
                break;
            default:
                throw new UnityException("Uknown currency type: " + currency + " in ItemShop for: " + bottle.ToString());
        }
        Enable();
        this.bottleButtonScript.gameObject.SetActive(true);
        // The bottle is drawn with a stack of 1, and its own name and stack text are hidden,
        // because name and count go into this button's labels.
        this.bottleButtonScript.SetBottle(bottle, 1);
        this.bottleButtonScript.nameBG.gameObject.SetActive(false);
        this.bottleButtonScript.stackText.gameObject.SetActive(false);

        this.nameLabel.SetText(BottleManager.GetBottleName(bottle));
        this.priceLabel.SetText(priceString);
        this.countLabel.SetText("x" + itemCount);

        ItemType = bottle;
        ItemCount = itemCount;
        PriceString = priceString;
        Price = cost;
        Currency = currency;
        Available = available;
        // Unavailable offers stay enabled, so a click can still reach the window and show the
        // out-of-stock notice.
        unavailableObject.SetActive(!available);
        InfiniteStock = infiniteStock;
        if (infiniteStock)
        {
            if (stockFx == null)
            {
                stockFx = Instantiate(ResourceManager.Load("FxPrefabs/ItemShopEffect")) as GameObject;
                stockFx.transform.parent = transform;
                stockFx.transform.localPosition = new Vector3(0, 0, 0.08f);
            }
            stockFx.gameObject.SetActive(true);
        }
        else if (stockFx != null)
        {
            stockFx.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// An unknown or unset Currency returns false. Example: Price 50 in PREMIUM is affordable only
    /// when GameData.Premium is at least 50.
    /// </summary>
    public bool CanAfford()
    {
        switch (Currency)
        {
            case "PREMIUM":
                return (Price <= GameData.Premium);
            case "PRIMARY":
                return (Price <= GameData.Player.Primary);
            case "SECONDARY":
                return (Price <= GameData.Player.Secondary);
            case "TROPHIES":
                return (Price <= GameData.Trophies);
            case "KNOWLEDGE":
                return (Price <= GameData.ExperiencePool);
            default:
                return false;
        }
    }

    /// <summary>
    /// Unlike CanAfford, an unknown Currency throws here instead of returning a default.
    /// </summary>
    public string GetCurrencySymbol()
    {
        switch (Currency)
        {
            case "PREMIUM":
                return "<symbols>$</>";
            case "PRIMARY":
                return "<symbols>P</>";
            case "SECONDARY":
                return "<symbols>S</>";
            case "TROPHIES":
                return "<symbols>C</>";
            case "KNOWLEDGE":
                return "<symbols>K</>";
            default:
                throw new UnityException("Uknown currency type: " + Currency + " in ItemShop for: " + ItemType.ToString());
        }
    }
}
