/*
 * Moves the transform in a straight line along ValueScale, scaled by the Transformation's
 * evaluated progress, from the position the base Move class captures in Prepate.
 */
using System;
using StoryboardSystem;
using UnityEngine;

namespace StoryboardSystem.Storyboards.Transform
{
    [Serializable]
    [StoryboardUpdateType(en_StoryboardUpdateType.LateUpdate)]
    public class Storyboard_Move_Linear: Storyboard_Move
    {
        public Storyboard_Move_Linear()
        {

        }

        /// <summary>
        /// Processor for position
        /// </summary>
        public override void Process(object t_Object, float t_f_Percent, float t_f_LastPercent)
        {
            //new,old
            if(this.Continuous)
            {
                // Continuous mode adds only the change since the last percent, so the transform
                // moves relative to wherever it is now.
                float V = (float)(Transformation.Evaluate(t_f_Percent) - Transformation.Evaluate(t_f_LastPercent));
                this.Transform.localPosition = new Vector3(this.Transform.localPosition.x + ValueScale.x * V,
                   this.Transform.localPosition.y + ValueScale.y * V, this.Transform.localPosition.z + ValueScale.z * V);
            }
            else
            {
                // Absolute mode: with ValueScale (0,5,0) and an evaluated 0.4, the position
                // becomes start + (0,2,0).
                float V = (float)Transformation.Evaluate(t_f_Percent);
                this.Transform.localPosition = new Vector3(m_StartValue.x + ValueScale.x * V, m_StartValue.y + ValueScale.y * V, m_StartValue.z + ValueScale.z *V);
            }
        }

        public override void DrawDebug(PolyPropertiesCollection t_Properties, GameObject t_Master)
        {
            // Draws the whole movement, from the captured start to start + ValueScale·TargetValue.
            Gizmos.DrawLine(m_StartValue, m_StartValue + (ValueScale * Transformation.TargetValue));
            base.DrawDebug(t_Properties, t_Master);
        }
    }
}
