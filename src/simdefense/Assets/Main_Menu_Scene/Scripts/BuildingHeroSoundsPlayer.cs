/*
 * Picks a random clip from the attack or ranged-hit array and plays it at this object's position
 * through SoundManager. The sound key is TypedKey plus a category suffix.
 */
using UnityEngine;

public class BuildingSoundsPlayer : MonoBehaviour
{
	public AudioClip[] SfxOnAttackPerform;
	public AudioClip[] SfxOnRangedHitUnit;
	[HideInInspector]
	public string TypedKey;

	public void PlayOnAttackPerform()
	{
		PlayRandom(SfxOnAttackPerform, "hit_any");
	}

	public void PlayOnRangedHitUnit()
	{
		PlayRandom(SfxOnRangedHitUnit, "hit_unit");
	}

	private void PlayRandom(AudioClip[] audioArray, string category)
	{
		// An empty array plays nothing.
		if (audioArray.Length > 0)
		{
			AudioClip clip = audioArray[Random.Range(0, audioArray.Length)];
			SoundManager.PlayWorldSound(clip, gameObject.transform.position, TypedKey + "_" + category, "WorldAudioSource");
		}
	}
}
