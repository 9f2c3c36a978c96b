/*
 * Base for campaign map markers: each subclass registers itself in Awake and redraws its stars in
 * LoadStars.
 */
using UnityEngine;

public abstract class CampaignMapObjectScript : Clickable3DObjectScript
{
	public GameObject[] stars;
	
	public abstract void LoadStars();
	private void Awake() 
	{
		Register();
	}
	
	protected abstract void Register();
}
