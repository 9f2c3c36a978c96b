/*
 * Fades the effect out over FadeTime, starting FadeDelay seconds after Start. It restarts that
 * delayed fade whenever the per-frame AutoUpdate check sees the effect switch from stopped to
 * playing.
 */
using System.Collections;
using UnityEngine;

public class XffectFader : MonoBehaviour, IAutoUpdatable {
	public Xft.XffectComponent	Effect;
	public float				FadeDelay;
	public float				FadeTime = 1f;

	private bool 				isPlaying = true;

	private IEnumerator Fader() {
		yield return new WaitForSeconds (FadeDelay);
		Effect.StopSmoothly (FadeTime);
	}

	private void Start () {
		StartCoroutine (Fader ());
		isPlaying = true;
		AutoUpdater.Register(this);
	}

	public void AutoUpdate(){
		if ( !this.isPlaying && this.Effect.IsPlaying) {
			StartCoroutine (this.Fader ());
		}
		this.isPlaying = this.Effect.IsPlaying;
	}
}
