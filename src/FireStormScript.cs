/*
 * Moves a storm object that calls a damage delegate on a fixed tick, with the first tick after
 * half a tick. After each tick except the last, it asks findNextTarget for a new position and
 * eases toward it, moving along Y at half the X rate. After the final tick it stops and destroys
 * itself 2 seconds later. Initialize must be called before Update runs.
 */
using UnityEngine;

public class FireStormScript : MonoBehaviour
{
    private int ticksLeft;
    private float timer;
    private SimpleDelegate damageDelegate;
    private GenericDelegateReturn<Vector2> findNextTarget;
    private bool halt;
    private float TICK_TIME;
    private float movementSpeed;

    private Vector2 nextTarget;
    private Vector2 sourcePos;
    private float movementTimerX;
    private float movementTimerY;
    private float movementTotal;

    public void Initialize(int ticks, float TICK_TIME, float movementSpeed, SimpleDelegate damageDelegate, GenericDelegateReturn<Vector2> findNextTarget)
    {
        this.TICK_TIME = TICK_TIME;
        this.ticksLeft = ticks;
        this.damageDelegate = damageDelegate;
        this.findNextTarget = findNextTarget;
        // Starting at half a tick puts the first damage early: with TICK_TIME 1, it lands after
        // 0.5 s.
        this.timer = TICK_TIME / 2f;
        this.movementSpeed = movementSpeed;
        movementTimerX = movementTimerY = 0f;
        sourcePos = nextTarget = transform.localPosition;
        // movementTotal is only set for a positive speed. Otherwise the movement block in Update
        // is skipped and the storm stays in place.
        if (movementSpeed > 0f)
        {
            movementTotal = 1f / movementSpeed;
        }
    }

	void Update()
    {
        if (halt)
            return;

        timer -= Time.deltaTime;
        if (timer <= 0f)
        {
            damageDelegate();
            timer = TICK_TIME;
            ticksLeft--;

            // The decrement comes after the damage call, so ticks = 3 gives three damage calls,
            // and ticks ≤ 1 still gives one.
            if (ticksLeft <= 0)
            {
                halt = true;
                Destroy(gameObject, 2f);
            }
            else
            {
                // Each leg starts from the current position, so a leg interrupted by a tick
                // continues from where the storm actually is.
                sourcePos = transform.localPosition;
                nextTarget = findNextTarget();
                movementTimerX = movementTimerY = 0f;
            }
        }

        if (movementSpeed > 0f)
        {
            movementTimerX = Mathf.Clamp(movementTimerX + Time.deltaTime, 0f, movementTotal);
            // At half rate, Y needs twice movementTotal to reach its target, so it may still fall
            // short when the next tick resets both timers.
            movementTimerY = Mathf.Clamp(movementTimerY + Time.deltaTime / 2f, 0f, movementTotal); // SLOWER MVT Y
            transform.localPosition = new Vector3
            (
                SpecialMath.EasingLerp(movementTimerX, sourcePos.x, nextTarget.x - sourcePos.x, movementTotal),
                SpecialMath.EasingLerp(movementTimerY, sourcePos.y, nextTarget.y - sourcePos.y, movementTotal),
                -5f
            );
        }
    }
}
