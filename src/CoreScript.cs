/*
 * Runs an enumerator to completion synchronously, discarding every yielded value.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class CoroutineStarter : MonoBehaviour {
    public void RunAllAtOnce(IEnumerator ienumerator) {
        while (ienumerator.MoveNext()) {

        }
    }
}
