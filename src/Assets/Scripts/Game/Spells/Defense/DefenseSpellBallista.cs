/*
 * Fires ballista effects in volleys while the battle runs and defender spells are active. Awake
 * arms a shared timer and burst counter, and Update counts the timer down. Each time it expires,
 * Update calls SpawnBallista, which places an effect at a random map cell and restarts that
 * effect's path and damage components.
 */
using UnityEngine;

public class DefenseSpellBallista : MonoBehaviour
{
	private const float SHOOT_DELAY = 5.0f;
	private const float BURST_DELAY = 0.3f;
	private const int BURST_COUNT = 3;
	
	float					timer = 0.0f;
	int 					burst = 0;

	private void Awake(){
		timer =  SHOOT_DELAY;
		burst = BURST_COUNT;
	}
	
	private void Update () {
		if (UnitManager.Instance.finishBattle || !MagicManager.defendersSpellsActive) {
			return;
		}
		timer -= Time.deltaTime;
		// Trace from the start value of 5.0: the first shot comes after 5 s, then two more follow
		// 0.3 s apart as burst goes 3→2→1→0. Burst then resets and the timer gains 5 s. Adding to
		// the timer instead of assigning it keeps the frame overshoot, and at most one shot fires
		// per frame.
		if (timer < 0.0f){
			burst--;
			SpawnBallista();
			if (burst == 0){
				burst = BURST_COUNT;
				timer += SHOOT_DELAY;
			} else {
				timer += BURST_DELAY;
			}
		}
	}
	
	private void SpawnBallista()
	{
		// Integer Random.Range excludes the upper bound, so both map coordinates fall in 5..35.
		int randomI = UnityEngine.Random.Range(5, 36);
		int randomJ = UnityEngine.Random.Range(5, 36);


		Vector3 position = Isometric.MapToScreen(randomI, randomJ);
		position.z = 0;
		GameObject go = XffectManager.GetXffect(
			"FX/SpellsFx/xDefenseBallista",
			XffectManager.XffectType.DEFENSE_BALLISTA,
			transform,
			position,
			Quaternion.identity).gameObject;
		go.GetComponent<PathComponentRestarter>().Restart();
		go.GetComponent<DefenseSpellBallistaObject> ().Init ();
	}
}
