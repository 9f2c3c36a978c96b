/*
 * Keeps a ghost companion unit of the configured type alongside the hero. OnSpawn creates it.
 * AfterUpdate makes it copy the hero's targets and health percentage each update, and removes it
 * once the hero's health is 0. The home and talent hooks forward to the soul or rebuild it.
 */
namespace Talents
{
    public class SoulWarden : Talent
    {
        private const int LevelsPerUpgrade = 20;
        private Unit.UnitType UnitType;
        /// <summary>
        /// Null before OnSpawn and after DestroySoul; AfterUpdate does nothing while it is null.
        /// </summary>
        private Unit soul = null;
        /// <summary>
        /// Counts consecutive updates in which the soul's targets differed from the hero's; any
        /// matching update resets it.
        /// </summary>
        private int targetNotMatchInRow = 0;

        public SoulWarden(int level) : base(TalentType.SOULWARDEN, level)
        {
            UnitType = (Unit.UnitType)SpecialMath.ToEnum<Unit.UnitType>(GetString("UnitType"));
        }

        public override void OnSpawn(HeroUnit self)
        {
            CreateSoul(self);
        }

        private void CreateSoul(HeroUnit self)
        {
            // Integer division, so a level 45 hero gives upgrade level 2, which is used for all
            // four entries.
            var upgradeLevel = self.Hero.Level/ LevelsPerUpgrade;
            soul = Unit.Create(
                UnitType,
                self.DataPosX, self.DataPosY, new int[]
                {
                    upgradeLevel,
                    upgradeLevel,
                    upgradeLevel,
                    upgradeLevel
                }, self.IsFriendly, -1, false);
            soul.Master = self;
            soul.IsGhost = true;

            // Splits one random value between the two push arguments, so they always sum to 1.
            var velocityModifier = (float)SafeRandom();
            soul.Push(velocityModifier, 1 - velocityModifier);
            Log.Msg("Created soul of " + UnitType + " with upgrade level of " + upgradeLevel);
        }
        private void DestroySoul()
        {
            if (soul == null) return;

            var type = soul.Type;
            // OnDestroy runs before Destroy, and clearing the field afterwards makes a second call
            // do nothing.
            soul.OnDestroy();
            soul.Destroy();
            soul = null;
            Log.Msg("Destroyed soul of " + type);
        }

        public override void AfterUpdate(HeroUnit self)
        {
            if (soul == null) return;
            if (self.CurrentHealth == 0)
            {
                DestroySoul();
                return;
            }

            if (soul.Target != self.Target || soul.TargetBuilding != self.TargetBuilding)
            {
                // The counter is checked before it is incremented, so the fifth consecutive
                // mismatch is the first one logged.
                if (targetNotMatchInRow > 3)
                {
                    var message = "Target mismatch for " + targetNotMatchInRow +
                        " updates. Soul { Target: ";

                    if (soul.Target == null)
                        message += "null";
                    else
                        message += soul.Target.GS_UnitID;

                    message += ", TargetBuilding: ";
                    if (soul.TargetBuilding == null)
                        message += "null";
                    else
                        message += soul.TargetBuilding.GS_BuildingID;

                    message += " }, Hero { Target: ";
                    if (self.Target == null)
                        message += "null";
                    else
                        message += self.Target.GS_UnitID;

                    message += ", TargetBuilding: ";
                    if (self.TargetBuilding == null)
                        message += "null";
                    else
                        message += self.TargetBuilding.GS_BuildingID;

                    message += " }";

                    Log.Msg(message);
                }
                targetNotMatchInRow++;
            }
            else
            {
                targetNotMatchInRow = 0;
            }

            // Targets are copied whether or not they matched, and ReducedUpdate runs afterwards,
            // so the next comparison sees what the soul's own update left.
            soul.Target = self.Target;
            soul.TargetBuilding = self.TargetBuilding;
            soul.forceAttack = true;
            soul.ReducedUpdate();
            // Health is synced after the soul's update, so its percentage mirrors the hero's.
            soul.PercentHealth = self.PercentHealth;
        }

        public override void OnSetHome(HeroUnit self)
        {
            // Assumes OnSpawn already created the soul, since it is dereferenced without a check.
            soul.SetHome(self.myHome);
        }

        public override void OnMoveInHome(HeroUnit self)
        {
            soul.MoveInHome();
        }

        public override void OnTalentUpgrade(HeroUnit self)
        {
            FullReload(self);
        }

        public override void BeforeTalentRefresh(HeroUnit self)
        {
            // Pairs with AfterTalentRefresh, which builds a new soul after the refresh.
            DestroySoul();
        }

        public override void AfterTalentRefresh(HeroUnit self)
        {
            FullReload(self);
        }

        void FullReload(HeroUnit self)
        {
            // Reads UnitType from the table again before rebuilding; the new soul uses the hero's
            // current level, and gets the hero's home if there is one.
            UnitType = (Unit.UnitType)SpecialMath.ToEnum<Unit.UnitType>(GetString("UnitType"));

            DestroySoul();
            CreateSoul(self);

            if (self.myHome != null && soul != null)
                soul.SetHome(self.myHome);
        }
    }
}
