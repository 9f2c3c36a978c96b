/*
 * Banner-style attack buff spell. JustBeforeStart reads the level's effect and spawns an animation
 * that drops into place with stretch and tilt easing, then spawns a hit effect when the drop ends.
 * It hands the buff strength and team to the animation's TickBannerSpellEffectScript, counts task
 * progress and plays the banner sound.
 */
using UnityEngine;

public class SpellAttack : SpellItem
{
    public float attackIndex = 0;
    private MagicSoundPlayer magicSoundPlayer = null;
    public GameObject animationPrefab;
    public GameObject hitEffect;

    /// <summary>
    /// Config values are percentages, so 25 becomes 0.25.
    /// </summary>
    private float AttackIndex
    {
        get
        {
            return attackIndex / 100.0f;
        }
    }

    protected override void JustBeforeStart()
    {
        // Levels are 1-based while the list from LoadSpells is 0-based, so level 1 reads index 0.
        attackIndex = this.effect[currentLevel - 1];

        magicSoundPlayer = gameObject.GetComponent<MagicSoundPlayer>();
        // Must be set before PlayOnBanner below, since it prefixes the sound key.
        magicSoundPlayer.TypedKey = magicType.ToString();
        
        GameObject animationClone = Instantiate(animationPrefab) as GameObject;
        LoopingAnimation animationItself = animationClone.GetComponentInChildren<LoopingAnimation>();

        Vector3 basePos = gameObject.transform.position;
        basePos.z = Unit.UnityPositionToDepth(basePos);

        //delay 0.2
        ulong easingId = EasingManager.Add(SpecialMath.EasingQuadIn, animationClone, EasingManager.EasingTargetVector3.LOCAL_POSITION, basePos + new Vector3(-3, 6, 0), basePos, 0.2f);
        // The clone falls from 3 units left and 6 up onto basePos in 0.2 s, starting squashed to
        // 0.8 by 1.2.
        Vector3 scale = new Vector3(0.8f, 1.2f, 1);
        animationClone.transform.localScale = scale;
        // When the fall ends, the looping animation starts and a hit effect appears at the clone's
        // position with z forced to -5.
        EasingManager.AddAfter(easingId, animationClone, () => {
            animationItself.Play = true;

            GameObject hitObject = Instantiate(hitEffect) as GameObject;
            Vector3 pos = animationClone.transform.position;
            pos.z = -5;
            hitObject.transform.position = pos;
        });

        // After the same 0.2 s the scale eases back to one over 0.15 s. The null check skips this
        // if the clone was destroyed in the meantime.
        DelayDelegate.Add(0.2f, () => {
            if (animationClone == null)
            {
                return;
            }
            EasingManager.Add(SpecialMath.EasingQuadOut, animationClone, EasingManager.EasingTargetVector3.SCALE, scale, StaticDefinition.Vector3One, 0.15f);
        });

        // Rotation eases from 45° to 20° during the fall, then from 20° to 0 over 0.15 s, matching
        // the scale timing.
        ulong easingId2 = EasingManager.Add(SpecialMath.EasingQuadIn, animationClone, EasingManager.EasingTargetVector3.ROTATION, new Vector3(0, 0, 45), new Vector3(0 , 0, 20), 0.2f);
        EasingManager.AddAfter(easingId2, SpecialMath.EasingQuadOut, animationClone, EasingManager.EasingTargetVector3.ROTATION, new Vector3(0, 0, 20), StaticDefinition.Vector3Zero, 0.15f);

        TickBannerSpellEffectScript effect = animationClone.GetComponent<TickBannerSpellEffectScript>();
        // The script gets true only for friendly-target spells, along with the fraction from
        // AttackIndex.
        effect.TeamFriendly = spellTarget == SpellItem.SpellTarget.friendly;
        effect.BuffPower = AttackIndex;

        TasksManager.IncreaseProgressIfContains(TasksManager.TaskID.TASK11, 1);
        
        magicSoundPlayer.PlayOnBanner();
    }
}
