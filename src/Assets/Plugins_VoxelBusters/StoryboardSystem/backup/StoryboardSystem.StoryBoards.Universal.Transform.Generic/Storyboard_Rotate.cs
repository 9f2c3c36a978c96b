/*
 * Rotates the transform by setting local Euler angles from ValueScale times the Transformation's
 * evaluated progress. Prepate captures the starting local Euler angles after the base class is
 * prepared. The attribute class copies those same angles from a master object.
 */
using System;
using UnityEngine;
using StoryboardSystem.Common;

namespace StoryboardSystem.Storyboards.Transform
{
    /// <summary>
    /// Simple rotation of transform local 0...360
    /// You can scale it !
    /// </summary>
    [Serializable]
    [StoryboardUpdateType(en_StoryboardUpdateType.LateUpdate)]
    public class Storyboard_Rotate: Storyboard_Transform
    {

        [Storyboard_StartValue_Transform_Rotate]
        public Storyboard_StartValue<Vector3> StartValue = new Storyboard_StartValue<Vector3>();

        public Vector3 m_StartValue { get; private set; }

        public Storyboard_Rotate()
        {

        }

        public override void Prepate(PolyPropertiesCollection t_Properties, GameObject t_Master)
        {
            StartValue = t_Properties.Get<Storyboard_StartValue<Vector3>>("StartValue", StartValue);
            base.Prepate(t_Properties, t_Master);
            m_StartValue = StartValue.InitValue(() => this.Transform.localEulerAngles);
        }

        public override void Process(object t_Object, float t_f_Percent, float t_f_LastPercent)
        {
            if(Continuous)
            {
                // Continuous mode applies only the change V − L to the current angles. The angles
                // are read back from the quaternion, so they may be a different but equivalent
                // triple, and the delta is added to those values.
                float V = (float)Transformation.Evaluate(t_f_Percent);
                float L = (float)Transformation.Evaluate(t_f_LastPercent);
                V -= L;


                this.Transform.localRotation = Quaternion.Euler(this.Transform.localRotation.eulerAngles.x + ValueScale.x * V,
                   this.Transform.localRotation.eulerAngles.y + ValueScale.y * V, this.Transform.localRotation.eulerAngles.z + ValueScale.z * V);
            }
            else
            {
                float V = (float)Transformation.Evaluate(t_f_Percent);
                // Absolute mode: with ValueScale (0,360,0) and an evaluated 0.5, the Y angle
                // becomes start.y + 180.
                this.Transform.localRotation = Quaternion.Euler(m_StartValue.x + ValueScale.x * V, m_StartValue.y + ValueScale.y * V, m_StartValue.z + ValueScale.z * V);
            }
        }
    }

    public class Storyboard_StartValue_Transform_Rotate: Storyboard_StartValue_Attribute
    {
        /// <summary>
        /// Copy value
        /// </summary>
        public Storyboard_StartValue_Transform_Rotate()
        {
        }

        /// <summary>
        /// Returned value - will be copied ! (don't use references values if value can change !
        /// </summary>
        public override object CopyValue(GameObject t_Master)
        {
            // Vector3 is a struct, so the returned angles are a snapshot that later rotation
            // doesn't change.
            return t_Master.transform.localEulerAngles;
        }
    }
}
