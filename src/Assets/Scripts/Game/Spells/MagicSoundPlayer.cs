/*
 * Plays a random hit sound for a spell at this object's position. Each PlayOn method picks the
 * clip array for one spell kind and tags the sound with TypedKey plus a category name. Spells set
 * TypedKey to their magic type in JustBeforeStart, before calling any PlayOn method.
 */
using UnityEngine;

using System;

public class MagicSoundPlayer : MonoBehaviour
{
	public AudioClip[] SfxArrowsHit;
	public AudioClip[] SfxHealingHit;
	public AudioClip[] SfxDispelHit;
	public AudioClip[] SfxRageHit;
	public AudioClip[] SfxBannerHit;
	public AudioClip[] SfxGuardHit;
	public AudioClip[] SfxFreezeHit;
	
	/// <summary>
	/// Filled at runtime by each spell with its magic type name; it prefixes every sound key built
	/// below.
	/// </summary>
	[HideInInspector]
	public string TypedKey;
	
	public void PlayOnBalista()
	{
		PlayRandom(SfxArrowsHit, "balista");
	}
	
	public void PlayOnHealing()
	{
		PlayRandom(SfxHealingHit, "healing");
	}
	
	public void PlayOnDispel()
	{
		PlayRandom(SfxDispelHit, "dispel");
	}

	public void PlayOnRage()
	{
		PlayRandom(SfxRageHit, "rage");
	}

	public void PlayOnBanner()
	{
		PlayRandom(SfxBannerHit, "banner");
	}

	public void PlayOnGuard()
	{
		PlayRandom(SfxGuardHit, "guard");
	}

	public void PlayOnFreeze()
	{
		PlayRandom(SfxFreezeHit, "freeze");
	}

	private void PlayRandom(AudioClip[] audioArray, string category)
	{
		// An empty array plays nothing. With TypedKey "RAGE" and category "rage" the key becomes
		// "RAGE_rage".
		if (audioArray.Length > 0)
		{
			AudioClip RandomClip = audioArray[UnityEngine.Random.Range(0, audioArray.Length)];
			SoundManager.PlayWorldSound(RandomClip, gameObject.transform.position, TypedKey + "_" + category, "WorldAudioSource");
		}
	}
}
