/*
 * Shows one reward of a special offer or a reward list: a resource amount or a bottle item, with
 * its count label, icon, frame and tooltip or click dialog. RefreshBindings runs whenever the
 * bound Source changes. It first hides every optional part and clears the tooltip and meta fields,
 * so a reused slot keeps nothing from its previous reward. It then turns on only the parts that
 * fit the reward's concrete type. GetRewards turns a RewardsUtil.Rewards bundle into the sequence
 * of reward objects that these slots bind to. The META branch fills metaData, and SetSkinMaterial
 * then reads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CatlikeCoding.TextBox;
using UnityEngine;

/// <summary>
/// Binds to a SpecialOfferReward; Source is either a SpecialOfferReward_Bottle or a
/// SpecialOfferReward_Resource, and every non-bottle Source takes the resource branch.
/// </summary>
public class SpecialOfferRewardSlot : GUIBinder<SpecialOfferReward>
{
    /// <summary>
    /// Material from the last SetSkinMaterial call; reset to null on every refresh.
    /// </summary>
    [HideInInspector]
    public Material metaMaterial;

    /// <summary>
    /// Meta data of the current META bottle, or null for any other reward.
    /// </summary>
    [HideInInspector]
    public BottleMetaData metaData;

    public TooltipButtonScript tooltipButton;
    public TextBox lbCount;

    public TextBox lbSymbol;

    public GameObject goBackground;
    public SpriteRenderer imgReward;

    public SpriteRenderer heroSymbol;
    public SpriteRenderer collectableSymbol;
    public SpriteRenderer heroFrame;
    public SpriteRenderer collectableFrame;
    public SpriteRenderer spellFrame;
    public SpriteRenderer cardFrame;
    public SpriteRenderer overlay;

    public GameObject PremiumObject;
    public GameObject SecondaryObject;

    /// <summary>
    /// Chooses the special-offer layout: a larger, raised icon, and a click dialog in place of the
    /// tooltip for bottles.
    /// </summary>
    public bool isSpecialOffer;

    /// <summary>
    /// Rebuilds the whole visual state from Source; nothing earlier is kept except components added
    /// to the game object.
    /// </summary>
    public override void RefreshBindings()
    {
        if (tooltipButton != null)
        {
            tooltipButton.gameObject.SetActive(false);
            tooltipButton.item = null;
            tooltipButton.text = null;
        }

        metaData = null;
        metaMaterial = null;

        // A null Source gives an empty count label. Otherwise the label is the clipping tag, then
        // "x", then the count in shortened notation.
        if (Source == null)
        {
            lbCount.SetTextWithRender(string.Empty);
        }
        else
        {
            string clippingTag = ClipUtility.GetTextClippingTag(Source.ClipType);
            lbCount.SetTextWithRender(clippingTag + "x" + SpecialMath.ShortenedNumberNotation(Source.Count));
        }

        // The background shows when there is no reward, or when the reward asks for it.
        goBackground.SetActive(Source == null || Source.DisplayBackground);
        PremiumObject.SetActive(false);
        SecondaryObject.SetActive(false);
        heroFrame.gameObject.SetActive(false);
        collectableFrame.gameObject.SetActive(false);
        spellFrame.gameObject.SetActive(false);
        cardFrame.gameObject.SetActive(false);
        lbSymbol.gameObject.SetActive(false);
        imgReward.sprite = null;

        if (overlay != null)
            overlay.gameObject.SetActive(false);

        // With no reward, the slot stays blank after the reset above.
        if (Source == null)
            return;

        // Default scale
        imgReward.transform.localScale = new Vector3(0.6f, 0.6f, 1f);

        // The special-offer layout replaces the default 0.6 scale with 0.9 and moves the icon up
        // to y 0.53.
        if (isSpecialOffer)
        {
            imgReward.transform.localPosition = new Vector3(0, 0.53f, -0.03f);
            imgReward.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
        }

        if (Source is SpecialOfferReward_Bottle)
        {
            lbSymbol.gameObject.SetActive(false);
            Bottle btl = (Source as SpecialOfferReward_Bottle).Type;
            BottleType type = BottleManager.GetBottleType(btl);

            // A ButtonScript, and a 1.65 by 1.65 collider with it, are added only the first time.
            // Later refreshes reuse the button and overwrite OnClickMethod, so one click never
            // opens two dialogs.
            if (isSpecialOffer)
            {
                var button = gameObject.GetComponent<ButtonScript>();
                if (button == null)
                {
                    var collider = gameObject.AddComponent<BoxCollider2D>();
                    collider.size = new Vector2(1.65f, 1.65f);
                    button = gameObject.AddComponent<ButtonScript>();
                }
                // The lambda captures btl and type from this refresh, so the dialog names the
                // bottle that was bound when it was set.
                button.OnClickMethod = () =>
                {
                    DialogWindow.AddMessage(
                        BottleManager.GetBottleName(btl),
                        BottleManager.GetBottleDescription(btl, type), null
                    );
                };
            }
            else if (tooltipButton != null)
            {
                tooltipButton.gameObject.SetActive(true);
                tooltipButton.item = btl;
            }

            // HERO and UNIT bottles both take the avatar miniature whose key has the bottle's enum
            // name. First throws if no sprite entry has that key.
            if (type == BottleType.HERO || type == BottleType.UNIT)
            {
                CommonReferences.EAvatar avatar = btl.ToEnum<CommonReferences.EAvatar>();
                imgReward.sprite = CommonReferences.Get.SpriteReferences.First(adict => adict.key == avatar).miniature;

                heroFrame.gameObject.SetActive(true);

                // Heroes get a rarity symbol; a rarity outside the four cases leaves the symbol
                // sprite unchanged.
                if (type == BottleType.HERO)
                {
                    heroSymbol.gameObject.SetActive(true);
                    switch (BottleManager.GetBottleRarity(btl))
                    {
                        case BottleRarity.COMMON:
                            heroSymbol.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.MINIATURE_HERO_COMMON);
                            break;
                        case BottleRarity.RARE:
                            heroSymbol.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.MINIATURE_HERO_RARE);
                            break;
                        case BottleRarity.EPIC:
                            heroSymbol.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.MINIATURE_HERO_EPIC);
                            break;
                        case BottleRarity.LEGEND:
                            heroSymbol.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.MINIATURE_HERO_LEGEND);
                            break;
                    }
                }
                else
                { // type == BottleType.UNIT
                    heroFrame.GetComponent<SpriteRenderer>().sprite =
                        ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.UNIT_FRAME);
                }
            }
            else if (type == BottleType.BOX)
            {
                imgReward.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.BOX);

                if (overlay != null)
                {
                    overlay.gameObject.SetActive(true);
                    overlay.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.BOX_OVERLAY);
                    overlay.color = ReferenceDictionary.GetColor(btl.ToEnum<ReferenceDictionary.COLOR_KEY>());
                }
                imgReward.transform.localScale = BottleButtonScript.GetIconScale(type);
            }
            else if (type == BottleType.COLLECTABLE)
            {
                // A collectable bottle's name minus its first two characters is parsed as the
                // avatar of its hero.
                string hero_id = btl.ToString().Substring(2);
                CommonReferences.EAvatar avatar = hero_id.ToEnum<CommonReferences.EAvatar>();
                imgReward.sprite = CommonReferences.Get.SpriteReferences.First(adict => adict.key == avatar).miniature;

                collectableFrame.gameObject.SetActive(true);
                // Frame and shard symbol are picked together by rarity, so the two always match.
                switch (BottleManager.GetBottleRarity(btl))
                {
                    case BottleRarity.COMMON:
                        collectableFrame.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_COMMON);
                        collectableSymbol.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_SHARD_COMMON);
                        break;
                    case BottleRarity.RARE:
                        collectableFrame.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_RARE);
                        collectableSymbol.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_SHARD_RARE);
                        break;
                    case BottleRarity.EPIC:
                        collectableFrame.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_EPIC);
                        collectableSymbol.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_SHARD_EPIC);
                        break;
                    case BottleRarity.LEGEND:
                        collectableFrame.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_LEGEND);
                        collectableSymbol.sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.COLLECTABLE_SHARD_LEGEND);
                        break;
                }
            }
            else if (type == BottleType.META)
            {
                metaData = BottleManager.ExtractMetaData(btl);
                switch (metaData.MetaType)
                {
                    case BottleMetaType.SKIN:
                        // ParamLeft holds a HeroType value; it is turned into the matching Bottle
                        // and then the avatar.
                        Bottle skinHero = ((HeroType)metaData.ParamLeft).ToEnum<Bottle>();

                        CommonReferences.EAvatar avatar = skinHero.ToEnum<CommonReferences.EAvatar>();
                        imgReward.sprite = CommonReferences.Get.SpriteReferences.First(adict => adict.key == avatar).miniature;

                        heroFrame.gameObject.SetActive(true);
                        heroFrame.GetComponent<SpriteRenderer>().sprite =
                            ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.UNIT_FRAME);

                        // This must follow the metaData assignment above, because SetSkinMaterial
                        // reads that field.
                        SetSkinMaterial(AutoClip.DISABLED);

                        break;
                    default:
                        throw new UnityException("Unknown BottleMetaType. Please implement bottle GUI.");
                }
            }
            else
            {
                // Every other bottle type uses the sprite keyed by the bottle itself. MAGIC adds
                // the spell frame, and RANDOM_HERO adds the card frame.
                if (type == BottleType.MAGIC)
                    spellFrame.gameObject.SetActive(true);
                else if (type == BottleType.RANDOM_HERO)
                {
                    cardFrame.gameObject.SetActive(true);

                    // For random heroes the special-offer layout shrinks the icon to 0.8 and
                    // lowers it to y 0.35, so it fits the card frame.
                    if (isSpecialOffer)
                    {
                        imgReward.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                        imgReward.transform.localPosition = new Vector3(0, 0.35f, -0.03f);
                    }
                }

                imgReward.sprite = ReferenceDictionary.GetSprite((Source as SpecialOfferReward_Bottle).Type.ToReferenceKey());
            }
        }
        else
        {
            // Resources show a text symbol in place of a sprite. Premium and Secondary hide it
            // again and show their own objects.
            lbSymbol.gameObject.SetActive(true);
            imgReward.sprite = null;

            string text = null;
            switch ((Source as SpecialOfferReward_Resource).Type)
            {
                case SpecialOfferReward_Resource.en_ResourcesTypes.Knowledge:
                    text   = "<statGain>" + Translate.Simple("ResourceName.Knowledge") + "</statGain>\n" + Translate.Simple("TooltipInfo.Currency");
                    lbSymbol.SetTextWithRender(ClipUtility.GetClipedText("<symbols>K</>", Source.ClipType));
                    break;
                case SpecialOfferReward_Resource.en_ResourcesTypes.Premium:
                    text = "<statGain>" + Translate.Simple("ResourceName.Premium") + "</statGain>\n" + Translate.Simple("TooltipInfo.Currency");
                    lbSymbol.gameObject.SetActive(false);
                    PremiumObject.SetActive(true);
                    break;
                case SpecialOfferReward_Resource.en_ResourcesTypes.Primary:
                    text   = "<statGain>" + Translate.Simple("ResourceName.Primary")   + "</statGain>\n" + Translate.Simple("TooltipInfo.Currency");
                    lbSymbol.SetTextWithRender(ClipUtility.GetClipedText("<symbols>P</>", Source.ClipType));
                    break;
                case SpecialOfferReward_Resource.en_ResourcesTypes.Secondary:
                    text = "<statGain>" + Translate.Simple("ResourceName.Secondary") + "</statGain>\n" + Translate.Simple("TooltipInfo.Currency");
                    lbSymbol.gameObject.SetActive(false);
                    SecondaryObject.SetActive(true);
                    break;
                case SpecialOfferReward_Resource.en_ResourcesTypes.Trophies:
                    text   = "<statGain>" + Translate.Simple("ResourceName.Trophies")  + "</statGain>\n" + Translate.Simple("TooltipInfo.Currency");
                    lbSymbol.SetTextWithRender(ClipUtility.GetClipedText("<symbols>C</>", Source.ClipType));
                    break;
                // Workers get a symbol but leave text null, so the tooltip stays hidden below.
                case SpecialOfferReward_Resource.en_ResourcesTypes.Workers:
                    lbSymbol.SetTextWithRender(ClipUtility.GetClipedText("<symbols>W</>", Source.ClipType));
                    break;
            }

            if (tooltipButton != null && text != null)
            {
                tooltipButton.gameObject.SetActive(true);
                tooltipButton.text = text;
            }
        }

        // Applies the reward's clip type to all child renderers last, after every child's active
        // state and sprite are set.
        ClipUtility.SetChildClip(gameObject.transform, Source.ClipType);
    }

    /// <summary>
    /// Can be called again with another AutoClip to swap the material. It works from whatever
    /// metaData the latest refresh left.
    /// </summary>
    public void SetSkinMaterial(AutoClip autoClip)
    {
        imgReward.sharedMaterial = metaMaterial = BottleManager.DetectMaterial(metaData, autoClip);
    }

    /// <summary>
    /// Lazy iterator: nothing is created until enumeration, and each enumeration builds new reward
    /// objects. Resources come first, in a fixed order, skipping zero amounts; negative amounts are
    /// still yielded. Then there is one bottle reward per RewardBottle entry.
    /// </summary>
    public static IEnumerable GetRewards(RewardsUtil.Rewards t_Rewards, en_ClipTypes t_ClipType = en_ClipTypes.None)
    {
        var rewards = t_Rewards;

        if (rewards.RewardKnowledge != 0)
            yield return new SpecialOfferReward_Resource()
            {
                Type = SpecialOfferReward_Resource.en_ResourcesTypes.Knowledge,
                Count = rewards.RewardKnowledge,
                ClipType = t_ClipType
            };
        if (rewards.RewardPremium != 0)
            yield return new SpecialOfferReward_Resource()
            {
                Type = SpecialOfferReward_Resource.en_ResourcesTypes.Premium,
                Count = rewards.RewardPremium,
                ClipType = t_ClipType
            };
        if (rewards.RewardPrimary != 0)
            yield return new SpecialOfferReward_Resource()
            {
                Type = SpecialOfferReward_Resource.en_ResourcesTypes.Primary,
                Count = rewards.RewardPrimary,
                ClipType = t_ClipType
            };
        if (rewards.RewardSecondary != 0)
            yield return new SpecialOfferReward_Resource()
            {
                Type = SpecialOfferReward_Resource.en_ResourcesTypes.Secondary,
                Count = rewards.RewardSecondary,
                ClipType = t_ClipType
            };
        if (rewards.RewardTrophies != 0)
            yield return new SpecialOfferReward_Resource()
            {
                Type = SpecialOfferReward_Resource.en_ResourcesTypes.Trophies,
                Count = rewards.RewardTrophies,
                ClipType = t_ClipType
            };
        if (rewards.RewardWorkers != 0)
            yield return new SpecialOfferReward_Resource()
            {
                Type = SpecialOfferReward_Resource.en_ResourcesTypes.Workers,
                Count = rewards.RewardWorkers,
                ClipType = t_ClipType
            };
        if (rewards.RewardCrafters != 0)
            yield return new SpecialOfferReward_Resource()
            {
                Type = SpecialOfferReward_Resource.en_ResourcesTypes.Crafters,
                Count = rewards.RewardCrafters,
                ClipType = t_ClipType
            };

        // Each entry's Enum becomes the bottle type and its Value the count; all rewards share
        // t_ClipType.
        foreach (var b in rewards.RewardBottle)
            yield return new SpecialOfferReward_Bottle() { Type = b.Enum, Count = b.Value, ClipType = t_ClipType };
    }
}
