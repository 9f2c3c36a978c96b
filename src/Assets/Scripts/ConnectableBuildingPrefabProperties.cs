/*
 * Hides both connector objects on the first Start. PrepareForPooling clears the flag so that the
 * next Start call hides them again on a reused instance.
 */
using UnityEngine;

public class ConnectableBuildingPrefabProperties : MonoBehaviour {

    public GameObject rightConnector;
    public GameObject topConnector;

    private bool started = false;

	// Use this for initialization
	public void Start () {
        if (!started)
        {
            started = true;

            this.rightConnector.SetActive(false);
            this.topConnector.SetActive(false);
        }
	}

    public void PrepareForPooling()
    {
        started = false;
    }
}
