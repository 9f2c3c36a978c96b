using System;

namespace StoryboardSystem
{
    /// <summary>
    /// Flag that the property type is a Storyboard_ValueTransformation (no user interaction)
    /// </summary>
    public class Storyboard_ValueTransformationEditorAttribute : Attribute
    {
    }
}
