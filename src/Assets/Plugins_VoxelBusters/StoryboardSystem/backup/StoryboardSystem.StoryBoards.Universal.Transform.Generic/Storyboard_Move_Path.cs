/*
 * Moves the transform along a PointsPath sampled at the Transformation's evaluated progress,
 * adding the sampled path positions to the start position captured by the base Move class.
 * DrawDebug shows the path's points and the sampled curve.
 */
using System;
using System.Linq;
using UnityEngine;
using SpineVisual;

namespace StoryboardSystem.Storyboards.Transform
{
    [Serializable]
    [StoryboardUpdateType(en_StoryboardUpdateType.LateUpdate)]
    public class Storyboard_Move_Path: Storyboard_Move
    {
        [Storyboard_PointsPath]
        public PointsPath Path = new PointsPath();

        public Storyboard_Move_Path()
        { }

        public override void Prepate(PolyPropertiesCollection t_Properties, GameObject t_Master)
        {
            // The path is read from the properties and its track rebuilt before base.Prepate, so
            // Process samples the current points.
            Path = t_Properties.Get<PointsPath>("Path", Path);
            Path.RecreateTrack();

            base.Prepate(t_Properties, t_Master);
        }

        public override void Process(object t_Object, float t_f_Percent, float t_f_LastPercent)
        {
            if(this.Continuous)
            {
                // Continuous mode adds the scaled difference between the path positions at this
                // percent and at the last one.
                Vector3 D = Path.GetPosition((float)Transformation.Evaluate(t_f_Percent)) - Path.GetPosition((float)Transformation.Evaluate(t_f_LastPercent));
                this.Transform.localPosition = new Vector3(this.Transform.localPosition.x + ValueScale.x * D.x,
                   this.Transform.localPosition.y + ValueScale.y * D.y, this.Transform.localPosition.z + ValueScale.z * D.z);
            }
            else
            {
                float V = (float)Transformation.Evaluate(t_f_Percent);
                Vector3 NewPos = Path.GetPosition(V);
                // V is forced to 1 here, so the path position is scaled per axis by ValueScale
                // alone before being added to the start.
                V = 1f;
                this.Transform.localPosition = new Vector3(m_StartValue.x + (NewPos.x * ValueScale.x * V), 
                    m_StartValue.y + (NewPos.y * ValueScale.y * V), m_StartValue.z + (NewPos.z * ValueScale.z * V));
            }
        }

        public override void DrawDebug(PolyPropertiesCollection t_Properties, GameObject t_Master)
        {
            // A local copy taken from the properties is rebuilt here, so the gizmo follows edited
            // properties. An empty path returns before base.DrawDebug runs.
            PointsPath Path = t_Properties.Get<PointsPath>("Path", this.Path);
            Path.RecreateTrack();

            if(Path.Count() == 0)
            {
                return;
            }

            foreach(GameObject G in Path)
            {
                Gizmos.DrawWireSphere(G.transform.position + m_StartValue, 0.5f);
            }

            Vector3 StartPos = Path.First().transform.position + m_StartValue;
            // Steps of 0.005 sample about 200 segments, each joined to the previous sampled point.
            for(float i = 0.005f; i <=1 ; i+= 0.005f)
            {
                Vector3 CurPos = Path.GetPosition(i) + m_StartValue;
                Gizmos.DrawLine(StartPos, CurPos);
                StartPos = CurPos;
            }

            base.DrawDebug(t_Properties, t_Master);
        }
    }

    public class Storyboard_PointsPathAttribute: Attribute
    {
        public Storyboard_PointsPathAttribute()
        {
        }
    }
}
