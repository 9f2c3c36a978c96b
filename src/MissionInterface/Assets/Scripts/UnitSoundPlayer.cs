/*
 * Plays a randomly picked clip at the object's position through SoundManager for each unit event.
 * Every Play method passes a category, which is prefixed with TypedKey and an underscore, and a
 * world audio source name, which is prefixed with Hero or Units according to isHero.
 */
using UnityEngine;

public class UnitSoundPlayer : MonoBehaviour {

	public bool isHero = false;

	public AudioClip[] SfxOnDeath;
	public AudioClip[] SfxOnAttackPerform;
	public AudioClip[] SfxOnAttackHitUnit;
	public AudioClip[] SfxOnAttackHitBuilding;
	public AudioClip[] SfxOnSpawn;
	public AudioClip[] SfxOnRangedHitUnit;
	public AudioClip[] SfxOnRangedHitBuilding;
	public AudioClip[] SfxOnHealPerform;
	public AudioClip[] SfxOnHealHitUnit;

	public AudioClip[] SfxHeroSkill;

	[HideInInspector] public string TypedKey;

	/// <summary>
	/// Only PlayOnDeath clears this flag and nothing sets it back, so each component plays its
	/// death sound at most once.
	/// </summary>
	bool canPlayDeathSound = true;

	string prefixWorldAudioSourceName = "Units";

	/// <summary>
	/// Calls made before Start keep the field's initial Units prefix.
	/// </summary>
	void Start() {

		if (isHero)
			prefixWorldAudioSourceName = "Hero";
		else
			prefixWorldAudioSourceName = "Units";
	}
				
	public void PlayOnDeath() {

		if (canPlayDeathSound) {
			canPlayDeathSound = false;
			PlayRandom(SfxOnDeath, "death", prefixWorldAudioSourceName + "Death");
		}
	}

	public void PlayOnAttackPerform() {
		PlayRandom(SfxOnAttackPerform, "hit_perform", prefixWorldAudioSourceName + "AttackHitBuilding");
	}

	public void PlayOnAttackHitUnit() {
		PlayRandom(SfxOnAttackHitUnit, "hit_unit", prefixWorldAudioSourceName + "AttackHitUnit");
	}
		
	public void PlayOnAttackHitBuilding() {
		PlayRandom(SfxOnAttackHitBuilding, "hit_building", prefixWorldAudioSourceName + "AttackHitBuilding");
	}

	public void PlayOnSpawn() {
		PlayRandom(SfxOnSpawn, "spawn", prefixWorldAudioSourceName + "Spawn");
	}

	public void PlayOnRangedHitUnit() {
		PlayRandom(SfxOnRangedHitUnit, "hit_unit", prefixWorldAudioSourceName + "AttackPerformRaged");
	}

	public void PlayOnRangedHitBuilding() {
		PlayRandom(SfxOnRangedHitBuilding, "hit_building", prefixWorldAudioSourceName + "AttackRagedHitBuilding");
	}

	public void PlayOnHealPerform() {
		PlayRandom(SfxOnHealPerform, "shot_heal", prefixWorldAudioSourceName + "HealPerform");
	}

	public void PlayOnHealHitUnit() {
		PlayRandom(SfxOnHealHitUnit, "hit_heal", prefixWorldAudioSourceName + "HealHitUnit");
	}

	public void PlayOnHeroSkill() {
		PlayRandom(SfxHeroSkill, "hero_skill", prefixWorldAudioSourceName + "SpecialSkill");
	}

	void PlayRandom(AudioClip[] audioArray, string category, string worldAudioSourceName) {

		// An empty array plays nothing. The integer Random.Range excludes its upper bound, so the
		// index stays inside the array.
		if (audioArray.Length > 0) {
			AudioClip sfx = audioArray[Random.Range(0, audioArray.Length)];
			SoundManager.PlayWorldSound(sfx, gameObject.transform.position, TypedKey + "_" + category, worldAudioSourceName);
		}
	}
}
