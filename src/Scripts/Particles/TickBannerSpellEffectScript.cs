/*
 * Once a second, gives every unit on the chosen team a 60-second Inspire condition with BuffPower.
 * It removes itself when the unit manager is gone or the battle has ended.
 */
using UnityEngine;

public class TickBannerSpellEffectScript : MonoBehaviour
{
    private float timer;

    [HideInInspector]
    public float BuffPower = 1f;
    [HideInInspector]
    public bool TeamFriendly = true;

    void Update()
    {
        if ( UnitManager.Instance == null || UnitManager.Instance.endedOnce )
        {
            // Destroy(this) removes only this component, not its game object.
            Destroy( this );
            return;
        }

        timer -= Time.deltaTime;
        if ( timer <= 0f )
        {
            timer = 1f;
            foreach ( Unit unit in TeamFriendly ? UnitManager.Instance.GetTeamFriendly : UnitManager.Instance.GetTeamNotFriendly )
            {
                unit.ApplyCondition( new Conditions.Inspire( 60f, BuffPower ) );
            }
        }
    }
}
