/*
 * Destroys its GameObject DelayInSeconds seconds after Start runs.
 */
using UnityEngine;

public class SelfDestructScript : MonoBehaviour
{

    public float DelayInSeconds = 1.0f;

    void Start()
    {
        Destroy(gameObject, DelayInSeconds);
    }
}
