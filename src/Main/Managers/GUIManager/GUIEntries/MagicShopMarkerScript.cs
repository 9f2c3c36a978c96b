/*
 * Shows a marker that opens the magic window when clicked. It is visible only while some spell can
 * be upgraded and both offense and defense purchases fill the available slots. While active, its
 * scale follows the shared GeneratorMarkerScript.scale on rare updates.
 */
using UnityEngine;

public class MagicShopMarkerScript : MonoBehaviour
{
    public ButtonScript button;
    public Transform scalableObject;
    public bool Active { get; private set; }

    void Start()
    {
        button.OnClickMethod = () =>
        {
            WindowManager.OpenWindow(WindowType.MAGIC, true);
        };
    }

    void Show()
    {
        gameObject.SetActive(true);
        Active = true;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        // The scale is reset to one on hiding, so a later Show does not start from a stale scaled
        // size.
        scalableObject.localScale = StaticDefinition.Vector3One;
        Active = false;
    }

    void Update()
    {
        // The scale is copied only while Active, because a hidden marker has nothing to animate.
        if(CoreScript.DoRareUpdate && Active)
        {
            scalableObject.localScale = GeneratorMarkerScript.scale;
        }
    }

    public void Refresh()
    {
        if (GameData.Magic.CanUpgradeAnySpell()
            && GameData.Magic.PurchasedMagicCount(MagicManager.MAGIC_CATEGORY.OFFENSE) >= GameData.Magic.availableSlots
            && GameData.Magic.PurchasedMagicCount(MagicManager.MAGIC_CATEGORY.DEFENSE) >= GameData.Magic.availableSlots)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }
}
