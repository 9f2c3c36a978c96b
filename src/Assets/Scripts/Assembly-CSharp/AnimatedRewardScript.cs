/*
 * Plays a pop-in, hold, pop-out animation on the local X scale and destroys the object afterwards.
 * Run splits the duration into three equal segments, flattens X to 0 and schedules destruction.
 * Update then advances through the segments one by one.
 */
using UnityEngine;

public class AnimatedRewardScript : MonoBehaviour
{
    bool isRunning;

    float segmentDuration;
    float timer;
    int segment;

    Vector3 initialScale;

    public void Run(float duration = 3)
    {
        // With the default of 3, each segment lasts 1 second.
        segmentDuration = duration / 3;
        timer = 0;
        isRunning = true;
        initialScale = gameObject.transform.localScale;
        gameObject.transform.localScale = new Vector3(0, initialScale.y, initialScale.z);

        // Destruction is scheduled after the full duration, regardless of which segment Update has
        // reached.
        Destroy(gameObject, duration);
    }

    // Update is called once per frame
    void Update()
    {
        if (isRunning)
        {
            timer += Time.deltaTime;
            // Run does not reset segment, so a second Run starts from wherever the previous one
            // stopped.
            switch (segment)
            {
                case 0:
                    if (timer >= segmentDuration)
                    {
                        // The timer is clamped to the segment end so the last eased width lands
                        // exactly on initialScale.x.
                        timer = segmentDuration;
                        segment++;
                    }
                    var newX = SpecialMath.EasingBounceOut(timer, 0, initialScale.x, segmentDuration);
                    gameObject.transform.localScale = new Vector3(newX, initialScale.y, initialScale.z);
                    break;
                case 1:
                    timer = 0; // not more than one frame wait
                    segment++;
                    break;
                case 2:
                    if (timer >= segmentDuration)
                    {
                        // Segment 2 holds full width for one segmentDuration.
                        timer = 0;
                        segment++;
                    }
                    break;
                case 3:
                    if (timer >= segmentDuration)
                    {
                        timer = segmentDuration;
                        segment++;
                    }
                    // This eases from initialScale.x by -initialScale.x, ending at width 0. At
                    // segment 4 no case matches, so the object stays flat until Destroy fires.
                    var shrinkX = SpecialMath.EasingBounceOut(timer, initialScale.x, -initialScale.x, segmentDuration);
                    gameObject.transform.localScale = new Vector3(shrinkX, initialScale.y, initialScale.z);
                    break;
            }
            
        }
    }
}
