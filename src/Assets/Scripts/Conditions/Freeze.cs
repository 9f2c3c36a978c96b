/*
 * Attaches an ice visual to a living unit for the condition's duration and removes it on expiry.
 */
using UnityEngine;

namespace Conditions
{
    /// <summary>
    /// Skill: Morgrim Tier 1
    /// a.k.a Fimbultyr
    /// </summary>
    public class Freeze : Condition
    {
        GameObject ice;

        public Freeze(float duration) : base(ConditionType.FREEZE, duration, 1)
        {
            
        }

        public override void OnActivate(Unit affected)
        {
            // A unit that is already dead gets no ice object.
            if (affected.IsAlive)
            {
                ice = (GameObject)MonoBehaviour.Instantiate(
                    Resources.Load<GameObject>("Prefabs/Ice"));
                ice.transform.parent = affected.transform;
                // The ice sits at the unit's own position, offset very slightly along z.
                ice.transform.localPosition = new Vector3(0.0f, 0.0f, -0.0001f);
            }
        }

        public override void OnExpire(Unit affected)
        {
            MonoBehaviour.Destroy(ice);
        }
    }
}
