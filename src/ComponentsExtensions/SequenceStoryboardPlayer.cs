using UnityEngine;
using VoxelBusters.RuntimeSerialization;
using StoryboardSystem;

/// <summary>
/// Used to play a sequence of storyboard over time.
/// Can be used to make a sequence of storyboard that are played each one after another.
/// </summary>
class SequenceStoryboardPlayer : MonoBehaviour
{
    /// <summary>
    /// When true, the sequence of storyboard defined is looped forever.
    /// When false, the storyboard are being played till reacheing the last one.
    /// </summary>
    public bool IsLooped = false;

    public bool PlayOnStart = true;

    /// <summary>
    /// The index of the storyboard that is currently playing
    /// </summary>
    public int CurrentStoryboard { get; private set; }

    public StoryboardDefinition[] Sequences = new StoryboardDefinition[0];

    public SequenceStoryboardPlayer()
    {
        CurrentStoryboard = -1;
    }

    public void Start()
    {
        if (PlayOnStart)
        {
            PlayNext(false);
        }
    }

    private void PlayNext(bool t_bl_StopCurrent = true)
    {
        if (CurrentStoryboard != -1 && CurrentStoryboard < Sequences.Length)
        {
            if (t_bl_StopCurrent)
            {
                StoryboardDefinition t_Definition = Sequences[CurrentStoryboard];
                t_Definition.Stop(en_StopTypes.ToEnd);
            }
        }

        if (CurrentStoryboard + 1 >= Sequences.Length)
        {
            if (IsLooped == false)
            {
                return;
            }
            else
            {
                CurrentStoryboard = -1;
            }
        }

        ++CurrentStoryboard;

        if (CurrentStoryboard < Sequences.Length)
        {
            StoryboardDefinition t_Definition = Sequences[CurrentStoryboard];
            t_Definition.Play(this, en_OverridePlayMode.Ignore);

            t_Definition.StoryboardInstance.evStoryboardDone += StoryboardInstance_evStoryboardDone;
        }
    }

    private void StoryboardInstance_evStoryboardDone(Storyboard t_Storyboard)
    {
        t_Storyboard.evStoryboardDone -= StoryboardInstance_evStoryboardDone;

        PlayNext();
    }

    public void OnDrawGizmos()
    {
        if (CurrentStoryboard >= 0 && CurrentStoryboard < Sequences.Length && Sequences[CurrentStoryboard].StoryboardInstance != null)
        {
            Sequences[CurrentStoryboard].StoryboardInstance.DrawDebug(Sequences[CurrentStoryboard].Properties, gameObject);
        }
    }
}
