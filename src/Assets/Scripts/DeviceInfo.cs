/*
 * Exposes six device details as static read-only strings; each one passes its own InfoType value
 * to LORLEZAExternalPluginsWrapper.GetInfo and returns the result unchanged.
 */
using UnityEngine;

/// <summary>
/// Holds no state and caches nothing, so every property read calls the wrapper again; callers that
/// read a value repeatedly can keep their own copy.
/// </summary>
public class DeviceInfo {

    public static string Manufacturer {
        get {
            return LORLEZAExternalPluginsWrapper.GetInfo(LORLEZAExternalPluginsWrapper.InfoType.MANUFACTURER);
        }
    }

    public static string Brand {
        get {
            return LORLEZAExternalPluginsWrapper.GetInfo(LORLEZAExternalPluginsWrapper.InfoType.BRAND);
        }
    }

    public static string Model {
        get {
            return LORLEZAExternalPluginsWrapper.GetInfo(LORLEZAExternalPluginsWrapper.InfoType.MODEL);
        }
    }

    public static string Product {
        get {
            return LORLEZAExternalPluginsWrapper.GetInfo(LORLEZAExternalPluginsWrapper.InfoType.PRODUCT);
        }
    }

    public static string Release {
        get {
            return LORLEZAExternalPluginsWrapper.GetInfo(LORLEZAExternalPluginsWrapper.InfoType.RELEASE);
        }
    }

    /// <summary>
    /// Comes back as a string like the others, so a numeric comparison needs parsing first.
    /// </summary>
    public static string SDK_INT {
        get {
            return LORLEZAExternalPluginsWrapper.GetInfo(LORLEZAExternalPluginsWrapper.InfoType.SDK_INT);
        }
    }

}
