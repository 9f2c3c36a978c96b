using UnityEngine;

namespace LinkedConditions
{
    public class LinkedCondition : Condition
    {
        //										###	LINKED UNIT ###
        Unit linkedUnit;

        public LinkedCondition(ConditionType conditionType, Unit linkedUnit) : base(conditionType, 0.0f, 1, 1)
        {
            this.linkedUnit = linkedUnit;
            CannotBeDispelled = true;
            IsPositive = true;
        }


        public override bool Expired { get { return linkedUnit == null || linkedUnit.IsDead; } }
        public override void MergeWith(Condition similarCondition) { }

        public static void LinkingViaUnit(Unit self, HeroType requiredHero, int attributeIndex, ConditionCreatingDelegate createCondition)
        {
            //Village estimator makes the checks for gameplayType in HeroEffectSummary, but it isn't hurt to add that here as well.
            if (Main.gameplayType == GameplayType.Village || Main.gameplayType == GameplayType.Edit)
                return;

            Unit linkingTarget = null;
            var collection = self.IsFriendly ? UnitManager.Instance.GetTeamFriendly : UnitManager.Instance.GetTeamNotFriendly;
            foreach (Unit linkingUnit in collection)
            {
                if (linkingUnit is HeroUnit && (linkingUnit as HeroUnit).HeroType == requiredHero)
                {
                    linkingTarget = linkingUnit;
                    break;
                }
            }

            if (linkingTarget == null)
                return;

            HeroUnit hero = linkingTarget as HeroUnit;
            if (hero.Hero.Attributes[attributeIndex] > 0)
                self.ApplyCondition(
                    createCondition
                    (
                        linkingTarget,
                        hero.Hero.Attributes[attributeIndex],
                        attributeIndex
                    )
                );
        }

        /// <summary>
        /// Not currently used, could be used for test dummies.
        /// </summary>
        public static void LinkingViaHero(HeroUnit self, Unit.UnitType linkingTarget, int attributeIndex, ConditionCreatingDelegate createCondition)
        {
            var collection = self.IsFriendly ? UnitManager.Instance.GetTeamFriendly : UnitManager.Instance.GetTeamNotFriendly;
            foreach (Unit unit in collection)
                if (unit.Type == linkingTarget)
                    unit.ApplyCondition(
                        createCondition
                        (
                            self,
                            self.Hero.Attributes[attributeIndex],
                            attributeIndex
                        )
                    );
        }

        /// <summary>
        /// Only application, logic is in class AbilityDestroyerBuff
        /// </summary>
        public static void ApplyDestroyerEffect()
        {
            //Village estimator makes the checks for gameplayType in HeroEffectSummary, but it isn't hurt to add that here as well.
            if (Main.gameplayType == GameplayType.Village || Main.gameplayType == GameplayType.Edit)
                return;

            if (UnitManager.Instance != null)
            {
                //Possibility is that, UnitManager is already destroyed
                System.Collections.Generic.List<Unit> collection = null;
                if (Unit.CheckIfCanAttackBuildings(true)) //We need to check one team. Assumption is that no hero will take control of the other team
                    collection = UnitManager.Instance.GetTeamFriendly;
                else if (Unit.CheckIfCanAttackBuildings(false))
                    collection = UnitManager.Instance.GetTeamNotFriendly;

                if (collection != null)
                    foreach (Unit unit in collection)
                        if (unit.Type == Unit.UnitType.DESTROYER && unit.IsUnderCondition(ConditionType.ABILITY_DESTROYER_BUFF))
                            unit.GetCondition<AbilityDestroyerBuff>(ConditionType.ABILITY_DESTROYER_BUFF).OnRequiredBuildingDestroyed();
            }
        }
    }
}
