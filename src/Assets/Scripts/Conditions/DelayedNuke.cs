/*
 * Launches a nuke. When the condition activates, it spawns the given prefab at the bearer's
 * position and passes the bearer's own team list, the percent and flat damage, and the delay to
 * the prefab's SpellNuke component.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Conditions
{
    public class DelayedNuke : Condition
    {
        GameObject NukePrefab;
        float delay;
        float percentDamage;
        float flatDamage;

        public DelayedNuke(float delay, float percentDamage, float flatDamage, GameObject NukePrefab) : 
            base(ConditionType.DELAYED_NUKE, 0f, 1) {
            this.delay = delay;
            this.percentDamage = percentDamage;
            this.flatDamage = flatDamage;
            this.NukePrefab = NukePrefab;
        }

        /// <summary>
        /// All of the condition's work happens here, and once setNuke is called the spawned object
        /// carries on by itself.
        /// </summary>
        public override void OnActivate(Unit affected)
        {
            List<Unit> team = affected.IsFriendly ? UnitManager.Instance.GetTeamFriendly : UnitManager.Instance.GetTeamNotFriendly;

            GameObject obj = (GameObject)MonoBehaviour.Instantiate(NukePrefab, affected.position, Quaternion.identity);
            SpellNuke nuke = obj.GetComponent<SpellNuke>();
            nuke.setNuke(team, percentDamage, flatDamage, delay);
        }
    }
}
