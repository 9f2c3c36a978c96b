using UnityEngine;
using VoxelBusters.RuntimeSerialization;
using StoryboardSystem;


/// <summary>
/// Used to play a storyboard on some unity event.
/// The user selects the event, and the storyboard to be played.
/// 
/// Just Plug this component to some unity object that will receive the event, and play the storyboard when the event is triggered.
/// </summary>
public class SimpleStoryboardPlayer : MonoBehaviour
{
    public StoryboardDefinition Start_Storyboard;
    public StoryboardDefinition OnEnable_Storyboard;
    public StoryboardDefinition OnBecameVisible_Storyboard;
    public StoryboardDefinition OnMouseEnter_Storyboard;

    public void Start()
    {
        if (Start_Storyboard != null)
        {
            Start_Storyboard.Play(this, en_OverridePlayMode.Ignore);
        }
    }

    public void OnEnable()
    {
        if (OnEnable_Storyboard != null)
        {
            OnEnable_Storyboard.Play(this, en_OverridePlayMode.Ignore);
        }
    }

    public void OnBecameVisible()
    {
        if (OnBecameVisible_Storyboard != null)
        {
            OnBecameVisible_Storyboard.Play(this, en_OverridePlayMode.Ignore);
        }
    }

    public void OnMouseEnter()
    {
        if(OnMouseEnter_Storyboard != null)
        {
            OnMouseEnter_Storyboard.Play(this, en_OverridePlayMode.Ignore);
        }
    }
}
