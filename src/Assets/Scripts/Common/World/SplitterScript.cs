/*
 * Puts up to two objects under the two host slots.
 */
using UnityEngine;

class SplitterScript : MonoBehaviour
{
    public GameObject AHost;
    public GameObject BHost;

    public void SetOr(GameObject orA, GameObject orB)
    {
        // Null or destroyed objects are skipped. Because SetParent keeps local values, each object
        // ends at its host's origin.
        if (orA)
        {
            orA.transform.localPosition = StaticDefinition.Vector3Zero;
            orA.transform.SetParent(AHost.transform, false);
        }
        if (orB)
        {
            orB.transform.localPosition = StaticDefinition.Vector3Zero;
            orB.transform.SetParent(BHost.transform, false);
        }
    }
}
