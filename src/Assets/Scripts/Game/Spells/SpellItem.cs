/*
 * Base for cast spells. LoadSpells stores per-level values. Start calls the subclass
 * JustBeforeStart, spawns the cast visual as a child and schedules its own destruction. LateUpdate
 * drives EffectUpdate during the window from delay to delay plus duration, then can wind the
 * visual down. Subclasses read effect[currentLevel - 1], so LoadSpells must run before Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellItem : MonoBehaviour
{
    public enum SpellTarget
    {
        friendly,
        enemy,
        building,
        heroes
    };

    public GameObject spellUseAnimationPrefab;
    public MagicManager.MAGIC_TYPE magicType;
    public SpellTarget spellTarget;

    public float delay = 0.0f;
    public float effectlessAfterlife = 0.0f;
    public bool stopSmoothly = false;
    public float stopSmoothlyTime = .0f;
    private float delayTimer = 0.0f;

    /// <summary>
    /// Index 0 holds level 1; filled by LoadSpells.
    /// </summary>
    protected List<float> effect;
    protected List<float> secondaryEffect;

    public bool allTime = false;

    protected GameObject clonedEffect = null;

    public bool dontDisplayDuration = false;

    /// <summary>
    /// 1-based level used to index effect.
    /// </summary>
    public int currentLevel = 1;

	public float duration = 1.0f;

	public int zMod;

    private void Start()
    {
        // Runs first so subclasses can change duration before the destroy time is computed.
        JustBeforeStart();
        if (spellUseAnimationPrefab != null)
        {
            clonedEffect = Instantiate(spellUseAnimationPrefab) as GameObject;
            clonedEffect.transform.parent = transform;
            clonedEffect.transform.localPosition = new Vector3(0, 0, zMod);
        }

        // Example: delay 0.5, duration 2 and afterlife 1 destroy the object 3.5 s after Start.
        // Changes to duration after this point do not move that time.
        Destroy(gameObject, (duration + delay + effectlessAfterlife));
        delayTimer = Time.deltaTime;
    }

    protected virtual void JustBeforeStart()
    {
        
    }

    public void LoadSpells(MagicLevelConfig[] levelconfig)
    {
        // Adds one entry per config level in array order, taken from the config's effect and
        // secondaryEffect values.
        effect = new List<float>();
		secondaryEffect = new List<float>();
		foreach (MagicLevelConfig item in levelconfig) {
			effect.Add((float)item.effect);
			secondaryEffect.Add((float)item.secondaryEffect);
		}
	}

    protected virtual void EffectUpdate()
    {

    }

    void LateUpdate()
    {
        delayTimer += Time.deltaTime;

        //перед началом эффекта задержка
        if (delayTimer >= delay)
        {
            // With delay 0.5 and duration 2, EffectUpdate runs while the timer is between 0.5 and
            // 2.5.
            if (delayTimer <= delay + duration)
            {
                EffectUpdate();
            }
            else if (stopSmoothly && clonedEffect != null && delayTimer > (delay + duration))
            {
                // Xffect visuals get StopSmoothly; otherwise every child particle system stops
                // looping so its particles die out. Clearing clonedEffect afterwards makes this
                // run once.
                Xft.XffectComponent xffectComponent = clonedEffect.GetComponentInChildren<Xft.XffectComponent>();
                if (xffectComponent == null)
                {
                    ParticleSystem[] particlesArray = clonedEffect.GetComponentsInChildren<ParticleSystem>();
                    foreach (ParticleSystem itemPSys in particlesArray)
                    {
                        itemPSys.loop = false;
                    }
                }
                else
                {
                    xffectComponent.StopSmoothly(stopSmoothlyTime);
                }
                clonedEffect = null;
            }
        }
    }
}
