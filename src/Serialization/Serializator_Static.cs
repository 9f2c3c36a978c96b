/*
 * Turns any object into bytes or a Base64 string and back using the VoxelBusters binary
 * serializer. GameObject and MonoBehaviour values are routed through
 * PolySerializer_ObjectReference, so Unity objects are written as reference keys held by an
 * IPolyReferencesHost rather than by content. Each byte-level call saves the extensions registered
 * for those two types, installs the reference extension, runs, and restores the saved extensions
 * in finally. The string overloads wrap the byte ones with Base64 and never compress.
 */
using System;
using System.Linq;
using VoxelBusters.RuntimeSerialization;
using VoxelBusters.RuntimeSerialization.Internal;
using JalleRia;
using JalleRia.PolySerialization;
using JalleRia.Serialization.PolySerialization.Gates;
using UnityEngine;

public static class Serializer_Poly
{    

    public static string Serialize(this object t_Value, IPolyReferencesHost t_ReferencesHost = null)
    {
        return Serialize(string.Empty, t_Value, t_ReferencesHost);
    }



    public static byte[] Serialize(string t_lp_PathPrefix, object t_Value, IPolyReferencesHost t_ReferencesHost, bool t_bl_Compress)
    {

        // These are saved before being replaced so that finally can put them back even if
        // serialization throws.
        var tmpUOE = RSExtensionManager.GetExtension(typeof(GameObject));
        var tmpMUE = RSExtensionManager.GetExtension(typeof(MonoBehaviour));

        PolySerializer_ObjectReference ExtensionHost = new PolySerializer_ObjectReference(t_ReferencesHost, t_lp_PathPrefix);

        RSExtensionManager.RemoveExtension(typeof(GameObject));
        RSExtensionManager.RemoveExtension(typeof(MonoBehaviour));

        RSExtensionManager.AddNewExtension(typeof(GameObject), ExtensionHost);
        RSExtensionManager.AddNewExtension(typeof(MonoBehaviour), ExtensionHost);

        RSExtensionManager.AddNewExtension(typeof (AnimationCurve), new AnimationCurveRSExtensions());
        RSExtensionManager.AddNewExtension(typeof (Keyframe), new KeyframeRSExtensions());

        try
        {
            if (m_binarySerializer == null)
                m_binarySerializer = new BinarySerializer();

            var _bytes = m_binarySerializer.Serialize(t_Value, typeof(object));
		
            OnSerializationFinished(null, t_Value);


            // Deserialize has to be called with the same compress flag for the bytes to be
            // unzipped.
            if (t_bl_Compress)
                return CompressionUtility.Zip(_bytes);
            else
                return _bytes;
        }
        finally
        {
            RSExtensionManager.RemoveExtension(typeof(GameObject));
            RSExtensionManager.RemoveExtension(typeof(MonoBehaviour));

            RSExtensionManager.AddNewExtension(typeof(GameObject), tmpUOE);
            RSExtensionManager.AddNewExtension(typeof (MonoBehaviour), tmpMUE);
        }
    }

    /// <summary>
    /// This is the form PolyProperty.Set stores in RawValue, using the property Key as the prefix.
    /// </summary>
    public static string Serialize(string t_lp_PathPrefix, object t_Value, IPolyReferencesHost t_ReferencesHost)
    {
        var _bytes = Serialize(t_lp_PathPrefix, t_Value, t_ReferencesHost, false);

        // Возвращает строку в Base64 кодировке
        return Convert.ToBase64String(_bytes);
    }

    public static T Deserialize<T>(byte[] t_Bytes, IPolyReferencesHost t_ReferencesHost, bool t_bl_Compress)
    {
        var retValue = default(T);


        // An empty prefix is enough here, because the prefix only feeds AddReference when writing.
        PolySerializer_ObjectReference ExtensionHost=new PolySerializer_ObjectReference(t_ReferencesHost, string.Empty);

        var tmpUOE = RSExtensionManager.GetExtension(typeof(GameObject));
        var tmpMUE = RSExtensionManager.GetExtension(typeof(MonoBehaviour));

        RSExtensionManager.RemoveExtension(typeof(GameObject));
        RSExtensionManager.RemoveExtension(typeof(MonoBehaviour));

        RSExtensionManager.AddNewExtension(typeof(GameObject), ExtensionHost);
        RSExtensionManager.AddNewExtension(typeof(MonoBehaviour), ExtensionHost);

        RSExtensionManager.AddNewExtension(typeof(AnimationCurve), new AnimationCurveRSExtensions());
        RSExtensionManager.AddNewExtension(typeof(Keyframe), new KeyframeRSExtensions());
        try
        {
            if (m_binaryDeserializer == null)
                m_binaryDeserializer = new BinaryDeserializer();
		
		
            var data = t_Bytes;

            if (t_bl_Compress)
                data = CompressionUtility.Unzip(data);

            var resultObj = m_binaryDeserializer.Deserialize(data, retValue);

            OnDeserializationFinished(null, resultObj);

            retValue = resultObj;
        }
        finally
        {
            RSExtensionManager.RemoveExtension(typeof(GameObject));
            RSExtensionManager.RemoveExtension(typeof(MonoBehaviour));

            RSExtensionManager.AddNewExtension(typeof(GameObject), tmpUOE);
            RSExtensionManager.AddNewExtension(typeof (MonoBehaviour), tmpMUE);
        }

        return retValue;
    }

    public static T Deserialize<T>(string t_lp_SourceString, IPolyReferencesHost t_ReferencesHost)
    {
        // Null or empty input returns default(T) without touching the extension registry, so an
        // unset RawValue reads back as null.
        if (string.IsNullOrEmpty(t_lp_SourceString))
        {
            return default(T);
        }

        var bytes = Convert.FromBase64String(t_lp_SourceString);
        return Deserialize<T>(bytes, t_ReferencesHost, false);
    }

    /// <summary>
    /// These are created on first use and then reused by every call. The extension registry they
    /// use is global while a swap is in place.
    /// </summary>
    private static BinarySerializer m_binarySerializer{ get; set; }
    private static BinaryDeserializer m_binaryDeserializer { get; set; }



    private static void OnSerializationFinished(string _key, object _object)
    {
    }

    private static void OnDeserializationFinished(string _key, object _object)
    {
    }
}
