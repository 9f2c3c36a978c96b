/*
 * Deals periodic area damage for one ballista effect. Init reads the defender's ballista level
 * config and resets the tick clock. Every 0.5 s Update plays a hit sound, then damages each unit
 * of the target team whose position lies inside this object's 2D collider bounds.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefenseSpellBallistaObject : MonoBehaviour
{
	float					damagePercent = -1;
	int						damagePoint;
	float					currentTime = 0;
	float					tickTimer = 0;
	public AudioClip[]		audioArray;

	public void Init(){
		// damagePercent starts at -1 as a "not loaded" marker, so repeated Init calls on the same
		// object load the config once and afterwards only reset the timers.
		if (damagePercent < 0) {
			MagicLevelConfig conf = MagicConfig.Load (MagicManager.MAGIC_TYPE.BALLISTA).levels[GameData.Magic.GetDefenderMagicLevel(MagicManager.MAGIC_TYPE.BALLISTA)];
			damagePercent = conf.defenseEffect / 100.0f;
			damagePoint = conf.secondaryDefenseEffect;
		}
		tickTimer = 0.5f;
		currentTime = 0;
	}

	public void Update(){
		if (UnitManager.Instance.finishBattle) {
			return;
		}
		
		currentTime += Time.deltaTime;
		if (currentTime >= tickTimer) {
			// Subtracting instead of zeroing carries the leftover time into the next tick.
			currentTime -= tickTimer;


			
			// In Defence gameplay the non-friendly team is hit, otherwise the friendly one.
			List<Unit> affectedTeam = (Main.gameplayType == GameplayType.Defence) ? UnitManager.Instance.GetTeamNotFriendly : UnitManager.Instance.GetTeamFriendly;
			if (affectedTeam != null) {
			
				// The sound plays on every tick, whether or not any unit is inside the bounds.
				AudioClip randomclip = audioArray [Random.Range (0, audioArray.Length)];
				SoundManager.PlayWorldSound (randomclip,
				                                     this.gameObject.transform.position,
				                                     MagicManager.MAGIC_TYPE.BALLISTA.ToString () + "_balista",
				                                     "WorldAudioSource");

				Bounds bounds = gameObject.GetComponent<Collider2D>().bounds;
				foreach (Unit item in affectedTeam) {
					
					/// Only unit in bounds are damaged
					if (!bounds.Contains (item.position)) {
						continue;
					}
					
					// Percentage of max health plus a flat amount, rounded up: MaxHealth 200,
					// defenseEffect 10 (0.1) and secondary 5 give ceil(20 + 5) = 25.
					int damage = Mathf.CeilToInt(item.MaxHealth * damagePercent + damagePoint);
				
					if (damage > 0) {
						item.HitBySpell (damage);
					}
				}
			}
		}
	}
}
