/*
 * Fades a SpriteRenderer's color from a start color toward TargetColor as a storyboard advances.
 * Prepate must run first: it reads overrides from the property collection, finds the renderer on
 * the master object, refreshes the easing and fixes the start color. Process then eases the
 * percent and blends each channel separately, with ValueScale weighting how far each channel
 * moves. The attribute class supplies the renderer's current color, or white when there is no
 * renderer.
 */
using System;
using StoryboardSystem.Common;
using StoryboardSystem.Storyboards.Transform;
using UnityEngine;
using VoxelBusters.RuntimeSerialization;

namespace StoryboardSystem.Storyboards.Gfx
{
    [Serializable]
    [StoryboardUpdateTypeAttribute(en_StoryboardUpdateType.LateUpdate)]
    public class Storyboard_Color : Storyboard
    {
        /// <summary>
        /// Tracker of the start color
        /// </summary>
        public Color m_StartValue { get; private set; }
        public SpriteRenderer Renderer { get; private set; }
        public Color TargetColor = Color.black;
        [Storyboard_ValueTransformationEditor]
        public Storyboard_ValueTransformation Transformation = new Storyboard_ValueTransformation();
        public Vector4 ValueScale = new Vector4(1, 1, 1, 1);
        [Storyboard_StartValue_SpriteRenderer_Color]
        public Storyboard_StartValue<Color> StartValue = new Storyboard_StartValue<Color>();

        public Storyboard_Color()
        {
        }

        public override void Clear()
        {
            Renderer = null;
            base.Clear();
        }

        public override void Prepate(PolyPropertiesCollection t_Properties, GameObject t_Master)
        {
            // Each property falls back to the current field value when the collection has no entry
            // with that name.
            StartValue = t_Properties.Get<Storyboard_StartValue<Color>>("StartValue", StartValue);
            TargetColor = t_Properties.Get<Color>("TargetColor", TargetColor);
            Transformation = t_Properties.Get<Storyboard_ValueTransformation>("Transformation", Transformation);
            ValueScale = t_Properties.Get<Vector4>("ValueScale", ValueScale);
            Renderer = t_Master.GetComponent<SpriteRenderer>();
            // Refreshed before any Process call so a Custom curve has its time span.
            Transformation.Refresh();
            // When StartValue is not constant, the renderer's color at preparation time becomes
            // the start, so later color changes do not shift it.
            m_StartValue = StartValue.InitValue(() => { return Renderer.color; });
            base.Prepate(t_Properties, t_Master);
        }

        public override void Process(object t_Object, float t_f_Percent, float t_LastPercent)
        {
            float t_f_Value = (float)Transformation.Evaluate(t_f_Percent);
            // Each channel is start*(1-v*s)+target*v*s: with start red 1, target red 0, v 0.5 and
            // scale x 1, red becomes 0.5; a scale of 0 keeps that channel at its start.
            Renderer.color = new Color(m_StartValue.r * (1.0f - t_f_Value * ValueScale.x) + TargetColor.r * t_f_Value * ValueScale.x, m_StartValue.g * (1.0f - t_f_Value * ValueScale.y) + TargetColor.g * t_f_Value * ValueScale.y, m_StartValue.b * (1.0f - t_f_Value * ValueScale.z) + TargetColor.b * t_f_Value * ValueScale.z, m_StartValue.a * (1.0f - t_f_Value * ValueScale.w) + TargetColor.a * t_f_Value * ValueScale.w);
        }
    }
}

namespace StoryboardSystem.Storyboards.Gfx
{
    public class Storyboard_StartValue_SpriteRenderer_Color : Transform.Storyboard_StartValue_Attribute
    {
        public Storyboard_StartValue_SpriteRenderer_Color()
        {
        }

        public override object CopyValue(GameObject t_Master)
        {
            SpriteRenderer t_SpriteRenderer = t_Master.GetComponent<SpriteRenderer>();
            return t_SpriteRenderer == null ? Color.white : t_SpriteRenderer.color;
        }
    }

}
