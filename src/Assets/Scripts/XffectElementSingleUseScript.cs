/*
 * Single-use effect that, once Init registers it with AutoUpdater, unregisters itself from
 * XffectManager. This happens after timeToUnregister seconds when useTimer is set, or otherwise
 * once none of its xffects is playing, and the unregistered flag makes it happen once.
 */
using UnityEngine;

public class XffectElementSingleUseScript : XffectElementScript, IAutoUpdatable {

	[HideInInspector]public bool 	useTimer = false;
	[HideInInspector]public float 	timeToUnregister = 0;
	private float timer = 0;

	public override bool IsSingleUse(){
		return true;
	}

	public void Init(){
		AutoUpdater.Register(this);
	}

	public override void ResetXffects(){
		base.ResetXffects();
		// Reactivating also restarts the unregister countdown.
		timer = timeToUnregister;
	}

	public void AutoUpdate(){
		if (unregistered) return;
		bool unregister = true;
		if (useTimer){
			timer -= Time.deltaTime;
			unregister = (timer<=0);
		} else {
			//Check isplaying
			for (int i = 0; i < xffects.Length; i++){
				if (xffects[i].IsPlaying){
					unregister = false;
				}
			}
		}
		if (unregister){
			unregistered = true;
			XffectManager.Unregister(this);
		}
	}
}
