/*
 * Loki borrows another hero's skill each time its readiness is checked. It remembers recent heavy
 * hits, picks a skill category from SkillDatabase by priority, builds that skill at UseLevel and
 * lets the built skill's own target check decide. OnUse then runs the cached skill with the
 * borrowed hero's attack range, takes on its energy block time and clears the cache.
 * CanUseSkillTargetCheck must therefore run before OnUse, or OnUse has nothing to run.
 */
using System;
using UnityEngine;

namespace Skills
{
    public class Loki : Skill
    {
        /// <summary>
        /// Fraction of max health that a single hit must reach to count as a heavy hit. For
        /// example, at 0.2 and a max health of 1000, a hit of 200 or more qualifies.
        /// </summary>
        public float HealthToBeHurt;
        /// <summary>
        /// Seconds the hurt state lasts. Each qualifying hit resets the timer to this value rather
        /// than adding to it.
        /// </summary>
        public float HurtTimer;

        /// <summary>
        /// Search radius for the AOE choice. Enemy units count toward the threshold, and buildings
        /// in the same radius also count if the hero can attack buildings.
        /// </summary>
        public float AOESearchRadius;
        public int AOENearbyUnits;

        private int UseLevel;		// level of skill to be used instead of Loki's

		private float lastHurtTime;	// time left during which loki counts as hurt significantly
		private Skill cachedSkillOfTargetCheck;			// constructed skill for when a skill could be used, so it's easier to use later

		public Loki(int level = 0) : base(HeroType.LOKI, level)
        {
            // Loaded once per instance. AOENearbyUnits and UseLevel are truncated from floats to
            // ints.
            HealthToBeHurt = SkillConst["HealthToBeHurt"].ToFloat();
            HurtTimer = SkillConst["HurtTimer"].ToFloat();
            AOESearchRadius = SkillConst["AOESearchRadius"].ToFloat();
            AOENearbyUnits = (int)SkillConst["AOENearbyUnits"].ToFloat();
            UseLevel = (int)ExtractScaling("Level");
        }

        public override int GetMaxEnergy(HeroUnit self)
        {
            return 100;
        }

        public override int BeforeDamageIsTaken(HeroUnit self, Unit damageOwner, int damage)
        {
			// how much damage was it proportionally?
			float damageProportion = (float)damage / (float)self.MaxHealth;

            // The floats avoid integer division, which would turn most hits into 0. For example,
            // 250 damage against 1000 max health gives 0.25.
            if (damageProportion >= HealthToBeHurt)
            {
				lastHurtTime = HurtTimer;
			}

			// Loki only observes the hit here; the damage is passed on to the base class
			// unchanged.
			return base.BeforeDamageIsTaken(self, damageOwner, damage);
        }

        public override void AfterUpdate(HeroUnit self)
        {
            // Counts down in real seconds. It may end slightly below zero, which still reads as
            // not hurt.
            if (lastHurtTime > 0f)
            {
                lastHurtTime -= Time.deltaTime;
            }

            base.AfterUpdate(self);
        }

        public override bool CanUseSkillTargetCheck(HeroUnit self)
        {
			// Cleared first, so a check that matches no category leaves OnUse with nothing to run.
			cachedSkillOfTargetCheck = null;

			// Defense wins only while the hurt timer is still running; otherwise AOE is tried
			// next, but only if enough targets are close.
			if (SkillDatabase.ContainsKey(SkillType.DEFENSE) && lastHurtTime > 0f)
			{
				cachedSkillOfTargetCheck = Create(SkillDatabase[SkillType.DEFENSE].HeroType, UseLevel);
			}
			else if (SkillDatabase.ContainsKey(SkillType.AOE) && (GetUnitsInRadius(self.position, !self.IsFriendly, AOESearchRadius).Count +
				(self.CanAttackBuildings ? Map.ListBuildingsInRadius(self.position, AOESearchRadius).Count : 0) >= AOENearbyUnits))
			{
				// 100% priority - at least AOENearbyUnits enemies are close enough
				cachedSkillOfTargetCheck = Create(SkillDatabase[SkillType.AOE].HeroType, UseLevel);
			}
			else if (SkillDatabase.ContainsKey(SkillType.SINGLE))
			{
				// Without a hurt state or a crowd, the order falls back to single, AOE, misc, then
				// defense. The second AOE branch covers an AOE entry with too few targets nearby.
				cachedSkillOfTargetCheck = Create(SkillDatabase[SkillType.SINGLE].HeroType, UseLevel);
			}
			else if (SkillDatabase.ContainsKey(SkillType.AOE))
			{
				cachedSkillOfTargetCheck = Create(SkillDatabase[SkillType.AOE].HeroType, UseLevel);
			}
			else if (SkillDatabase.ContainsKey(SkillType.MISC))
			{
				cachedSkillOfTargetCheck = Create(SkillDatabase[SkillType.MISC].HeroType, UseLevel);
			}
			else if (SkillDatabase.ContainsKey(SkillType.DEFENSE))
			{
				cachedSkillOfTargetCheck = Create(SkillDatabase[SkillType.DEFENSE].HeroType, UseLevel);
			}

			if (cachedSkillOfTargetCheck != null)
			{
				// The borrowed skill decides whether a target exists, using Loki's own unit as
				// self.
				return cachedSkillOfTargetCheck.CanUseSkillTargetCheck(self);
			}

			return false;
		}

        public override void OnUse(HeroUnit self, int baseDamage)
        {
            // Does nothing unless a check has built a skill since the last use.
            if (cachedSkillOfTargetCheck != null)
            {
                SpecialMath.SpawnFloatingCombatText("<yellow>" + Translate.Simple("Hero." + cachedSkillOfTargetCheck.HeroType) + "!", self.position, self.unitsAnimation.BarOffsetY, 1.5f, -8f, 1.25f, 0.45f, 2.5f);

				// fixes attack range for skills that need it
				float currentAttackRange = self.AttackRange;
				// Swaps in the borrowed hero's configured attack range only while its OnUse runs,
				// then restores Loki's range, so range-based targeting matches that hero.
				HeroConfig heroConfig = HeroConfig.Get(cachedSkillOfTargetCheck.HeroType);
				self.AttackRange = heroConfig.attackRange;
                cachedSkillOfTargetCheck.OnUse(self, baseDamage);
				self.AttackRange = currentAttackRange;

                // Loki's cooldown follows the borrowed skill. Clearing the cache forces a fresh
                // check before the next use.
                energyBlockTime = cachedSkillOfTargetCheck.EnergyBlockTime;
                cachedSkillOfTargetCheck = null;
            }
        }

            public override string ProcessTranslation()
        {
            // Inserts UseLevel plus one, so a stored 2 is shown as 3.
            return RawTranslation.Replace("{0}", Display(UseLevel + 1));
        }

        public override object[] GetCustomAttributeParams(Hero hero, int attributeIndex, string param1, string param2)
        {
            if (attributeIndex == 0)
            {
                // For attribute 0, the third slot is left empty and the dragon unit name and the
                // wide strike talent name are added.
                return new object[] { param1, param2, string.Empty, Translate.Simple("Unit." + HeroType.DRAGON), Translate.Simple("Talent.Name.WIDE_STRIKE") };
            }
            return base.GetCustomAttributeParams(hero, attributeIndex, param1, param2);
        }
    }
}
