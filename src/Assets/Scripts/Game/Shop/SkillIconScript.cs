/*
 * Shows one skill or talent icon in the shop: its level text, normal or recommended sprites, and a
 * plus icon. SetSkillLevel and SetTalentLevel write the level text and then update the plus icon.
 * OnlyIcon destroys parts of the icon for good, so later calls must not rely on them.
 */
using System;
using CatlikeCoding.TextBox;
using UnityEngine;

public class SkillIconScript : MonoBehaviour
{
    public TextBoxWidthScript skillName;

    public TextBox skillLevel;

    public SpriteRenderer icon;

    public SpriteRenderer nameBG;

    public SpriteRenderer levelBG;

    public SpriteRenderer background;

    public SpriteRenderer foreground;

    public GameObject brownBorder;

    public GameObject plusIcon;

    public Sprite defaultBG;

    public Sprite defaultFG;

    public Sprite recommendedBG;

    public Sprite recommendedFG;

    /// <summary>
    /// The name background is always destroyed; the plus icon is destroyed unless told otherwise.
    /// </summary>
    public void OnlyIcon(bool destroyBorder = false, bool destroyPlusIcon = true)
    {
        UnityEngine.Object.Destroy(nameBG.gameObject);
        if (destroyBorder)
        {
            UnityEngine.Object.Destroy(brownBorder);
        }
        if (destroyPlusIcon)
        {
            DestroyPlusIcon();
        }
    }

    public void DestroyPlusIcon()
    {
        UnityEngine.Object.Destroy(plusIcon);
    }

    public void SetRecommended(bool isRecommended)
    {
        if (isRecommended)
        {
            background.sprite = recommendedBG;
            foreground.sprite = recommendedFG;
        }
        else
        {
            background.sprite = defaultBG;
            foreground.sprite = defaultFG;
        }
    }

    public void SetSkillLevel(int level, int maxLevelTotal, string style = "", bool plusCondition = false)
    {
        // Shown levels run up to maxLevelTotal + 1, which marks the top level: with maxLevelTotal
        // 4, level 5 shows "5/5" with the recommended sprites.
        SetRecommended(level == maxLevelTotal + 1);
        skillLevel.SetTextWithRender(style + level + "/" + (maxLevelTotal + 1));
        ShowPlus(plusCondition);
    }

    public void SetTalentLevel(int level, bool plusCondition)
    {
        // Talent levels are stored from zero and shown out of a fixed 7, so level 0 shows "1/7".
        skillLevel.SetTextWithRender(level + 1 + "/" + 7);
        ShowPlus(plusCondition);
    }

    private void ShowPlus(bool plusCondition)
    {
        // This check skips the work once the plus icon has been destroyed.
        if (plusIcon != null)
        {
            Vector3 localPosition = plusIcon.transform.localPosition;
            if (plusCondition)
            {
                localPosition.z = -0.02f;
                // The material is set on the plus icon and its children, giving full colour when
                // the condition holds and a desaturated look otherwise.
                SpecialMath.SetChildAndParentMaterials(plusIcon, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT));
            }
            else
            {
                localPosition.z = -0.021f;
                SpecialMath.SetChildAndParentMaterials(plusIcon, ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DESATURATION));
            }
            plusIcon.transform.localPosition = localPosition;
        }
    }
}
