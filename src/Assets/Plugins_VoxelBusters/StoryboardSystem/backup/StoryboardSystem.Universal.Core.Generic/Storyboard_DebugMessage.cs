/*
 * One-tick storyboard that logs a message at a chosen LogType once, when Storyboard_OneTick's
 * zero-length duration ends.
 */
using System;
using UnityEngine;

namespace StoryboardSystem.Storyboards.System
{
    [Serializable]
    public class Storyboard_DebugMessage: Storyboard_OneTick
    {
        public string Message = "Debug";
        public LogType LogType = LogType.Log;
        public Storyboard_DebugMessage()
        {
        } 

        public override void Prepate(PolyPropertiesCollection t_Properties, GameObject t_Master)
        {
            // Both values are read before base preparation, each falling back to its current field
            // value.
            Message = t_Properties.Get<string>("Message", this.Message);
            LogType = t_Properties.Get<LogType>("LogType", this.LogType);
            base.Prepate(t_Properties, t_Master);
        }

        public override void Tick(object t_Object)
        {
            Log.Msg(Message, LogType);
        }
    }
}
