/*
 * Scales an attached audio source's rolloff distances and volume with the camera zoom percent,
 * linearly from the zoom-in to the zoom-out values; the source's first observed volume is the base
 * factor.
 */
using UnityEngine;

public class WorldAudioSourceScript : MonoBehaviour {
	public float zoomOutDistance;
	public float zoomInDistance;
	public float maxToMinRatio;
	
	public float zoomOutVolume;
	public float zoomInVolume;
	
	[HideInInspector]public AudioSource src;
	private float? initialVolume = null;
	
	void Update() {
		if(src != null) {
			if(initialVolume == null)
				initialVolume = src.volume;
			float percent = DraggableCamera.GetZoomPercent();
			src.minDistance = (zoomOutDistance - zoomInDistance) * percent +  zoomInDistance;
			src.maxDistance = src.minDistance * maxToMinRatio;
			src.volume = initialVolume.Value * ((zoomOutVolume - zoomInVolume) * percent +  zoomInVolume);
		}
	}
}
