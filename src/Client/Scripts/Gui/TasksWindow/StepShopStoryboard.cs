/*
 * Tints each step of a tutorial dialog's step list from StartValue toward TargetColor. Prepate
 * reads property overrides and collects every SpriteRenderer under each step of the dialog's
 * spSteps items source. It caches them keyed by step object. Process then computes a per-step
 * input from the storyboard percent and writes one blended colour to all of that step's renderers.
 * Steps is filled only in Prepate, so Process does nothing until Prepate has run.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using StoryboardSystem;

namespace TasksWindow
{
[HideInspectorDerived( new string[] { "DurationMS" } )]
[StoryboardSystem.StoryboardUpdateType( StoryboardSystem.en_StoryboardUpdateType.LateUpdate )]
[Serializable]
public class StepShopStoryboard : StoryboardSystem.Storyboard {

	public Color TargetColor = Color.white;

	[Storyboard_ValueTransformationEditor]
	public Storyboard_ValueTransformation Transformation = new Storyboard_ValueTransformation();

    public Vector4 ValueScale = new Vector4( 1.0F, 1.0F, 1.0F, 1.0F );

	public Color StartValue = Color.black;

    Dictionary<GameObject, SpriteRenderer[]> Steps = new Dictionary<GameObject, SpriteRenderer[]>();
	public override void Prepate(PolyPropertiesCollection t_Properties, GameObject t_Master )
	{
		// Each property falls back to the field's current value when the collection has no
		// override.
		StartValue = t_Properties.Get( "StartValue", StartValue );
		TargetColor = t_Properties.Get( "TargetColor", TargetColor );
		Transformation = t_Properties.Get( "Transformation", Transformation );
		ValueScale = t_Properties.Get( "ValueScale", ValueScale );

        TaskTutorialDialog Dialog = t_Master.GetComponent<TaskTutorialDialog>();

        // Cleared so a repeated Prepate does not make Add throw on a step object that is already
        // stored.
        Steps.Clear();

        GUIItemsSource Source = Dialog.spSteps.ItemsSource;
        foreach ( Transform Step in Source )
        {
            if ( !Step.gameObject )
                continue;

            SpriteRenderer[] Slots = Step.gameObject.GetComponentsInChildren( typeof( SpriteRenderer ) ).Cast<SpriteRenderer>().ToArray();
            
            Steps.Add( Step.gameObject, Slots  );
        }
		
		base.Prepate(t_Properties, t_Master);
	}
	
	public override void Process(object t_Object, float t_f_Percent, float t_f_LastPercent)
	{
        float PercentsPerStep = 1.0F;
        // Counts only step objects that still exist; destroyed ones compare as false.
        float StepCount = Steps.Where( q => q.Key ).Count();

        foreach ( KeyValuePair<GameObject, SpriteRenderer[]> Step in Steps )
        {
            // Skip missing steps
            if ( !Step.Key )
                continue;

            // PercentsPerStep grows by one per live step, so the k-th live step gets percent ×
            // StepCount / k. With 3 steps at 0.5, the steps get 1.5, 0.75 and 0.5, so earlier
            // steps advance faster.
            float StepStart = t_f_Percent / (PercentsPerStep / StepCount);

            float transformed = (float)Transformation.Evaluate( StepStart );
		    // Per-channel blend weighted by the transformed value times the matching ValueScale
		    // component. With scale 1, t 0.5, black to white, a channel gives 0.5. A scale of 0
		    // keeps the start channel.
		    Color value = new Color(
                StartValue.r * (1.0f - transformed * ValueScale.x) + TargetColor.r * transformed * ValueScale.x,
                StartValue.g * (1.0f - transformed * ValueScale.y) + TargetColor.g * transformed * ValueScale.y,
                StartValue.b * (1.0f - transformed * ValueScale.z) + TargetColor.b * transformed * ValueScale.z,
                StartValue.a * (1.0f - transformed * ValueScale.w) + TargetColor.a * transformed * ValueScale.w);

            foreach ( SpriteRenderer Slot in Step.Value )
            {
                if ( !Slot )
                    continue;

                Slot.color = value;
            }

            PercentsPerStep++;
        }


	}
}

}
