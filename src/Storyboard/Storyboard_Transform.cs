/*
 * Base storyboard for driving a GameObject's Transform. Prepate reads Continuous, Transformation
 * and ValueScale from the property collection, falling back to the current values. It then caches
 * the master's transform, refreshes the transformation and runs the base preparation; Clear drops
 * the cached transform.
 */
using UnityEngine;
using System;
using StoryboardSystem.Common;


namespace StoryboardSystem.Storyboards.Transform
{
	[Serializable]
	public abstract class Storyboard_Transform : Storyboard
	{

		[HideInInspector]
		public bool 							Continuous		;
		
		[Storyboard_ValueTransformationEditorAttribute]
		public Storyboard_ValueTransformation 	Transformation 	= new Storyboard_ValueTransformation();
		
		public UnityEngine.Vector3 		ValueScale 	= new UnityEngine.Vector3(1.0f,1.0f,1.0f);
		
		
		public UnityEngine.Transform Transform { get; private set ; }
		
		public Storyboard_Transform()
		{
			MinimumDeltaMS = 10 ;
		}
		
		public override void Clear ()
		{
			this.Transform = null;
			base.Clear ();
		}
		
		public override void Prepate (PolyPropertiesCollection t_Properties, GameObject t_Master)
		{
			Continuous 	= t_Properties.Get<bool>("Continuous",Continuous);
			Transformation = t_Properties.Get<Storyboard_ValueTransformation>("Transformation",Transformation);
			ValueScale	= t_Properties.Get<Vector3>("ValueScale",ValueScale);


			this.Transform = t_Master.transform;

			
			// Refresh runs after Transformation may have been replaced from the properties, so it
			// acts on the one in use.
			Transformation.Refresh();
			
			base.Prepate (t_Properties, t_Master) ;
		}
	}
}
