/*
 * Moves the transform's local X and Y along an ellipse whose angle is Alpha times the
 * Transformation's evaluated progress. Prepate loads the shape before the base Move class captures
 * the start position. Process then either sets an absolute point on the ellipse or adds the change
 * since the last call.
 */
using UnityEngine;

namespace StoryboardSystem.Storyboards.Transform
{
    public class Storyboard_Move_Elliptical: Storyboard_Move
    {

        public Vector2 Center = new Vector2(0, 0);
        /// <summary>
        /// Axes X/Y
        /// </summary>
        public Vector2 Axes = new Vector2(2, 2);
        /// <summary>
        /// Duration 1, Speed X
        /// </summary>
        public float Alpha = Mathf.PI * 2;

        public Storyboard_Move_Elliptical()
        {
        }

        public override void Prepate(PolyPropertiesCollection t_Properties, GameObject t_Master)
        {
            // Each value comes from the properties and falls back to the current field, so a
            // missing key keeps the defaults: Alpha 2π, Center (0,0) and Axes (2,2).
            Alpha = t_Properties.Get<float>("Alpha", this.Alpha);
            Center = t_Properties.Get<Vector2>("Center", this.Center);
            Axes = t_Properties.Get<Vector2>("Axes", this.Axes);
            base.Prepate(t_Properties, t_Master);
        }

        public override void Process(object t_Object, float t_f_Percent, float t_f_LastPercent)
        {
            if(this.Continuous)
            {
                //Not tested - moves by the change of cos + sin since the last frame;
                float Angle = Alpha * (float)Transformation.Evaluate(t_f_Percent);
                float LastAngle = Alpha * (float)Transformation.Evaluate(t_f_LastPercent);
                this.Transform.localPosition = new Vector3(this.Transform.localPosition.x + ValueScale.x * Axes.x * (Mathf.Cos(Angle) - Mathf.Cos(LastAngle)),
                   this.Transform.localPosition.y + ValueScale.y * Axes.y * (Mathf.Sin(Angle) - Mathf.Sin(LastAngle)), this.Transform.localPosition.z);
            }
            else
            {
                //Before updated the Storyboard_Move_Linear
                float Angle = Alpha * (float)Transformation.Evaluate(t_f_Percent);
                // At angle 0 this gives start + Center + (ValueScale.x·Axes.x, 0). With Alpha 2π
                // and an evaluated 0.25, the angle is π/2 and the point is start + Center + (0,
                // ValueScale.y·Axes.y). Z stays at the start value.
                this.Transform.localPosition = new Vector3(m_StartValue.x + Center.x + ValueScale.x * Axes.x * Mathf.Cos(Angle), 
                   m_StartValue.y + Center.y + ValueScale.y * Axes.y * Mathf.Sin(Angle), m_StartValue.z);
            }
        }
    }
}
