using System;
using UnityEngine;
using StoryboardSystem.Common;

namespace StoryboardSystem.Storyboards.Transform
{
    /// <summary>
    /// Move storyboard base class - with support of start values !
    /// </summary>
    [Serializable]
    [StoryboardUpdateType(en_StoryboardUpdateType.LateUpdate)]
    public abstract class Storyboard_Move: Storyboard_Transform
    {

        [Storyboard_StartValue_Transform_Move]
        public Storyboard_StartValue<Vector3> StartValue = new Storyboard_StartValue<Vector3>();

        /// <summary>
        /// [Using only for new passed value !] Start value of transform to which target is added after percent !
        /// </summary>
        public Vector3 m_StartValue { get; private set; }

        protected Storyboard_Move()
        { }



        public override void Prepate(PolyPropertiesCollection t_Properties, GameObject t_Master)
        {
            StartValue = t_Properties.Get<Storyboard_StartValue<Vector3>>("StartValue", this.StartValue);
            base.Prepate(t_Properties, t_Master);
            m_StartValue = StartValue.InitValue(() => this.Transform.localPosition);
        }      
    }

    /// <summary>
    /// Copy value
    /// </summary>
    public class Storyboard_StartValue_Transform_Move: Storyboard_StartValue_Attribute
    {
        public Storyboard_StartValue_Transform_Move()
        {
        }

        /// <summary>
        /// Returned value - will be copied ! (don't use references values if value can change !
        /// </summary>
        public override object CopyValue(GameObject t_Master)
        {
            return t_Master.transform.localPosition;
        }
    }
}
