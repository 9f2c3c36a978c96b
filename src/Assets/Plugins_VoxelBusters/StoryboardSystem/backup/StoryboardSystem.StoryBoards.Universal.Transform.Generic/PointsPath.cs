using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpineVisual
{
    /// <summary>
    /// A path through the positions of a list of objects, walked at an even speed from the first to the last.
    /// </summary>
    [Serializable]
    public class PointsPath : IEnumerable<GameObject>
    {
        public List<GameObject> Points = new List<GameObject>();

        //Distance from the first point to each point, along the path
        [NonSerialized]
        float[] m_Distances = new float[0];

        /// <summary>
        /// Measures the path again; call it when the points have moved.
        /// </summary>
        public void RecreateTrack()
        {
            m_Distances = new float[Points.Count];
            for(int i = 1; i < Points.Count; i++)
            {
                m_Distances[i] = m_Distances[i - 1] + (Points[i].transform.position - Points[i - 1].transform.position).magnitude;
            }
        }

        /// <summary>
        /// Position at the given part of the path's length : 0 is the first point, 1 the last.
        /// </summary>
        public Vector3 GetPosition(float t_f_Percent)
        {
            if(Points.Count == 0)
            {
                return Vector3.zero;
            }

            if(m_Distances.Length != Points.Count)
            {
                RecreateTrack();
            }

            float l_Distance = Mathf.Clamp01(t_f_Percent) * m_Distances[m_Distances.Length - 1];
            for(int i = 1; i < Points.Count; i++)
            {
                if(l_Distance <= m_Distances[i])
                {
                    float l_Length = m_Distances[i] - m_Distances[i - 1];
                    float l_Part = l_Length == 0 ? 1f : (l_Distance - m_Distances[i - 1]) / l_Length;
                    return Vector3.Lerp(Points[i - 1].transform.position, Points[i].transform.position, l_Part);
                }
            }

            return Points[Points.Count - 1].transform.position;
        }

        public IEnumerator<GameObject> GetEnumerator()
        {
            return Points.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
