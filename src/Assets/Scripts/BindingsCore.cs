/*
 * Holds named binding values in a static dictionary keyed by path string. GetValue casts the entry
 * to T, and an unknown path throws KeyNotFoundException.
 */
using System.Collections.Generic;
using StoryboardSystem;
using StoryboardSystem.Storyboards.Transform;

namespace BindingSystem
{
    public class BindingsCore
    {
        public static Dictionary<string, object> Values = new Dictionary<string, object>()
        {
            {"#Button.Click.MixColor",true},
            {"#Button.Clicked",new StoryboardDefinition(typeof(Storyboard_Scale))}
        };

        public static T GetValue<T>(BindingPath t_Path)
        {
            return (T)Values[t_Path.Path];
        }
    }
}
