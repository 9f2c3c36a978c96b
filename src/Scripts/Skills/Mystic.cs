/*
 * Mystic is passive: its max energy is 0 and its energy check is always false. Its effect is a
 * paired minion, a copy of its own Hero that runs MysticClone and wears a fixed skin. In combat
 * modes the minion spawns with the Mystic, their health pool is split evenly, AfterUpdate
 * re-averages both health values each frame, and one dies when the other does. In the village the
 * minion comes and goes with platform placement, and its level and stars track the Mystic's. Home,
 * ghost, spawn-effect and arena-position hooks are forwarded to the minion whenever it exists.
 */
using System;
using UnityEngine;

namespace Skills
{
	public class Mystic : Skill
	{
		/// <summary>
		/// Fraction that scales the minion's damage and the extra health added to the pair's pool.
		/// </summary>
		private float MuninnPercentage;

		/// <summary>
		/// Null when no minion exists. Spawning checks it to prevent duplicates, and despawning
		/// resets it.
		/// </summary>
		private HeroUnit myMinion;

		public Mystic(int level = 0) : base(HeroType.MYSTIC, level)
		{
            MuninnPercentage = ExtractScaling("MuninnPercentage");
        }

		public override int GetMaxEnergy(HeroUnit self)
		{
			return 0;
		}

		protected override void OnSpawn(HeroUnit self)
		{
			if (Main.gameplayType != GameplayType.Village)
			{
				SpawnMinion(self, true);
			}
		}

		private void SpawnMinion(HeroUnit self, bool combatSpawn)
        {
            // Guards against a second minion when spawn or platform events repeat.
            if (myMinion != null) return;
            // Copies the owner's level, experience, talent type and level, skill level, rarity,
            // stars and attributes into a new Hero with id -1. The talent is a newly created
            // object, not the owner's.
            Hero minionHero = new Hero(-1, self.HeroType, self.Hero.Level, self.Hero.Experience, Talent.Create(self.Hero.Talent.Type, self.Hero.Talent.Level), self.Hero.Skill.Level, 0, self.IsFriendly, self.Hero.Rarity, 0f, self.Hero.MaxLevel, true, self.Hero.Stars, self.Hero.Attributes);// force skin
            minionHero.SkinMetaData = BottleManager.ExtractMetaData(BottleManager.ParseBottle("META:SKIN:MYSTIC:002"));
            // The minion runs the passive clone skill instead of this one.
            minionHero.OverrideSkill(new MysticClone());
            int atX = self.DataPosX;
            int atY = self.DataPosY;
            // Boss and ESR owners both produce an ESRUnit at the owner's scale; any other owner
            // gets a plain HeroUnit.
            if (self is BossUnit)
            {
                myMinion = ESRUnit.Create(atX, atY, self.IsFriendly, minionHero, (self as ESRUnit).Scale);
			}
			else if (self is ESRUnit)
            {
                myMinion = ESRUnit.Create(atX, atY, self.IsFriendly, minionHero, (self as ESRUnit).Scale);
            }
            else
            {
                myMinion = HeroUnit.Create(atX, atY, self.IsFriendly, minionHero);
            }
            
            myMinion.SpawnSource = Unit.SPAWN_SOURCE.MYSTIC;

            myMinion.SetHome(self.myHome);
            myMinion.IsGhost = self.IsGhost;
			myMinion.Hero.requestUnitSkinRefresh = true;

			// Only the visual is shifted; both units keep the same data position.
			myMinion.unitsAnimation.transform.localPosition += new Vector3(-0.2f, -0.2f, -0.0001f);	// move slightly so the heroes aren't at the same place

			// speed up mystic because it's slow compared to another heroes...
			myMinion.MovementSpeed *= 1.1f;

            if (combatSpawn)
            {
                // Combat spawns only. For example, a baseDmg of 100 with a percentage of 0.6 gives
                // 60.
                myMinion.baseDmg = Mathf.CeilToInt(myMinion.baseDmg * MuninnPercentage);

                // The pool is the owner's max health plus its Muninn share, split in two. For
                // example, 1000 + 600 = 1600, giving 800 each for max and current health.
                int healthHalved = Mathf.CeilToInt((self.MaxHealth + Mathf.CeilToInt(self.MaxHealth * MuninnPercentage)) / 2.0f);
                self.MaxHealth = myMinion.MaxHealth = healthHalved;
                self.CurrentHealth = myMinion.CurrentHealth = healthHalved;
            }

            // Registered with the unit manager only after all stats are set.
            UnitManager.Instance.Add(myMinion);
        }

		public override void OnRespawnFX()
		{
			if (myMinion != null)
			{
				myMinion.ShowRespawnFX();
			}
		}

		public override void OnCreateSpawnEffect()
		{
			if (myMinion != null)
			{
				myMinion.SpawnFX = HeroUnit.SpawnFxState.SPAWN;
				// A spawn effect at the minion's position on a fixed z, destroyed after 5 seconds.
				GameObject spawnFx = GameObject.Instantiate(ResourceManager.GetResource("FX/ArenaSpawn")) as GameObject;
				var pos = myMinion.transform.position;
				spawnFx.transform.position = new Vector3(pos.x, pos.y, -1.5f);
				GameObject.Destroy(spawnFx, 5f);
			}
		}

		public override void OnArenaRepositionMinion(AUnitsAnimation.Direction direction, int dataPosX, int dataPosY)
		{
			if (myMinion != null)
			{
				myMinion.unitsAnimation.CurrentAnimationDirection = direction;
				myMinion.DataPosX = dataPosX;
				myMinion.DataPosY = dataPosY;
			}
		}

		private void DespawnMinion()
        {
            if (myMinion == null) return;
            // Kills the minion and detaches its home, then drops the reference so the next
            // platform placement can spawn a new one.
            myMinion.CurrentHealth = 0;
            myMinion.myHome = null;
            myMinion = null;
        }

        public override void OnSetHome(HeroUnit self)
        {
            if (myMinion != null && myMinion.IsAlive)
            {
                myMinion.SetHome(self.myHome);
            }
        }

        public override void OnSetOnPlatform(HeroUnit self)
        {
            if (Main.gameplayType == GameplayType.Village)
            {
                SpawnMinion(self, false);
            }
        }

        public override void OnUnsetOnPlatform()
        {
            if (Main.gameplayType == GameplayType.Village)
            {
                DespawnMinion();
            }
        }

        public override void OnPlatformMove(HeroUnit self)
        {
            if (Main.gameplayType == GameplayType.Village && myMinion != null && myMinion.IsAlive)
            {
                myMinion.ResetWaitInBarracks();
                myMinion.ResetPath();
            }
        }

        public override void OnIsGhostChange(bool value)
        {
            if (myMinion != null && myMinion.IsAlive)
            {
                myMinion.IsGhost = value;
				myMinion.Hero.requestUnitSkinRefresh = true;
			}
		}

        public override void AfterUpdate(HeroUnit self)
        {
            base.AfterUpdate(self);
            if (Main.gameplayType != GameplayType.Village)
            {
                // Stops syncing once the owner's health bar is gone.
                if (self.IsHealthBarDestroyed) return;
                if (myMinion != null)
                {
                    // Both above 1: each gets the rounded-up average. For example, 300 and 501 sum
                    // to 801, so each gets 401.
                    if (myMinion.CurrentHealth > 1 && self.CurrentHealth > 1)
                    {
                        int bothLife = myMinion.CurrentHealth + self.CurrentHealth;
                        int halvedLife = Mathf.CeilToInt(bothLife/2.0f);
                        self.CurrentHealth = myMinion.CurrentHealth = halvedLife;
                    }
                    else if (myMinion.IsAlive && self.IsDead)
                    {
                        // Ties the pair's deaths together: whichever is still alive is killed.
                        myMinion.CurrentHealth = 0;
                    }
                    else if (self.IsAlive && myMinion.IsDead)
                    {
                        self.CurrentHealth = 0;
                    }
                }
            }
            else
            {
                if (myMinion != null && myMinion.CurrentHealth > 0 && self.CurrentHealth > 0)
                {
                    // The village has no health sync; only level and stars follow the owner, and
                    // the minion's experience is set to 0.
                    if (myMinion.Hero.Level != self.Hero.Level || myMinion.Hero.Stars != self.Hero.Stars)
                    {
                        myMinion.Hero.SetHeroLevelAndExperience(self.Hero.Level, 0);
                        myMinion.Hero.Stars = self.Hero.Stars;
                        myMinion.RefreshHeroLabel();
                    }
                }
            }
        }

		protected override bool CanUseSkillEnergyCheck(HeroUnit self, int currentEnergy)
		{
			return false;	// has no energy to use (passive)
		}

		public override void OnUse(HeroUnit self, int baseDamage)
        {
			PostSkillUse();
        }

		public override string ProcessTranslation()
		{
			return RawTranslation.Replace("{0}", Display100(MuninnPercentage));
		}

		public override object[] GetCustomAttributeParams(Hero hero, int attributeIndex, string param1, string param2)
		{
			if (attributeIndex == 0)
			{
				// Pairs each unit name with the attribute value formatted at a per-unit factor.
				return new object[] { Translate.Simple("Unit." + HeroType.VIKING), HeroWindow.GetFormattedAttributeString(hero, attributeIndex, 0.2f),
					Translate.Simple("Unit." + HeroType.SHIELDMAIDEN), HeroWindow.GetFormattedAttributeString(hero, attributeIndex, 0.2f),
					Translate.Simple("Unit." + HeroType.THIEF), HeroWindow.GetFormattedAttributeString(hero, attributeIndex, 0.75f),
					Translate.Simple("Unit." + HeroType.DESTROYER), HeroWindow.GetFormattedAttributeString(hero, attributeIndex, 1.0f),
					Translate.Simple("Unit." + HeroType.WITCH), HeroWindow.GetFormattedAttributeString(hero, attributeIndex, 0.5f),
					Translate.Simple("Unit." + HeroType.DRAGON), HeroWindow.GetFormattedAttributeString(hero, attributeIndex, 1.0f),
					Translate.Simple("Unit." + HeroType.VALKYRIE), HeroWindow.GetFormattedAttributeString(hero, attributeIndex, 0.3f),
					Translate.Simple("Unit." + HeroType.BERSERKER), HeroWindow.GetFormattedAttributeString(hero, attributeIndex, 0.3f)};
			}
			return base.GetCustomAttributeParams(hero, attributeIndex, param1, param2);
		}
	}
}
