/*
 * Shows the remaining shield time and a tier icon, and hides itself when no time remains.
 * SetShieldTime takes milliseconds, shows the object and picks a sprite tier from the "Shields"
 * shop config. Update counts down every frame, redraws the label each new second, re-picks the
 * sprite when the time drops into a lower tier, and hides the object at zero.
 */
using UnityEngine;

public class ShieldDisplayScript : ButtonScript
{
    public UnityEngine.SpriteRenderer icon;
    public Sprite[] shieldsSprites;
    public CatlikeCoding.TextBox.TextBox label;

    float timeLeft = 0f;
    ShopConfig sc;

    public override void Start()
    {
        // A timeLeft of 0 means SetShieldTime has not been called yet, so the display starts
        // hidden.
        if (timeLeft == 0f)
        {
            SetTiny();
        }

        OnClickMethod = WindowManager.OpenShopAtShields;
        ClickSoundEnabled = false;
    }

    public void SetShieldTime(long fullTime)
    {
        // Converts milliseconds to seconds; for example, 90000 becomes 90.
        timeLeft = fullTime / 1000f;
        RefreshLabel(true);
        SetBig();
        if (sc == null)
            sc = ShopConfig.Get("Shields");
        SetShieldSprite();
    }

    int currThreshold = 0;

    private void SetShieldSprite()
    {
        // Walks the tiers from the highest down and stops at the first one whose previous item's
        // duration, converted from hours to seconds, is below timeLeft. For example, a previous
        // item of 8 hours is 28800 s, which 30000 s exceeds. Index 0 is the fallback, and
        // shieldsSprites needs an entry per shop item.
        for (int i = sc.ShopItems.Length - 1; i >= 0; i--)
        {
            currThreshold = i;
            if (i > 0)
            {
                ShieldShopItem prev = (ShieldShopItem)sc.ShopItems[i - 1];

                if (prev.time * 60 * 60 < timeLeft)
                {
                    icon.sprite = shieldsSprites[i];
                    break;
                }
            }
            else
            {
                icon.sprite = shieldsSprites[i];
                break;
            }
        }
    }

    public bool IsShielded()
    {
        return timeLeft > 0f;
    }

    private void Update()
    {
        timeLeft -= CoreScript.DynamicDelta;

        // True once timeLeft falls to or below the lower tier's duration in seconds. This forces a
        // label redraw and a sprite re-pick, which lowers currThreshold.
        bool changeShield = currThreshold > 0 && ((ShieldShopItem)sc.ShopItems[currThreshold - 1]).time * 60 * 60 >= timeLeft;
        RefreshLabel(changeShield);

        // Deactivating the object also stops further Update calls until SetShieldTime shows it
        // again.
        if (timeLeft < 0f)
            SetTiny();

        if (changeShield)
            SetShieldSprite();
    }

    private void RefreshLabel(bool changeShield)
    {
        if (CoreScript.NewSecondStarted || changeShield)
        {
            label.SetText(SpecialMath.FormatShort(Mathf.CeilToInt(timeLeft)));
            label.RenderText();
        }
    }

    private void SetTiny()
    {
        gameObject.SetActive(false);
    }

    private void SetBig()
    {
        gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        label.gameObject.SetActive(true);
        gameObject.SetActive(true);
    }
}
