/*
 * Builds one attendance reward slot. Initialise instantiates a bottle slot prefab as a child,
 * hides the prefab's own stack text, name and background in favour of this slot's labels, and
 * stores the looped flag. The other methods then toggle the collider, the tick icon and the bounce
 * animation, and ReapplyColor tints the tick according to the looped flag. Initialise must run
 * first, because SetColliderEnable and ReapplyColor use button.
 */
using UnityEngine;

public class AttendanceSlotScript : MonoBehaviour
{
    public SpriteRenderer iconOk;
    public TextBoxNearScript nameLabel;
    public CatlikeCoding.TextBox.TextBox stackLabel;
    public GameObject glow;
    public TutorialArrowAnimation bounceAnimation;
    
    public Color basicOkColor;
    public Color loopedOkColor;

    public SpriteRenderer[] ribbon;

    private BottleButtonScript button;

    private bool isLooped;

    public void Initialise(SimpleDelegate onClick, Bottle itemType, int itemCount, bool isLooped)
    {
        var currentGameObject = GameObject.Instantiate(ResourceManager.Load("GUI/Prefabs/BottleSlot")) as GameObject;
        currentGameObject.transform.parent = transform;
        currentGameObject.transform.localPosition = StaticDefinition.Vector3Zero;
        currentGameObject.transform.localScale = StaticDefinition.Vector3One;
        // The clickable script is reached through the prefab's reference component, not taken from
        // the prefab root.
        button = currentGameObject.GetComponent<BottleButtonReferenceScript>().childScript;
        button.OnClickMethod = onClick;
        button.SetBottle(itemType, itemCount);
        button.stackText.gameObject.SetActive(false);
        button.bottleName.gameObject.SetActive(false);
        button.nameBG.gameObject.SetActive(false);
        // This turns off the sprite on the button's parent object, so the prefab's own frame is
        // not drawn.
        button.transform.parent.GetComponent<SpriteRenderer>().enabled = false;

        nameLabel.SetText(BottleManager.GetBottleName(itemType));

        // A count of 1 shows no stack label. Any other count, including 0, shows "x" followed by
        // the number, for example x5.
        if (itemCount == 1)
        {
            stackLabel.gameObject.SetActive(false);
        }
        else
        {
            stackLabel.gameObject.SetActive(true);
            stackLabel.SetTextWithRender("x" + itemCount);
        }
        glow.SetActive(false);

        // The slot starts without bouncing, and disabling the bounce also puts the arrow back at
        // unit scale.
        SetBouncingEnabled(false);

        this.isLooped = isLooped;
        ReapplyColor();
    }

    public void SetColliderEnable(bool enable)
    {
        button.SetColliderEnable(enable);
    }

    public void SetOkIcon(bool isOk)
    {
        iconOk.gameObject.SetActive(isOk);
    }

    public void ReapplyColor()
    { 
        if (isLooped)
        {
            iconOk.color = loopedOkColor;
        }
        else
        {
            iconOk.color = basicOkColor;
        }
        button.RefreshOverlayColor();

        // Every ribbon sprite is reset to white, whatever the looped flag is.
        foreach (var ribSprite in ribbon)
        {
            ribSprite.color = Color.white;
        }
    }

    public void SetBouncingEnabled(bool enabled)
    {
        if (enabled)
        {
            bounceAnimation.enabled = true;
        }
        else
        {
            bounceAnimation.enabled = false;
            // Resetting the scale to one removes whatever size the animation left behind when it
            // was switched off.
            bounceAnimation.transform.localScale = StaticDefinition.Vector3One;
        }

    }
}
