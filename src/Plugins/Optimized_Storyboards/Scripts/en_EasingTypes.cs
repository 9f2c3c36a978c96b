namespace StoryboardSystem
{
    /// <summary>
    /// The curve that Storyboard_ValueTransformation follows over time.
    /// </summary>
    public enum en_EasingTypes
    {
        Lerp,
        Custom,
        BounceIn,
        BounceOut,
        QuadIn,
        QuadOut,
        ShakeDescending,
        ShakeSingle
    }
}
