/*
 * A placeholder talent that changes no stats or hooks and returns fixed English text instead of
 * translated strings.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Talents
{
    public class Disabled : Talent
    {
        public Disabled(int level) : base(TalentType.DISABLED, level)
        {
        }

        public override string GetTranslatedDescription(string optionalStyle = "main")
        {
            return "This talent is disabled. It does nothing.";
        }

        public override string GetTranslatedName()
        {
            return "Disabled";
        }

        /// <summary>
        /// Overridden because DISABLED talents get no config table, so the base GetKeys would
        /// dereference a null talentData.
        /// </summary>
        public override IEnumerable<string> GetKeys()
        {
            return new string[0];
        }
    }
}
