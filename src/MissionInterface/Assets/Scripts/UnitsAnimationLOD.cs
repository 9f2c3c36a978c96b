/*
 * Switches the shared material of every registered unit sprite between a high-quality and a
 * no-alpha material, based on the median frame rate checked once per second. Prepare must run
 * first: it empties the registry, forgets the last choice and loads both materials.
 * AddUnitsAnimation registers each new animation and gives it the current material, and Update
 * applies a new material only when the quality choice changes. Ghost and skinned animations stay
 * registered but never have their material replaced.
 */
using UnityEngine;
using System.Collections.Generic;

public static class UnitsAnimationLOD {

    const int TARGET_FPS = 30;

    static Material materialHQ;
    static Material materialLQ;

    static List<UnitsAnimation> allAnimations = new List<UnitsAnimation>();

    /// <summary>
    /// Null means no quality has been chosen yet, so the first request always applies and new
    /// animations keep their own material until then.
    /// </summary>
    static bool? isCurrentMaterialHighQuality = null;

    public static void Prepare() {
        allAnimations.Clear();

        isCurrentMaterialHighQuality = null;

        materialLQ = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.NO_ALPHA);
        materialHQ = ReferenceDictionary.GetMaterial(ReferenceDictionary.MATERIAL_KEY.DEFAULT);
    }

    public static void Update() {

        if (!CoreScript.NewSecondStarted)
            return;

        // A median of exactly 30 still counts as high quality; 29 drops to the no-alpha material.
        if (LORLEZAProfiling.FPS_Median >= TARGET_FPS)
            RequestMaterialQuality(true);
        else
            RequestMaterialQuality(false);
    }

    static void RequestMaterialQuality(bool highQuality) {

        // Returning early when the choice is unchanged means the list is walked, and stale entries
        // pruned, only when quality actually flips.
        if (isCurrentMaterialHighQuality.HasValue && isCurrentMaterialHighQuality.Value == highQuality)
            return;

        isCurrentMaterialHighQuality = highQuality;
        Material material = highQuality ? materialHQ : materialLQ;

        // Walking backwards lets RemoveAt drop an entry without skipping the one after it.
        for (int i = allAnimations.Count - 1; i >= 0; i--) {

            // Destroyed Unity objects compare equal to null, so animations or renderers destroyed
            // since registration are removed here.
            if (allAnimations[i] == null || allAnimations[i].spriteRenderer == null) {
                allAnimations.RemoveAt(i);

            } else {

                if (allAnimations[i].IsGhost || allAnimations[i].UnitSkin != null)
                    continue;
                allAnimations[i].spriteRenderer.sharedMaterial = material;
            }
        }
    }

    public static void AddUnitsAnimation(UnitsAnimation unitsAnimation) {

        allAnimations.Add(unitsAnimation);

        if (unitsAnimation.IsGhost)
            return;

        if (unitsAnimation.UnitSkin != null)
            return;

        if (isCurrentMaterialHighQuality.HasValue)
            unitsAnimation.spriteRenderer.sharedMaterial = isCurrentMaterialHighQuality.Value ? materialHQ : materialLQ;
    }
}
