using System;
using System.Collections.Generic;
using UnityEngine;

namespace StoryboardSystem.Storyboards.System
{
    [Serializable]
    [StoryboardUpdateType(en_StoryboardUpdateType.LateUpdate)]
    [HideInspectorDerived("MinimumDeltaMS", "DisableBehaviour", "StartDelaySec", "Speed")]
    public class Storyboard_Empty: Storyboard
    {
        public Storyboard_Empty()
        {
            
        }

        public override void Process(object t_Object, float t_Percent, float t_LastPercent)
        {

        }
    }

    /// <summary>
    /// Multi storyboard that will start multiple Storyboards if relative ones are done - chaining !
    /// </summary>
    [HideInspectorDerived("MinimumDeltaMS", "DurationMS", "DebugDraw", "Speed", "DisableBehaviour", "StartDelaySec")]
    public class Storyboard_Multi: Storyboard
    {
        public StoryboardDefinition[] Storyboards = new StoryboardDefinition[0];

        /// <summary>
        /// Prepared Storyboards
        /// </summary>
        List<Storyboard> StoryboardsInstances = new List<Storyboard>();

        public Storyboard_Multi()
        {

        }

        public override void Clear()
        {
            StoryboardsInstances.ForEach(q => { q.Clear(); });
            base.Clear();
        }

        public override void ResetValues(bool t_bl_ResetRepeats = false)
        {
            foreach(Storyboard SI in StoryboardsInstances)
            {
                SI.ResetValues();
            }

            base.ResetValues(t_bl_ResetRepeats);
        }

        protected override void OnEndDuration()
        {
            base.OnEndDuration();
        }

        public double StoryboardsDurationMS { get; private set; }

        public override void Prepate(PolyPropertiesCollection t_Properties, GameObject t_Master)
        {
            Storyboards = t_Properties.Get<StoryboardDefinition[]>("Storyboards", new StoryboardDefinition[0]);//Support to change it while updating !
            StoryboardsDurationMS = 0;

            for(int i = 0; i < Storyboards.Length; i++)
            {
                StoryboardDefinition SBD = Storyboards[i];
                Storyboard t_SI = SBD.CreateInstance(t_Master, true);
                StoryboardsInstances.Add(t_SI);
                StoryboardsDurationMS += t_SI.DurationMS + t_SI.StartDelaySec * 1000;
            }

            base.Prepate(t_Properties, t_Master);

            DurationMS = StoryboardsDurationMS;
        }

        public override void DrawDebug(PolyPropertiesCollection t_Properties, GameObject t_Master)
        {
            foreach(Storyboard SI in StoryboardsInstances)
            {
                SI.DrawDebug(t_Properties, t_Master);
            }

            base.DrawDebug(t_Properties, t_Master);
        }

        public override void Process(object t_Object, float t_f_Percent, float t_f_LastPercent)
        {
           
        }
    }

    /// <summary>
    /// One tick functions - only activated old / new position !
    /// Meaning - storyboard will be called once at the end / after State - Start (or revesre End/Start)
    /// </summary>
    [Serializable]
    [StoryboardUpdateType(en_StoryboardUpdateType.LateUpdate)]
    [HideInspectorDerived("MinimumDeltaMS", "Speed", "DurationMS")]
    public abstract class Storyboard_OneTick: Storyboard
    {
        public Storyboard_OneTick()
        {
            MinimumDeltaMS = 0; //This should be always called at Tick
            DurationMS = 0; //First tick is already Tick !
        }

        public override void Prepate(PolyPropertiesCollection t_Properties, GameObject t_Master)
        {
            base.Prepate(t_Properties, t_Master);

            MinimumDeltaMS = 0; //This should be always called at Tick
            DurationMS = 0; //First tick is already Tick !
        }

        /// <summary>
        /// Target Transfrom / Proces - ONLY used to process call
        /// </summary>
        object Target { get; set; }

        public override void Process(object t_Object, float t_Percent, float t_LastPercent)
        {
            Target = t_Object;
        }

        protected override void OnEndDuration()
        {
            Tick(Target); //First tick - because tick is called after end - default in update !
            base.OnEndDuration();
        }

        /// <summary>
        /// Process animation
        /// </summary>
        public abstract void Tick(object t_Object);
    }

    public class Storyboard_Spawn: Storyboard_OneTick
    {
        /// <summary>
        /// Gameobject to spawn !
        /// </summary>
        public GameObject Object = null;

        /// <summary>
        /// Spawn as Child or new spawn ?
        /// </summary>
        public bool SpwanAsChild = true;

        public Storyboard_Spawn()
        { }

        public override void Prepate(PolyPropertiesCollection t_Properties, GameObject t_Master)
        {
            Object = t_Properties.Get<GameObject>("Object", this.Object);
            SpwanAsChild = t_Properties.Get<bool>("SpwanAsChild", this.SpwanAsChild);
            base.Prepate(t_Properties, t_Master);
        }

        public override void Tick(object t_Object)
        {
            GameObject TPrefab = Object;
            Object = null;

            if(!TPrefab)
            {
                return;
            }

            if(SpwanAsChild)
            {
                Master.AddChild(TPrefab, true);
            }
            else
            {
                MonoBehaviour.Instantiate(TPrefab);
            }
        }
    }
}
