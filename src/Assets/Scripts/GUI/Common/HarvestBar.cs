/*
 * Shows a countdown progress bar for a farm while it is working. The constructor instantiates the
 * bar under the world GUI layer and registers with the auto updater. AutoUpdate refreshes the fill
 * and remaining time once per new second or when forced. Destroy tears down the bar, its scaffolds
 * and the farm's dust effect, then unregisters. ForceComplete runs the completion callback once
 * and then destroys the bar.
 */
using UnityEngine;
using System.Collections.Generic;

public class HarvestBar : IAutoUpdatable {

	private		 				GameObject theBarItself;
	private		 				ProgressBarShaderScript theBarScript;

	public						SimpleDelegate		OnCompleteMethod;

	private		 				bool waitForServerResponse;
	private		 				bool forceUpdate;

	private						Farm myFarm;

	public 						List< GameObject > 	scaffs;

	public HarvestBar( Farm farm ) {
		myFarm = farm;
		// Instantiate prefab
		theBarItself						= Object.Instantiate( Resources.Load< GameObject >( "GUI/Prefabs/HarvestBar" ) ) as GameObject;
		theBarItself.transform.parent 		= ElementManager.Get( "WorldGUI" ).GetTransform;

		// Get script
		theBarScript 						= theBarItself.GetComponent< ProgressBarShaderScript >();
		theBarScript.Percent 				= 0;
		
		forceUpdate							= true;

		AutoUpdater.Register( this );
	}

	public bool IsDestroyed() {
		return theBarItself == null;
	}

	public void AutoUpdate() {
		// Equal start and end times would divide by zero below, so the bar is left untouched.
		if( myFarm.EndTime != myFarm.StartTime ){
			if( CoreScript.NewSecondStarted || forceUpdate ) {
				forceUpdate					= false;

				// Unity's null check also catches a bar destroyed along with its parent.
				if( IsDestroyed() )			return;
				
				// With start 0, end 100 and 25 s left, the fill is 1 - 25/100 = 0.75.
				theBarScript.Percent 		= 1 - ( ( float ) myFarm.TimeLeft / ( float ) ( myFarm.EndTime - myFarm.StartTime  ) );
				if( myFarm.TimeLeft >= 0 ) {
					theBarScript.Text 		= SpecialMath.Format( ( int ) myFarm.TimeLeft ); 
				} else {
					Hide();
				}
			} 
		} 
	}

	public void ForceComplete() {
		if( OnCompleteMethod != null ) {
			OnCompleteMethod();
			OnCompleteMethod				= null;
			Destroy();
		}
	}

	public Vector3 SetPosition { set { theBarItself.transform.position	= value; } }
	
	public void Destroy() {
		if( scaffs != null ) {
			foreach( GameObject obj in scaffs ) {
				Object.Destroy( obj as GameObject );
			}
			scaffs							= null;
		}

		myFarm.StopDustFX();
		if( Main.gameplayType != GameplayType.Edit ) myFarm.activeScaffolds = false; 

		AutoUpdater.Unregister( this );
		Object.Destroy( theBarItself );
		theBarItself						= null;
		theBarScript						= null;
		updToolTipIfExist();
	}
	
	public string GetFormatedTime() {
		return theBarScript.Text;
	}
	
	private void updToolTipIfExist() {
		if( myFarm.GetBuildingPrefab.GetToolTip != null ) myFarm.GetBuildingPrefab.UpdatePosToolTip();
	}

	public void ForceUpdate() { forceUpdate = true; }
	
	public void Hide() 			{ theBarItself.SetActive ( false ); }
	public void Show() 			{ theBarItself.SetActive ( true  ); }

}
