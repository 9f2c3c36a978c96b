/*
 * Shows a respawn countdown bar in world space. The constructor loads the bar prefab under the
 * WorldGUI element, starts it at zero with the full time as its label, and registers with
 * AutoUpdater. Each AutoUpdate adds CoreScript.DynamicDelta to the elapsed time. Reaching a full
 * bar calls ForceComplete, which runs OnCompleteMethod and then Destroy. Destroy unregisters the
 * bar and clears its references, so IsDestroyed stops later updates.
 */
using UnityEngine;

public class HeroRespawnBar : IAutoUpdatable
{
	int respawnTime;
	float currentTime = 0;
	GameObject theBarItself = null;
	ProgressBarShaderScript theBarScript;
	public SimpleDelegate OnCompleteMethod = null;
	
	public HeroRespawnBar (int respawnTime)
	{
		theBarItself = GameObject.Instantiate(
			Resources.Load<GameObject>("GUI/Prefabs/HeroRespawnBar")) as GameObject;
		theBarItself.transform.parent = ElementManager.Get("WorldGUI").GetTransform;
		
		theBarScript = theBarItself.GetComponent<ProgressBarShaderScript>();
		theBarScript.Percent = 0;
		
		this.respawnTime = respawnTime;
		
		theBarScript.Text = respawnTime.Format();
	
		AutoUpdater.Register(this);
	}

	public bool IsDestroyed()
	{
		return theBarItself == null;
	}

	public void AutoUpdate()
	{
		if (IsDestroyed())
			return;
			
		if (theBarScript.Percent < 1)
		{
			currentTime += CoreScript.DynamicDelta;
			// With respawnTime 10 and 2.5 seconds elapsed, Percent is 0.25.
			theBarScript.Percent = currentTime / respawnTime;
					
			if (theBarScript.Percent >= 1)
			{
				// Clamping both values makes TimeToEnd report 0 after completion.
				theBarScript.Percent = 1f;
				currentTime = respawnTime;
				this.ForceComplete();
			}
			else if (CoreScript.NewSecondStarted)
			{
				// Refresh only once per second.
				theBarScript.Text = ((int) (((1.0f - theBarScript.Percent) * respawnTime) + 1)).Format();
			}
		}
	}
	
	public void SetTime (float currentTime, int maxTime)
	{
		if (IsDestroyed())
			return;
		
		this.currentTime = currentTime;
		respawnTime = maxTime;
		
		theBarScript.Percent = 0;
		// The label is the remaining seconds plus one, cut to an int: 2.5 of 10 gives (int)(7.5+1)
		// = 8.
		theBarScript.Text = ((int) (((1.0f - currentTime/respawnTime) * respawnTime) + 1)).Format();
	}
	
	public void ForceComplete()
	{
		if (OnCompleteMethod != null)
		{
			OnCompleteMethod();
			// Cleared after the call so the callback runs at most once.
			OnCompleteMethod = null;
		}
		
		Destroy();
	}
	
	/// <summary>
	/// Time to end this respawn.
	/// </summary>
	public float TimeToEnd
	{
		get { return respawnTime - currentTime; }
	}

	public Vector3 SetPosition
	{
		set { this.theBarItself.transform.position = value; }
	}
	
	public void Destroy()
	{
		AutoUpdater.Unregister(this);
		GameObject.Destroy(theBarItself);
		theBarItself = null;
		theBarScript = null;
	}
	
	private void GS_RespawnTimeSync()
	{
	}
}
