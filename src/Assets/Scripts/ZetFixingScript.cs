/*
 * On start, sets each listed object's local Z to its paired value while keeping X and Y, then
 * destroys this component so the work runs once.
 */
using UnityEngine;

public class ZetFixingScript : MonoBehaviour
{

    public ObjectToZetPair[] dataToSet;

    private void Start() {
        foreach (ObjectToZetPair pair in dataToSet)
        {
            pair.theObject.transform.localPosition = new Vector3(pair.theObject.transform.localPosition.x, pair.theObject.transform.localPosition.y, pair.theZet);
        }
        Destroy(this);
    }

    [System.Serializable]
    public class ObjectToZetPair {
        public GameObject theObject;
        public float theZet;
    }
}
