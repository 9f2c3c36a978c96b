using UnityEngine;

public class SmokeManager : MonoBehaviour {

	public GameObject smoke;
	private GameObject clonedSmoke;

	void OnEnable () {
		if (smoke==null) return; // Stop everything if no smoke!
		smoke.gameObject.SetActive(false);
		if (clonedSmoke!=null){
			Destroy(clonedSmoke);
		}
		//Clone and activate
		clonedSmoke = (GameObject)GameObject.Instantiate(smoke);
		clonedSmoke.transform.parent = null;
		clonedSmoke.transform.position = smoke.transform.position;
		clonedSmoke.SetActive(true);
	}
	
	void Update () {
		if (clonedSmoke==null) return;
		//Move it along
		clonedSmoke.transform.position = smoke.transform.position;
	}

	void OnDisable () {
		if (smoke==null || clonedSmoke==null) return; // Stop everything if no smoke!
		//Stop and destruct
		ParticleSystem particle = clonedSmoke.GetComponent<ParticleSystem>();
		if (particle == null){
			Destroy(clonedSmoke);
		} else {
			particle.Stop();
			Destroy(clonedSmoke,particle.startLifetime);
		}
	}

}
