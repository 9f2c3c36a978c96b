/*
 * Holds ParticleColorScript references for other code to tint.
 */
using UnityEngine;

public class Roll3Script : MonoBehaviour {

	public ParticleColorScript[] particles;

}
