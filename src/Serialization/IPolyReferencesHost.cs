namespace JalleRia.PolySerialization
{
    /// <summary>
    /// Keeps the Unity objects that serialized data refers to, under the keys written in its place.
    /// </summary>
    public interface IPolyReferencesHost
    {
        string AddReference(UnityEngine.Object t_Object, string t_lp_Path);

        UnityEngine.Object GetReference(string t_lp_ReferenceKey);
    }
}
