using UnityEngine;

/// <summary>
/// The ice effect laid on a unit frozen by an ultra boss buff; it goes away when the freeze ends.
/// </summary>
public class Frozen : MonoBehaviour
{
    public void SetFreezeDuration(float duration)
    {
        Destroy(gameObject, duration);
    }
}
