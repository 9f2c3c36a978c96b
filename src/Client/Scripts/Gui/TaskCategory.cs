/*
 * Shows a task category as stars. The category enum's integer value sets how many star objects are
 * active and whether the no-stars marker shows. It also picks which of three slot groups is
 * applied.
 */
using UnityEngine;

public class TaskCategory : GUISlotedPanel
{
	public Transform[] Stars;
	
	public Transform goNoStars;
	
	public Transform Slots1;
	
	public Transform Slots2;
	
	public Transform Slots3;
	
	public void SetBindingSource(TasksManager.TaskCategory t_BindingSource)
	{
		Source = t_BindingSource;
		RefershBindings();
	}
	
	private TasksManager.TaskCategory Source { get; set; }
	
	private void RefershBindings()
	{
		int count = (int)Source;
		goNoStars.gameObject.SetActive( count == 0 );
		for( int i = 0; i < Stars.Length; i++ )
			Stars[i].gameObject.SetActive( i < count ); 
		
		// All three groups are hidden first, so a group chosen by an earlier binding is cleared
		// before the switch picks one.
		Slots1.gameObject.SetActive( false );
		Slots2.gameObject.SetActive( false );
		Slots3.gameObject.SetActive( false );
		
		switch( count )
		{
		// Categories 0 and 1 share the single-slot layout; only the star count tells them apart.
		case 0:
		case 1:
			ApplySlots(Slots1, true);
		break;
		case 2:
			ApplySlots(Slots2, true);
		break;
		case 3:
			ApplySlots(Slots3, true);
		break;
		// A value above 3, or a negative one, throws after the stars are already set and every
		// slot group is hidden.
		default: throw new System.NotImplementedException("TaskCategory for "+count+" elements.");
		}
	}
	
}
