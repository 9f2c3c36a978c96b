/*
 * Forwards Unity's per-frame Update to LogOld.UpdateLocalWriter.
 */
using UnityEngine;


public class LocalWriterManager : MonoBehaviour
{
    private void Update()
    {
        LogOld.UpdateLocalWriter();
    }
}
