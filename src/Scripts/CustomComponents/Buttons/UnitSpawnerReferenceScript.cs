/*
 * Only holds two public GameObject references and has no behaviour of its own.
 */
using UnityEngine;

public class UnitSpawnerReferenceScript : MonoBehaviour
{
    public GameObject ShaderClippingArea;
    public GameObject Container;
}
