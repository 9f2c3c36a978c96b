/*
 * Shows a world-space progress bar that counts down a building's construction time. The
 * constructor spawns the bar prefab under the world GUI and registers it with the auto-updater.
 * Each AutoUpdate adds the frame delta to the elapsed time until the bar fills; the bar then
 * freezes and asks the server to sync the time. SetTime resumes counting from values the server
 * supplies. Destroy removes scaffolds, the dust effect and the bar, and unregisters from updates.
 */
using UnityEngine;
using System.Collections.Generic;
public class BuildingBar  : IAutoUpdatable
{

	private int 								buildingTime;
	private double								currentTime;
	private GameObject 							theBarItself;
	private ProgressBarShaderScript				theBarScript;	
	public SimpleDelegate 						OnCompleteMethod;
	private bool								waitForServerResponse;
	private Building							myBuilding;

	public List<GameObject> scaffs;
	
	public BuildingBar (  int buildingTime ,  Building building)
	{
		myBuilding = building;
		theBarItself = (GameObject)GameObject.Instantiate ( Resources.Load <GameObject> ( "GUI/Prefabs/BuildingBar"  ) );
		theBarItself.transform.parent = ElementManager.Get ( "WorldGUI").GetTransform	;
		theBarScript = theBarItself.GetComponent <ProgressBarShaderScript>();
		theBarScript.Percent = 0f;
		this.buildingTime = buildingTime;
		theBarScript.Text = SpecialMath.Format ( buildingTime  );
		waitForServerResponse = false;
		AutoUpdater.Register(this);
	}

	public bool IsDestroyed () {
		return theBarItself ==  null;
	}

	public void AutoUpdate()
	{			
		// Once Destroy has run, the bar object is null; while a server reply is pending, the timer
		// stays frozen.
		if ( IsDestroyed() || waitForServerResponse )
			return;

		if ( theBarScript.Percent < 1 )
		{
			currentTime += CoreScript.DynamicDelta;
			theBarScript.Percent = (float)(currentTime / buildingTime);		
			// Overshoot is clamped. For example, with buildingTime 10 and currentTime 10.3 the
			// ratio is 1.03, so Percent is reset to 1 and the time to 10 before the sync request
			// goes out.
			if ( theBarScript.Percent >= 1 )
			{
				theBarScript.Percent = 1;
				currentTime = buildingTime;
				waitForServerResponse = true;
				GS_BuildingTimeSync ();
			}

			// The label updates only once per second. With Percent 0.25 and buildingTime 10 it
			// shows (int)7.5 + 1 = 8.
			if (CoreScript.NewSecondStarted)
				theBarScript.Text=SpecialMath.Format ( (int)((1-theBarScript.Percent)*buildingTime) + 1);
		}
	}
	public void SetTime(float currentTime, int maxTime) {
		updToolTipIfExist();

		if (!IsDestroyed ())
		{		
			waitForServerResponse = false;

			this.currentTime = currentTime;
			this.buildingTime = maxTime;
			// Percent restarts at 0; the next AutoUpdate recomputes it from the new currentTime.
			theBarScript.Percent = 0f;
			// For example, currentTime 4 and maxTime 10 give (1 - 0.4) * 10 + 1 = 7 seconds shown.
			theBarScript.Text = SpecialMath.Format ( (int)((1 - currentTime / buildingTime ) * buildingTime + 1) );
		}
	}

	public void ForceComplete() {
		// This does nothing unless a callback is set. Clearing the callback first means a repeated
		// call cannot run it twice or destroy the bar again.
		if (OnCompleteMethod != null) {
			OnCompleteMethod();
			OnCompleteMethod = null;
			Destroy();
		}
	}
	
	public float TimeToEnd
	{
		get {return buildingTime - (float)currentTime;}
	}
	
	public Vector3 SetPosition
	{
		set {theBarItself.transform.position = value;}
	}

	public void Destroy ()
	{
	    // Setting scaffs to null after the objects are destroyed means a later call skips this
	    // loop.
	    if ( scaffs != null )
	    {
	        foreach ( var g in scaffs )
	        {
				UnityEngine.Object.Destroy ( g );
	        }
	        scaffs = null;
	    }
		myBuilding.StopDustFX ();
		if (Main.gameplayType != GameplayType.Edit)
			myBuilding.activeScaffolds = false;
		AutoUpdater.Unregister(this);
		GameObject.Destroy ( theBarItself );
		theBarItself = null;
		theBarScript = null;
		updToolTipIfExist();
	}
	
	private void GS_BuildingTimeSync()
	{
		GS_Events.RequestEvent ( GS_Events.BuildingTimeSync , myBuilding);		
	}

	public string GetFormatedTime () {
		return theBarScript.Text;
	}

	private void updToolTipIfExist()
	{
		if(myBuilding.GetBuildingPrefab.GetToolTip != null)
			myBuilding.GetBuildingPrefab.UpdatePosToolTip();
	}

	public float GetPercent () {
		return theBarScript.Percent;
	}

	public double GetRemainingTime () {
		return buildingTime - currentTime;
	}
}
