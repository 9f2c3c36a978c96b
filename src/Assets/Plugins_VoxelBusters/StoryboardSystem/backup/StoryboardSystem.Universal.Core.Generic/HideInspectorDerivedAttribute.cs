using System;

namespace StoryboardSystem
{
    /// <summary>
    /// Hides, in the inspector of a storyboard, the fields it inherits under the given names.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class HideInspectorDerivedAttribute : Attribute
    {
        public HideInspectorDerivedAttribute(params string[] t_FieldNames)
        {
            FieldNames = t_FieldNames;
        }

        public string[] FieldNames { get; private set; }
    }
}
