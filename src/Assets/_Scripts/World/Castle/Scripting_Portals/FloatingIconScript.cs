/*
 * Animates this object's local position and scale from Run, then destroys it after the duration.
 * Run gathers the SpriteRenderers on the direct children, and Update fades them in the last half
 * second.
 */
using UnityEngine;
using System.Collections.Generic;

public class FloatingIconScript : MonoBehaviour
{
    private List<SpriteRenderer> renderers;

    private Vector2 initialPos;
    private Vector2 changePos;
    private float timer;
    private float duration;

    private Transform _transform;

    public void Run(float duration, float initX, float initY, float changePosX, float changePosY, float posZ)
    {
        _transform = transform;
        // Scale starts at zero so the icon grows in from nothing.
        _transform.localScale = new Vector3(0f, 0f, 1f);
        _transform.localPosition = new Vector3(initX, initY, posZ);
        timer = 0;
        this.duration = duration;

        initialPos = new Vector2(initX, initY);
        changePos = new Vector2(changePosX, changePosY);

        renderers = new List<SpriteRenderer>();

        Destroy(gameObject, duration);

        // Only direct children are scanned, and children without a SpriteRenderer are skipped.
        foreach(Transform child in _transform)
        {
            SpriteRenderer r = child.gameObject.GetComponent<SpriteRenderer>();
            if (r != null)
            {
                renderers.Add(r);
            }
        }
    }

    // Update is called once per frame
    private void Update()
    {
        timer += Time.deltaTime;
        if (timer > duration)
            timer = duration;

        float scale = 1f;
        float trans = 1f;
        // Growing and fading are exclusive branches. With a duration under 0.75 s, fading starts
        // only once the first 0.25 s have passed.
        if (timer < 0.25f)
            scale = Mathf.Lerp(0f, 1f, timer / 0.25f);
        else if (duration - timer < 0.5f)
        {
            // Example with duration 3: at timer 2.75 the alpha is 0.25/0.5 = 0.5, and the tint
            // stays white.
            trans = Mathf.Lerp(0, 1, (duration - timer) / 0.5f);
            Color c = new Color(1f, 1f, 1f, trans);
            foreach (SpriteRenderer r in renderers)
            {
                r.color = c;
            }
        }
        _transform.localScale = new Vector3(scale, scale, 1f);
        // x moves linearly, and y is eased by SpecialMath.EasingQuadOut, both in local space while
        // keeping the local z.
        _transform.localPosition = new Vector3(Mathf.Lerp(initialPos.x, initialPos.x + changePos.x, timer / duration),
            SpecialMath.EasingQuadOut(timer, initialPos.y, changePos.y, duration),
            _transform.localPosition.z);
    }
}
