#define AGLDEBUG_ENABLED

using System;
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;
using VoxelBusters.RuntimeSerialization;


namespace StoryboardSystem
{
    /// <summary>
    /// Base class for StoryboardSystem
    /// 
    /// Implementation Note :
    /// To work with recommended limitations (or restriction) 
    /// for serialization following check list must be done !
    /// 
    /// 1) All classes inheriting this class 
    ///    might not be nested within other classes.
    /// 2) Every member variable, which is to be serialized, 
    ///    must be public in either type, base class or derived class.
    /// </summary>
    [Serializable]
    [RuntimeSerializable]//Force
    abstract public class Storyboard
    {

        #region Fields


        /// <summary>
        /// How many repeats was processed
        /// </summary>
        [HideInInspector]
        public int CurrentRepeat = 0;


        /// <summary>
        /// How many repeats is needed (-1 for indefinitely)
        /// </summary>
        [HideInInspector]
        public int RepeatAmount = 1;


        /// <summary>
        /// Duration in milliseconds
        /// </summary>
        [HideInInspector]
        public double DurationMS = 1000;

        /// <summary>
        /// Minimal delta time for processing storyboard
        /// </summary>
        [HideInInspector]
        public double MinimumDeltaMS = 10;


        /// <summary>
        /// Start delay (in seconds) :
        /// Time to wait before this storyboard will be processed.
        /// </summary>
        public double StartDelaySec = 0.0;

        /// <summary>
        /// What to do with storyboard on hide !
        /// </summary>
        [HideInInspector]
        public en_DisableBehaviours DisableBehaviour = en_DisableBehaviours.Pause;


        /// <summary>
        /// Storyboard speed multiplier
        /// </summary>
        [HideInInspector]
        [Storyboard_SpeedAttribute]
        public float Speed = 1;
        #endregion

        #region Properties

        /// <summary>
        /// gives last Progress for 1 cycle / to calculate delticks
        /// </summary>
        public float LastProgress { get; private set; }


        /// <summary>
        /// GameObject / Master for xample tranform/gameobject (can be null)
        /// </summary>
        [XmlIgnore]
        public GameObject Master { get; private set; }


        /// <summary>
        /// Progress from animation 0...1
        /// </summary>
        public float Progress { get; set; } 

        /// <summary>
        /// Temporarily Pause / Resume
        /// </summary>
        public bool IsPaused { get; set; }


        /// <summary>
        /// Opposite to IsPaused
        /// </summary>
        public bool IsRunning { get { return !IsPaused && !IsDone && !IsStoped; } set { IsPaused = !value; } }

        /// <summary>
        /// Progress over all repeats 0...1 (always 0 when repeating indefinitely)
        /// </summary>
        public float ProgressAll
        {
            // With RepeatAmount = N the run has N + 1 cycles, each one 1/(N + 1) of the total.
            // Example: RepeatAmount 1, CurrentRepeat 1, Progress 0.5 gives 1/2 + 0.5/2 = 0.75. A
            // looped storyboard returns 0 here, so IsDone never becomes true for it.
            get
            {
                if(RepeatAmount == -1) { return 0; }
                return (float)CurrentRepeat / (RepeatAmount + 1) + (float)Progress / (RepeatAmount + 1);
            }
        }

        /// <summary>
        /// If animation is finished !
        /// </summary>
        public bool IsDone { get { return ProgressAll >= 1; } }

        /// <summary>
        /// Is repeating indefinitely ?
        /// </summary>
        public bool IsLooped { get { return RepeatAmount == -1; } }

        /// <summary>
        /// Wether the storyboard has been aborted !
        /// </summary>
        public bool IsStoped { get; set; }

        /// <summary>
        /// Time in ms when storyboard has been started
        /// </summary>
        public double StartTime { get; set; }

        /// <summary>
        /// Last time inMS when update has been processed
        /// </summary>
        public double LastUpdateTime { get; set; }
        #endregion

        #region Debug

        /// <summary>
        /// Representation as string for debugging and inspector
        /// </summary>
        public override string ToString()
        {
            Type t_Type = this.GetType();
            int LastDot = t_Type.Name.LastIndexOf('.');
            // Keeps the text from the last dot on, or the whole name when it has no dot.
            string TypeName = t_Type.Name.Substring(LastDot == -1 ? 0 : LastDot);

            
            return TypeName + " : " + string.Format("R:{0}/{1} P:{2}", CurrentRepeat, RepeatAmount + 1, Progress)
                + (IsPaused ? "PAUSED" : string.Empty);
        }

        /// <summary>
        /// Debug draw for beauty in editor.
        /// </summary>
        virtual public void DrawDebug(PolyPropertiesCollection t_Properties, GameObject t_Master)
        {
    
        }

        #endregion

        #region Other


        /// <summary>
        /// Raised only after a cycle ends with ProgressAll at or above 1, so a looped storyboard
        /// never raises it.
        /// </summary>
        public event StoryboardDoneEventHandler evStoryboardDone;

        /// <summary>
        /// Raised at the end of every cycle, before CurrentRepeat is incremented.
        /// </summary>
        public event StoryboardDoneEventHandler evStoryboardRepeatDone;

        #endregion

        /// <summary>
        /// Clear variables and event handlers before returning to pool !
        /// </summary>
        virtual public void Clear()
        {
            ResetValues();
            Master = null;
           
            // Every subscriber is removed so a pooled instance never calls listeners from its
            // previous use. The null checks avoid calling GetInvocationList on an event with no
            // handlers.
            if(evStoryboardDone != null)
            {
                foreach (Delegate d in evStoryboardDone.GetInvocationList())
                {
                    evStoryboardDone -= (StoryboardDoneEventHandler)d;
                }
            }
            if(evStoryboardRepeatDone != null)
            { 
                foreach (Delegate d in evStoryboardRepeatDone.GetInvocationList())
                {
                    evStoryboardRepeatDone -= (StoryboardDoneEventHandler)d;
                }
            }
        }

        /// <summary>
        /// Will reset Storyboard from any possible starting point ?
        /// </summary>
        /// <param name='t_bl_ResetRepeats'>
        /// Also reset repeats count to 0?
        /// </param>
        virtual public void ResetValues(bool t_bl_ResetRepeats = false)
        {
            // CurrentRepeat is kept unless asked for. OnEndDuration relies on this to clear a
            // cycle's timing without losing the repeat count.
            Progress = 0;
            LastProgress = 0;
            StartTime = 0;
            LastUpdateTime = 0;
            if(t_bl_ResetRepeats) { CurrentRepeat = 0; }
        }


        /// <summary>
        /// Prepare values for Processing
        /// </summary>
        ///<param name='t_Properties'>
        ///Use it to get current properties for this storyboard !
        ///</param>
        virtual public void Prepate(PolyPropertiesCollection t_Properties, GameObject t_Master)
        {
            // Master is stored before anything else; Update reads its activeInHierarchy on every
            // call.
            Master = t_Master;
            CurrentRepeat = t_Properties.Get("CurrentRepeat", CurrentRepeat);
            RepeatAmount = t_Properties.Get("RepeatAmount", RepeatAmount);
            Progress = t_Properties.Get("Progress", Progress);
            DurationMS = t_Properties.Get("DurationMS", DurationMS);
            MinimumDeltaMS = t_Properties.Get("MinimumDeltaMS", MinimumDeltaMS);
            StartDelaySec = t_Properties.Get("StartDelaySec", StartDelaySec);
            Speed = t_Properties.Get("Speed", Speed);
            DisableBehaviour = t_Properties.Get("DisableBehaviour", DisableBehaviour);
            IsPaused = t_Properties.Get("IsPaused", IsPaused);
        }


        public void Update(en_StoryboardUpdateType t_UpdateType, float t_f_NewTime)
        {
            //check if disabled
            if((Master != null && !Master.activeInHierarchy && DisableBehaviour == en_DisableBehaviours.Pause) || IsPaused)
            {
                return;
            }

            double StartDelayMS = StartDelaySec * 1000;
          

            //check for delay
            double currentTime;

            // StartTime is the total scaled time in ms, not a timestamp. Example: Speed 2 with a
            // 16 ms step adds 32.
            StartTime = currentTime = StartTime + t_f_NewTime * Speed;
            // currentTime is the time since the delay ended, and stays negative while waiting.
            currentTime -=StartDelayMS; //is negative in delay !
             
            // Nothing runs until the delay has passed and at least MinimumDeltaMS has gone by
            // since the last processed update. Example: MinimumDeltaMS 10, last update 100,
            // current 108 is skipped.
            if( !(StartDelayMS < StartTime) || 
               ((currentTime - LastUpdateTime) <= MinimumDeltaMS))
            {
                return;
            }
            
            LastUpdateTime = currentTime;

            //First we will do all end parts and all started ones.
            int CyclesToDo = (int)(DurationMS == 0 ? 1 : (currentTime / DurationMS));//starts at 0
            // The number of whole durations elapsed. Example: DurationMS 1000, currentTime 2500
            // gives 2 cycles and a start part of 0.5. DurationMS 0 counts as one cycle and a start
            // part of 0.
            int CyclesCount = CyclesToDo;
            //End parts

            for(int i = 0; i < CyclesCount && (RepeatAmount == -1 || CurrentRepeat <= RepeatAmount); i++)
            {
                // Each finished cycle is processed at 1, so its end state is applied even when a
                // frame jumps past it.
                Process(Master,1, LastProgress);
                LastProgress = Progress;
                Progress = 1;
                // OnEndDuration increments CurrentRepeat, which the loop condition reads. It also
                // resets StartTime, so the start delay counts again before the next cycle.
                OnEndDuration();
                //we are on end
            }

            //We have processed all end parts need to process start part !
            if(RepeatAmount == -1 || CurrentRepeat < RepeatAmount)
            {
                //starts at first part
                float f_Percent = (float)(DurationMS == 0 ? 1 : (currentTime/DurationMS) ) - CyclesToDo;
               
                //Process only if active gameobject - or reset - for example clear changes and all ...
                if(Master == null || Master.activeInHierarchy || DisableBehaviour == en_DisableBehaviours.UpAll)
                {
                    // When Master is inactive and the behaviour is not UpAll, Process is skipped,
                    // but Progress still advances below.
                    Process(Master, f_Percent, LastProgress);
                }

                LastProgress = Progress;
                Progress = f_Percent;
            }
        }

        /// <summary>
        /// The repeat event fires before the increment, so handlers see the finished cycle's
        /// number. Only a non-final cycle resets its timing values.
        /// </summary>
        virtual protected void OnEndDuration()
        {
            //Call end if we are done with cycles or all !
            if(evStoryboardRepeatDone != null)
            {
                evStoryboardRepeatDone(this);
            }

            CurrentRepeat++;

            if (ProgressAll >= 1)
            {
                if (evStoryboardDone != null)
                {
                    evStoryboardDone(this);
                }
            }
            else
            {
                ResetValues();
            }
        }

        /// <summary>
        /// Process animation
        /// </summary>
        public abstract void Process(object t_Object, float t_f_Percent, float t_f_LastPercent);

    }
}

/// <summary>
/// Marker attribute with no members; it is placed on Speed.
/// </summary>
public class Storyboard_SpeedAttribute : Attribute
{
    public Storyboard_SpeedAttribute()
    {
    }
}
