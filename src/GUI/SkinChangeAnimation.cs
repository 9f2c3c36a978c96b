/*
 * Plays a one-shot skin change on a hero avatar by stacking two renderers that show the same
 * sprite, the old skin's material below and the new one above, and sweeping the new material's
 * _CLIP_DOWN value. Run switches to another skin; RunAsUltraStone switches to the premium skinned
 * material and turns on an effect. Update waits transitionDelay, then drives _CLIP_DOWN through
 * SpecialMath.EasingLerp over transitionDuration. When the sweep ends, a tap on the shield
 * destroys the object, and OnDestroy unbinds both renderers from the loaded atlas.
 */
using UnityEngine;

public class SkinChangeAnimation : SuperMonoBehaviour
{
    /// <summary>
    /// Points to the most recently started animation; each Run variant sets it.
    /// </summary>
    public static SkinChangeAnimation lastInstance;
    public EventShieldButtonScript eventShieldButton;
    public SpriteRenderer rendererOld;
    public SpriteRenderer rendererNew;
    public float transitionDuration;
    public float transitionDelay;

    bool isRunning;
    Material materialAfter = null;
    float timer;
    float delayTimer;
    /// <summary>
    /// Nullable so OnDestroy can pass it whether or not an atlas was ever loaded.
    /// </summary>
    ManagedAtlas.AtlasName? loadedTexture = null;

    public void Run(HeroType heroType, BottleMetaData oldSkin, BottleMetaData newSkin)
    {
        timer = 0;
        delayTimer = transitionDelay;
        // Clearing the handler makes the shield ignore taps until Update rearms it when the sweep
        // ends.
        eventShieldButton.OnClickMethod = null;
        isRunning = true;
        var materialBefore = BottleManager.DetectMaterial(oldSkin, AutoClip.DISABLED);
        materialAfter = BottleManager.DetectMaterial(newSkin, AutoClip.Y);

        // The atlas is loaded once on the old renderer and the same sprite is bound to the new
        // one, so the two images overlap exactly.
        loadedTexture = ManagedAtlas.LoadAndBindAvatar(heroType.ToString(), rendererOld);
        ManagedAtlas.BindSprite(loadedTexture.Value, heroType.ToString(), rendererNew);

        rendererOld.sharedMaterial = materialBefore;
        rendererNew.sharedMaterial = materialAfter;

        // The clip starts with top 1 and bottom -1; Update changes only the bottom value.
        materialAfter.SetFloat("_CLIP_TOP", 1.0f);
        materialAfter.SetFloat("_CLIP_DOWN", -1.0f);
        materialAfter.SetFloat("_CLIP_POWER", 5.0f);

        lastInstance = this;
    }

    public GameObject fx;
    public void RunAsUltraStone(HeroType heroType, BottleMetaData currentSkin)
    {
        timer = 0;
        delayTimer = transitionDelay;
        eventShieldButton.OnClickMethod = null;
        isRunning = true;
        var materialBefore = BottleManager.DetectMaterial(currentSkin, AutoClip.DISABLED);
        materialAfter = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.PREMIUM_SKINNED);
        // The skin data is written into the premium reference material, which becomes the new
        // layer.
        BottleManager.InsertMetaDataIntoMaterial(materialAfter, currentSkin);

        loadedTexture = ManagedAtlas.LoadAndBindAvatar(heroType.ToString(), rendererOld);
        ManagedAtlas.BindSprite(loadedTexture.Value, heroType.ToString(), rendererNew);

        fx.SetActive(true);
        rendererOld.sharedMaterial = materialBefore;
        rendererNew.sharedMaterial = materialAfter;

        materialAfter.SetFloat("_CLIP_TOP", 1.0f);
        materialAfter.SetFloat("_CLIP_DOWN", -1.0f);
        materialAfter.SetFloat("_CLIP_POWER", 5.0f);

        lastInstance = this;
    }

    private void Update()
    {
        if (isRunning)
        {
            // The delay counts down first, and transition time accumulates only once it reaches
            // zero or below.
            if (delayTimer > 0)
            {
                delayTimer -= Time.deltaTime;
            }
            else
            {
                timer += Time.deltaTime;

                if (timer >= transitionDuration)
                {
                    // Clamping makes the last frame evaluate the easing exactly at
                    // transitionDuration, and clearing isRunning stops further updates.
                    timer = transitionDuration;
                    isRunning = false;

                    eventShieldButton.OnClickMethod = delegate()
                    {
                        Destroy(gameObject);
                    };
                }

                float newScaleX = SpecialMath.EasingLerp(timer, -1, 2, transitionDuration);
                materialAfter.SetFloat("_CLIP_DOWN", newScaleX);
            }
        }
    }

    void OnDestroy()
    {
        // Releases the atlas binding on both renderers that Run set up.
        ManagedAtlas.UnbindMultiSprite(loadedTexture, rendererOld);
        ManagedAtlas.UnbindMultiSprite(loadedTexture, rendererNew);
        loadedTexture = null;
    }
}
