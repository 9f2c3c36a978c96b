using UnityEngine;

/// <summary>
/// Super mono behaviour.
/// </summary>
public abstract class SuperMonoBehaviour : MonoBehaviour
{	

}
