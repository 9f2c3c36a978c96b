namespace JalleRia.PolySerialization
{
    /// <summary>
    /// Builds the dotted paths under which the serialized values keep their references.
    /// </summary>
    public static class PathesUtility
    {
        public static string NextProperty(string t_lp_Path, string t_lp_Property)
        {
            if (string.IsNullOrEmpty(t_lp_Path))
                return t_lp_Property;
            if (string.IsNullOrEmpty(t_lp_Property))
                return t_lp_Path;
            return t_lp_Path + "." + t_lp_Property;
        }
    }
}
