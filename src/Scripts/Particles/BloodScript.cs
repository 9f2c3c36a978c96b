/*
 * Grows its object from zero to full scale over one second, then stops updating.
 */
using UnityEngine;

public class BloodScript : MonoBehaviour
{
    void Awake()
    {
        this.transform.localScale = StaticDefinition.Vector3Zero;
        isDone = false;
        timer = 0;
    }

    void Update()
    {
        if (isDone) return;
        timer = Mathf.Clamp01( timer + Time.deltaTime );
        this.transform.localScale = Vector3.Lerp( StaticDefinition.Vector3Zero, StaticDefinition.Vector3One, timer );

        // Clamp01 makes timer land exactly on 1, so this equality check does end the growth.
        if (timer == 1f) isDone = true;
    }

    private bool isDone;
    private float timer;
}
