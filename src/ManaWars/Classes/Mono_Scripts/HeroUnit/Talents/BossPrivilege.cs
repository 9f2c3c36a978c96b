using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Talents
{
    public class BossPrivilege : Talent
    {
        /// <summary>
        /// Boss privilege is actual talent behavior. You cannot get this talent by opening chest.
        /// When fighting on boss location you will get access to this talents functionalities.
        /// </summary>
        public BossPrivilege() : base(TalentType.DISABLED, 6)
        {
        }

        public override string GetTranslatedDescription(string optionalStyle = "main")
        {
            return "This talent is boss talent. You should not see this.";
        }

        public override string GetTranslatedName()
        {
            return "Boss Privilege";
        }

        public override IEnumerable<string> GetKeys()
        {
            return new string[0];
        }

        public override int BeforeDamagedBySpell(HeroUnit self, int damage)
        {
            return Mathf.Min(damage, Mathf.CeilToInt(self.MaxHealth * 0.01f));
        }

        public override float GetSlowResist()
        {
            return 1f;
        }
    }
}
