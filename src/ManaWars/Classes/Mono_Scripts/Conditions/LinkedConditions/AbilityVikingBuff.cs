/*
 * Gives the affected unit a chance to deal double damage. The chance is set once from POWER, the
 * linked hero's attribute level and per-level scaling.
 */
namespace LinkedConditions
{
    public class AbilityVikingBuff : LinkedCondition
    {
        private float critChance;

        public const float POWER = 0.20f;

        public AbilityVikingBuff(HeroUnit linkedUnit, int attributeLevel, int attributeIndex) : base(ConditionType.ABILITY_VIKING_BUFF, linkedUnit)
        {
            critChance = POWER * attributeLevel * HeroManager.GetAttributeScalingPerLevel(linkedUnit.HeroType, attributeIndex);
        }

        public override void OnExpire(Unit affected)
        {
            base.OnExpire(affected);
        }

        public override int BeforeDamageIsDealt(int damage, Unit affected)
        {
            // On a crit, the doubled amount is shown as negative floating text above the attacker
            // before it is returned, so 25 becomes 50 and is shown as -50.
            if (UnityEngine.Random.value <= critChance)
            {
                var critDmg = damage + (damage); //Double dmg.
                SpecialMath.SpawnFloatingCombatText(-critDmg, affected.position, affected.unitsAnimation.BarOffsetY);
                return critDmg;
            }
            return damage;
        }
    }
}
