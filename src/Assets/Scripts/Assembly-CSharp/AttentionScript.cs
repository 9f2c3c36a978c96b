/*
 * Loops an attention wobble on this transform. It runs in four steps of MAX_TIME seconds each:
 * sway right and back, then sway left and back. During each sway the object dips down, shrinks to
 * 90% and tilts 8 degrees. Start records the rest pose, derives the extreme poses from it and
 * starts running. Stop snaps back to the rest pose and resets the cycle, so a later Run begins
 * again from step 0.
 */
using UnityEngine;

public class AttentionScript : MonoBehaviour
{
    /// <summary>
    /// This is the length of one step in seconds, so a full cycle of four steps takes 7.2 seconds.
    /// </summary>
    const float MAX_TIME = 1.8f;

    int currentAnimStep;

    Vector3 initialPosition;
    Vector3 initialScale;
    Vector3 initialRotation;

    bool isRunning;
    float currTime;

    Vector3 posLeft;
    Vector3 posRight;

    Vector3 scaleSmall;

    Vector3 rotationLeft;
    Vector3 rotationRight;

    void Start()
    {
        initialPosition = transform.localPosition;
        initialScale = transform.localScale;
        // Rotation is stored and reapplied through transform.rotation, which is world space, while
        // position and scale are local.
        initialRotation = transform.rotation.eulerAngles;

        posLeft = initialPosition + new Vector3(-0.05f, -0.03f, 0);
        posRight = initialPosition + new Vector3(0.05f, -0.03f, 0);

        // Only X and Y shrink to 90%; Z keeps its initial value.
        scaleSmall = new Vector3(initialScale.x * 0.9f, initialScale.y * 0.9f, initialScale.z);

        rotationLeft = new Vector3(initialRotation.x, initialRotation.y, initialRotation.z + 8);
        rotationRight = new Vector3(initialRotation.x, initialRotation.y, initialRotation.z - 8);

        // The wobble starts on its own without a Run call.
        isRunning = true;
    }

    public void Run()
    {
        if (!isRunning)
        {
            isRunning = true;
        }
    }

    public void Stop()
    {
        // Stop only acts while running, so a second Stop does not touch the transform again.
        if (isRunning)
        {
            isRunning = false;
            transform.localPosition = initialPosition;
            transform.localScale = initialScale;
            transform.rotation = Quaternion.Euler(initialRotation);

            currentAnimStep = 0;
            currTime = 0;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (isRunning)
        {
            currTime += Time.deltaTime;
            // Subtracting MAX_TIME instead of zeroing carries the overshoot into the next step.
            // For example, a currTime of 1.85 becomes 0.05.
            if (currTime >= MAX_TIME)
            {
                currTime -= MAX_TIME;
                currentAnimStep++;
                // Steps run from 0 to 3 and then wrap back to 0.
                if (currentAnimStep > 3)
                {
                    currentAnimStep = 0;
                }
            }

            switch (currentAnimStep)
            {
                case 0:
                    // Even steps move from rest to an extreme with EaseOut, and odd steps return
                    // from that extreme with EaseIn.
                    transform.localPosition = EaseOut(initialPosition, posRight);
                    transform.localScale = EaseOut(initialScale, scaleSmall);
                    transform.rotation = Quaternion.Euler(EaseOut(initialRotation, rotationRight));
                    break;
                case 1:
                    transform.localPosition = EaseIn(posRight, initialPosition);
                    transform.localScale = EaseIn(scaleSmall, initialScale);
                    transform.rotation = Quaternion.Euler(EaseIn(rotationRight, initialRotation));
                    break;
                case 2:
                    transform.localPosition = EaseOut(initialPosition, posLeft);
                    transform.localScale = EaseOut(initialScale, scaleSmall);
                    transform.rotation = Quaternion.Euler(EaseOut(initialRotation, rotationLeft));
                    break;
                case 3:
                    transform.localPosition = EaseIn(posLeft, initialPosition);
                    transform.localScale = EaseIn(scaleSmall, initialScale);
                    transform.rotation = Quaternion.Euler(EaseIn(rotationLeft, initialRotation));
                    break;
            }
        }
    }

    /// <summary>
    /// Each component is eased on its own with SpecialMath.EasingQuadOut over MAX_TIME, passing
    /// start a and change b - a at the current currTime. EaseIn below does the same with
    /// EasingQuadIn.
    /// </summary>
    Vector3 EaseOut(Vector3 a, Vector3 b)
    {
        var newPosition = StaticDefinition.Vector3Zero;
        newPosition.x = SpecialMath.EasingQuadOut(currTime, a.x, b.x - a.x, MAX_TIME);
        newPosition.y = SpecialMath.EasingQuadOut(currTime, a.y, b.y - a.y, MAX_TIME);
        newPosition.z = SpecialMath.EasingQuadOut(currTime, a.z, b.z - a.z, MAX_TIME);
        return newPosition;
    }

    Vector3 EaseIn(Vector3 a, Vector3 b)
    {
        var newPosition = StaticDefinition.Vector3Zero;
        newPosition.x = SpecialMath.EasingQuadIn(currTime, a.x, b.x - a.x, MAX_TIME);
        newPosition.y = SpecialMath.EasingQuadIn(currTime, a.y, b.y - a.y, MAX_TIME);
        newPosition.z = SpecialMath.EasingQuadIn(currTime, a.z, b.z - a.z, MAX_TIME);
        return newPosition;
    }
}
