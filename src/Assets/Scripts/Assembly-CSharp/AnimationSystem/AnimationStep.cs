/*
 * Runs unit animation as a queue of steps, advancing only the step at the front.
 * AnimationSystemHelper.Update is called once per frame. It updates the front step and dequeues it
 * once it reports IsFinished. A finished walk can also set the unit's facing direction. The unit's
 * state is then set to Move while a walk step leads the queue, otherwise Idle. The step types are
 * a timed walk between two points, a wait for a duration, and a one-shot delegate call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AnimationSystem
{
    public abstract class AnimationStep
    {
        public abstract void Update();
        public abstract bool IsFinished
        {
            get;
        }
    }

    public class AnimationStepWalk : AnimationStep
    {
        const float MOV_SPEED = 3.0f;
        GameObject target;
        float posZ;
        Vector2 startPos;
        Vector2 endPos;
        float progress;

        public float DurationInSec
        {
            get;
            private set;
        }

        public AUnitsAnimation.Direction? EndDirection
        {
            get;
            private set;
        }

        public AnimationStepWalk(GameObject target, float posZ, Vector2 startPos, Vector2 endPos, AUnitsAnimation.Direction? endDirection = null)
        {
            this.target = target;
            this.posZ = posZ;
            this.startPos = startPos;
            this.endPos = endPos;
            this.progress = 0.0f;
            this.EndDirection = endDirection;
            // Duration is distance divided by 3 units per second. For example, a walk of distance
            // 6 takes 2 seconds.
            this.DurationInSec = SpecialMath.Distance(startPos, endPos) / MOV_SPEED;

            // The target is made visible as soon as the step is built, even though it only starts
            // moving once it reaches the front of the queue.
            this.target.SetActive(true);
        }

        public override void Update()
        {
            // Progress is the fraction of the duration elapsed. With a duration of 2 s and a frame
            // of 0.5 s, it grows by 0.25 per frame. It is clamped to exactly 1, which lets
            // IsFinished use an exact comparison.
            progress += Time.deltaTime / DurationInSec;
            if (progress > 1)
            {
                progress = 1;
            }

            var newPos = StaticDefinition.Vector3Zero;
            newPos.x = Mathf.Lerp(startPos.x, endPos.x, progress);
            newPos.y = Mathf.Lerp(startPos.y, endPos.y, progress);
            // The z coordinate stays fixed at posZ; only x and y are interpolated.
            newPos.z = posZ;

            target.transform.localPosition = newPos;
        }

        public override bool IsFinished
        {
            get
            {
                return progress == 1;
            }
        }
    }

    public class AnimationStepWait : AnimationStep
    {
        float timeLeft;

        public AnimationStepWait(float durationInSeconds)
        {
            timeLeft = durationInSeconds;
        }

        public override void Update()
        {
            // Any leftover time past zero is discarded, not carried into the next step.
            timeLeft -= Time.deltaTime;
        }

        public override bool IsFinished
        {
            get
            {
                return timeLeft <= 0;
            }
        }
    }

    public class AnimationStepExecute : AnimationStep
    {
        SimpleDelegate simpleDelegate;

        public AnimationStepExecute(SimpleDelegate simpleDelegate)
        {
            this.simpleDelegate = simpleDelegate;
        }

        public override void Update()
        {
            // The delegate runs on the first Update only. Clearing it makes IsFinished true in
            // that same call, so the helper dequeues the step in the frame it ran.
            if(simpleDelegate != null)
            {
                simpleDelegate();
                simpleDelegate = null;
            }
        }

        public override bool IsFinished
        {
            get
            {
                return simpleDelegate == null;
            }
        }
    }

	public class AnimationSystemHelper
	{
        /// <summary>
        /// Advances at most one step per call. A step finished in this call is removed, and the
        /// next step first updates on the following call.
        /// </summary>
        public static void Update(Queue<AnimationStep> stepCollection, UnitsAnimation uAnim)
        {
            if (stepCollection.Count > 0)
            {
                var step = stepCollection.Peek();
                step.Update();
                if (step.IsFinished)
                {
                    if (step is AnimationStepWalk)
                    {
                        if ((step as AnimationStepWalk).EndDirection != null && uAnim != null)
                        {
                            // The end direction is applied only after the walk completes, so the
                            // unit turns on arrival.
                            uAnim.CurrentAnimationDirection = ((AnimationStepWalk)step).EndDirection.Value;
                        }
                    }
                    stepCollection.Dequeue();
                }
            }

            if (uAnim != null)
            {
                // This is evaluated after any dequeue, so the state reflects the step that will
                // run next. A null uAnim still lets the queue advance.
                uAnim.CurrentAnimationState = stepCollection.Count > 0 && stepCollection.Peek() is AnimationSystem.AnimationStepWalk ? AUnitsAnimation.State.Move : AUnitsAnimation.State.Idle;
                uAnim.Animate();
            }

        }
	}
}
