/*
 * Deals stacking damage over time by splitting a total into equal ticks every 0.2 seconds, and
 * each tick multiplies the per-tick damage by the current stack count. Expiry follows ticksLeft,
 * so ModifyDuration rescales it along with the base timer. A particle effect is attached in
 * OnActivate and destroyed in OnExpire, and it grows with stacks through UpdateFxStage, which
 * MergeWith calls after each merge. Hits on heroes are wrapped so they grant no energy.
 */
using System;
using UnityEngine;

namespace Conditions
{
    public class Bleeding : Condition
    {
        private const float TICK_EVERY = 0.2f;

        private int ticksLeft;
        private float currentTickTime;
        private int damagePerTick;
        
        ParticleSystem particleSystem;
        GameObject fx;
        float startSize, startLifetime, startSpeed;

        HeroUnit caster;

        public Bleeding(int totalDamage, int maxStacks, float DURATION, HeroUnit caster) : 
            base(ConditionType.BLEEDING, DURATION, maxStacks)
        {
            // The tick count comes from the base Duration; for example, 2 seconds gives 10 ticks.
            ticksLeft = Mathf.RoundToInt(Duration / TICK_EVERY);
            // The first tick comes one second after application, and later ticks come every
            // TICK_EVERY.
            currentTickTime = 1f;
            // Rounding up means the ticks together deal at least totalDamage: 25 spread over 10
            // ticks gives 3 per tick, or 30 in all at one stack.
            damagePerTick = Mathf.CeilToInt((float) totalDamage / ticksLeft);
            this.caster = caster;
        }

        public override void Update(Unit affected)
        {
            base.Update(affected);
            currentTickTime -= Time.deltaTime;
            if (currentTickTime <= 0)
            {
                ticksLeft--;
                currentTickTime = TICK_EVERY;
                // Example: 3 stacks at 3 damage per tick deal 9 this tick.
                int damageThisTick = Mathf.CeilToInt(Stacks * damagePerTick);
                // bleeding is unaffected by energy, so disable energy gain while taking damage
                if (affected.Type == Unit.UnitType.HERO)
                {
                    // The energy flag is turned off only around this single Hit and restored right
                    // after, so other damage sources still grant energy.
                    var hu = (HeroUnit) affected; 
                    hu.CanGainEnergyOnDamageTaken = false;
                    hu.Hit(damageThisTick, null, Unit.DAMAGE_SOURCE_FLAG.DOT | Unit.DAMAGE_SOURCE_FLAG.SPELL);
                    hu.CanGainEnergyOnDamageTaken = true;
                } 
                else 
                { 
                    affected.Hit(damageThisTick, null, Unit.DAMAGE_SOURCE_FLAG.DOT | Unit.DAMAGE_SOURCE_FLAG.SPELL);
                }
                // The hit carries no damage owner, so the caster is credited here instead.
                Skill.OnUnitAffectedBySkill(caster, affected);
                affected.SpawnDamageCombatText(affected.LastDamageTakenValue);
            }
        }

        public override bool Expired { get { return ticksLeft <= 0; } }

        public override void MergeWith(Condition similarCondition)
        {
            // The cap is raised before base.MergeWith runs, so the base merge works with the
            // larger of the two caps.
            MaxStacks = Mathf.Max(MaxStacks, similarCondition.MaxStacks);
            base.MergeWith(similarCondition);

            ticksLeft = Mathf.Max(ticksLeft, (similarCondition as Bleeding).ticksLeft);
            damagePerTick = Mathf.Max(damagePerTick, (similarCondition as Bleeding).damagePerTick);

            UpdateFxStage();
        }

        public override void OnActivate(Unit affected)
        {
            fx = (GameObject) MonoBehaviour.Instantiate(ResourceManager.GetResource("FxPrefabs/Bleeding"));

            // An ESRUnit bearer provides an EffectSafeRoot to hold the fx, while any other unit
            // gets it on its own transform.
            Transform root = null;
            if (affected is ESRUnit)
            {
                root = (affected as ESRUnit).EffectSafeRoot.transform;
            }
            else
            {
                root = affected.gameObject.transform;
            }
            fx.transform.parent = root;
            fx.transform.localPosition = new Vector3(0, 0, -3.0f);
            particleSystem = fx.GetComponent<ParticleSystem>();
            // The base particle values are saved once, so UpdateFxStage scales from them instead
            // of compounding on each call.
            startSize = particleSystem.startSize;
            startSpeed = particleSystem.startSpeed;
            startLifetime = particleSystem.startLifetime;
            UpdateFxStage();
        }

        public override void OnExpire(Unit affected)
        {
            MonoBehaviour.Destroy(fx);
            fx = null;
            particleSystem = null;
            ClearEffect();
        }

        private void UpdateFxStage()
        {
            // The null check covers merges that happen while no fx exists, either before
            // OnActivate or after OnExpire.
            if (particleSystem != null)
            {
                // The multiplier runs from 1 at one stack to 2 at MaxStacks; for example, 3 of 5
                // stacks gives 1 + 2/4 = 1.5.
                float multiplier = 1 + (float)(Stacks - 1) / (MaxStacks - 1);
                particleSystem.startSize = startSize * multiplier;
                particleSystem.startSpeed = startSpeed * multiplier;
                particleSystem.startLifetime = startLifetime * multiplier;
            }
        }

        public override void ModifyDuration(float multiplier)
        {
            // Expired reads ticksLeft, so it must be scaled as well for the change to take effect:
            // a multiplier of 0.5 on 8 remaining ticks leaves 4.
            ticksLeft = Mathf.RoundToInt(ticksLeft * multiplier);
            base.ModifyDuration(multiplier);
        }
    }
}
