/*
 * One-tick storyboard that switches its master GameObject on or off; Storyboard_OneTick calls Tick
 * once, from OnEndDuration.
 */
using System;
using UnityEngine;

namespace StoryboardSystem.Storyboards.System
{
    [Serializable]
    public class Storyboard_Activator: Storyboard_OneTick
    {
        public bool Active = true;
        public Storyboard_Activator()
        {
            DisableBehaviour = en_DisableBehaviours.UpAll;
        } 

        public override void Prepate(PolyPropertiesCollection t_Properties, GameObject t_Master)
        {
            // The field's current value is the fallback when the properties hold no Active entry.
            Active = t_Properties.Get<bool>("Active", Active);
            base.Prepate(t_Properties, t_Master);
        }

        public override void Tick(object t_Object)
        {
            Master.SetActive(Active);
        }
    }
}
