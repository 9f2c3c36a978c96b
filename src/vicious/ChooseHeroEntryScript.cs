/*
 * One selectable hero card in the hero choice window. Init, called by ChooseHeroWindow, swaps the
 * placeholder frame for a class-specific frame, fills the labels with translated text, loads the
 * hero avatar and wires the summon button. A click on summon first disables every card through the
 * window, then requests hero creation under a global lock. Unload releases the avatar atlas when
 * the window closes.
 */
using UnityEngine;
using CatlikeCoding.TextBox;

public class ChooseHeroEntryScript : MonoBehaviour
{
    public TextBox classLabel;
    public TextBox classNameLabel;
    public TextBox heroNameLabel;
    public TextBox summonLabel;
    public ButtonScript summonButton;
    public SpriteRenderer avatarShadow;
    public SpriteRenderer avatar;

    public SpriteRenderer classIcon;
    public GameObject currentFrame;
    public GameObject particle;

    /// <summary>
    /// Handle returned when the avatar is bound, kept so Unload can hand it back to ManagedAtlas.
    /// </summary>
    private ManagedAtlas.AtlasName? loadedTexture;

    private HeroType targetHero;

    private ChooseHeroWindow chooseHeroWindow;

    public ChooseHeroEntryScript Init(ChooseHeroWindow chooseHeroWindow, Class heroClass, GameObject framePrefab, HeroType targetHero)
    {
        this.targetHero = targetHero;
        this.chooseHeroWindow = chooseHeroWindow;


        // The new frame takes the old frame's position, parent and AutoPanel settings before the
        // old one is destroyed; currentFrame is then repointed to the new object.
        GameObject newFrame = (GameObject)Instantiate(framePrefab);
        newFrame.transform.position = currentFrame.transform.position;
        newFrame.transform.parent = currentFrame.transform.parent;

        newFrame.GetComponent<AutoPanel>().CopySettings(currentFrame.GetComponent<AutoPanel>());

        Destroy(currentFrame);
        currentFrame = newFrame;

        classIcon.sprite = ReferenceDictionary.GetHeroClassSprite(heroClass);
        classLabel.SetTextWithRender("<silver>" + Translate.Simple("ChooseHeroWindow.Class"));
        classNameLabel.SetTextWithRender(Translate.Simple("ChooseHeroWindow." + heroClass.ToString()));
        summonLabel.SetTextWithRender(Translate.Simple("ChooseHeroWindow.Choose"));
        summonButton.OnClickMethod = OnClickSummon;
        heroNameLabel.SetTextWithRender(Translate.Simple("Hero." + targetHero.ToString()));

        loadedTexture = ManagedAtlas.LoadAndBindAvatar(targetHero.ToString(), avatar, avatarShadow);

        return this;
    }

    public void Unload()
    {
        // Stores what UnbindMultiSprite returns, so a later Unload passes that result rather than
        // the first handle.
        loadedTexture = ManagedAtlas.UnbindMultiSprite(loadedTexture, avatar, avatarShadow);
    }

    public void Disable()
    {
        particle.SetActive(false);
        summonButton.SetColliderEnable(false);
        SpecialMath.SetChildAndParentMaterials(summonButton.gameObject, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
    }

    private void OnClickSummon()
    {
        // All cards are disabled before the request is sent, so the colliders stop further summon
        // clicks.
        chooseHeroWindow.DisableAll();

        LockItem lockItem = GlobalLock.Create();
        lockItem.minimalTime = 0f;

        // The item name is built as C_ plus the hero type name; Tutorial.OnHeroIsChoosen is passed
        // along as the completion callback.
        GS_Events.RequestEvent(GS_Events.CreateHero,
            SpecialMath.ToEnum<Bottle>("C_" + targetHero),
            lockItem, (SimpleDelegate)Tutorial.OnHeroIsChoosen, 0 ,0);

        SoundManager.PlaySound(SoundName.HERO_FORGE);


    }

}
