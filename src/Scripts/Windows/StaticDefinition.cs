using UnityEngine;

/// <summary>
/// Shared constant values, and the identifier of this device.
/// </summary>
public static class StaticDefinition
{
    public static readonly Vector3 Vector3Zero = new Vector3(0f, 0f, 0f);
    public static readonly Vector3 Vector3One = new Vector3(1f, 1f, 1f);
    public static readonly Vector3 Vector3Up = new Vector3(0f, 1f, 0f);

    /// <summary>
    /// Identifies this device to the server (sent with the logout message, compared with the one received).
    /// </summary>
    public static string GetDeviceID() {
        return SystemInfo.deviceUniqueIdentifier;
    }
}
