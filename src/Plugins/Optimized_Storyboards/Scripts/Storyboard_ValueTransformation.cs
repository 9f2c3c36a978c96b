/*
 * Turns a progress percent into an eased factor for a storyboard to blend with. Evaluate picks a
 * curve by EasingType: named types pass the percent to SpecialMath with fixed arguments 0, 1 and
 * 1, and Custom samples CustomCurve. Refresh must run before Evaluate with a Custom type, because
 * it sets the curve's time span, which otherwise stays 0 and makes every sample read the curve at
 * time 0.
 */
using VoxelBusters.RuntimeSerialization;
using System;
using System.Linq;
using UnityEngine;

namespace StoryboardSystem
{
    [Serializable]
    [RuntimeSerializable(true)]
    /// <summary>
    /// Used to define how some value should be transformed over time
    /// </summary>
    public class Storyboard_ValueTransformation
    {
        public const char ValueSeparator = '|';

        public en_EasingTypes EasingType;
        public float TargetValue = 1.0f;
        /// <summary>
        /// Time from the first key to the last key of CustomCurve, set only by Refresh.
        /// </summary>
        public float CustomCurveTime { get; private set; }
        public AnimationCurve CustomCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        public Storyboard_ValueTransformation()
        {

        }

        public double Evaluate(float t_f_Percent)
        {
            switch (EasingType)
            {
                case en_EasingTypes.Lerp:
                    {
                        return SpecialMath.EasingLerp(t_f_Percent, 0f, 1f, 1f);
                    }

                case en_EasingTypes.Custom:
                    {
                        // Scales the percent onto the curve's span: keys at time 0 and 2 with
                        // percent 0.5 sample time 1.
                        return CustomCurve.Evaluate(t_f_Percent * CustomCurveTime);
                    }
                case en_EasingTypes.BounceIn:
                    {
                        return SpecialMath.EasingBounceIn(t_f_Percent, 0f, 1f, 1f);
                    }
                case en_EasingTypes.BounceOut:
                    {
                        return SpecialMath.EasingBounceOut(t_f_Percent, 0f, 1f, 1f);
                    }
                case en_EasingTypes.QuadIn:
                    {
                        return SpecialMath.EasingQuadIn(t_f_Percent, 0f, 1f, 1f);
                    }
                case en_EasingTypes.QuadOut:
                    {
                        return SpecialMath.EasingQuadOut(t_f_Percent, 0f, 1f, 1f);
                    }
                case en_EasingTypes.ShakeDescending:
                    {
                        return SpecialMath.EasingShakeDescending(t_f_Percent, 0f, 1f, 1f);
                    }
                case en_EasingTypes.ShakeSingle:
                    {
                        return SpecialMath.EasingShakeSingle(t_f_Percent, 0f, 1f, 1f);
                    }
                default:
                    {
                        // Any easing type without a case here throws instead of returning a
                        // factor.
                        throw new NotImplementedException("[ValueTransformation] : GetValue where EasingType is : " + EasingType.ToString());
                    }
            }
        }

        public void Refresh()
        {
            if (CustomCurve == null)
            {
                CustomCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            }
            else
            {
                // A curve with no keys gets a span of 0, so Custom samples it only at time 0.
                CustomCurveTime = CustomCurve.length == 0 ? 0 : CustomCurve.keys.Last().time - CustomCurve.keys.First().time;
            }
        }
    }
}
