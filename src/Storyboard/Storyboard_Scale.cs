/*
 * Animates an object's local scale as a storyboard step. Prepate loads the configured start value
 * from the property collection and resolves it into m_StartValue, whose fallback reads the
 * transform's current local scale. Process then maps progress through the Transformation curve
 * onto that scale. The attribute class supplies the master object's local scale as a value to
 * copy.
 */
using UnityEngine;
using StoryboardSystem.Common;

namespace StoryboardSystem.Storyboards.Transform
{
  [global::System.Serializable]
  [StoryboardUpdateType(en_StoryboardUpdateType.LateUpdate)]
  [VoxelBusters.RuntimeSerialization.RuntimeSerializable(typeof(Storyboard_Transform) , true, false)]
	public class Storyboard_Scale : Storyboard_Transform
	{
		[Storyboard_StartValue_Transform_Scale]
		public Storyboard_StartValue<Vector3> StartValue = new Storyboard_StartValue<Vector3>();
		
		public Vector3 m_StartValue{ get ; private set ;}
		
		public Storyboard_Scale()
		{}
		
		public override void Prepate (PolyPropertiesCollection t_Properties, GameObject t_Master)
		{
			StartValue =  t_Properties.Get<Storyboard_StartValue<Vector3>>("StartValue",StartValue);
			base.Prepate (t_Properties, t_Master);
			
			// Resolved after the base call; the lambda is the fallback and reads the transform's
			// current local scale.
			m_StartValue = StartValue.InitValue( () => { return Transform.localScale ;});
		}

		/// <summary>
		/// Continuous mode adds only the change in the eased value since the last call, so other
		/// changes to the scale are kept: eased 0.5 after 0.3 with ValueScale (2,2,2) adds 0.4 per
		/// axis. Otherwise the scale is set outright from m_StartValue.
		/// </summary>
		public override void Process (object t_Object, float t_f_Percent, float t_f_LastPercent)
		{ 
			if(Continuous)
			{
				float l_f_percent = (float)Transformation.Evaluate(t_f_Percent);
				float l_f_Lastpercent = (float)Transformation.Evaluate(t_f_LastPercent);


				l_f_percent = l_f_percent-l_f_Lastpercent;
				
				this.Transform.localScale = new Vector3( 
				                                        this.Transform.localScale.x + ValueScale.x *l_f_percent,
				                                        this.Transform.localScale.y + ValueScale.y *l_f_percent,
				                                        this.Transform.localScale.z + ValueScale.z *l_f_percent
				                                        );

			}
			else
			{
				float l_f_percent = (float)Transformation.Evaluate(t_f_Percent);


				this.Transform.localScale = new Vector3( 
				                                        m_StartValue.x + ValueScale.x *l_f_percent,
				                                        m_StartValue.y + ValueScale.y *l_f_percent,
				                                        m_StartValue.z + ValueScale.z *l_f_percent
				                                        );
			}
		}
	}
		
	public class Storyboard_StartValue_Transform_Scale : Storyboard_StartValue_Attribute
	{
		public Storyboard_StartValue_Transform_Scale()
		{}
		
		public 	override object CopyValue (GameObject t_Master)
		{
			return t_Master.transform.localScale;
		}
	}

}
