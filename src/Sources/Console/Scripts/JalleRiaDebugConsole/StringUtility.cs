/// <summary>
/// Text helpers of the debug tools.
/// </summary>
public static class StringUtility
{
    public static string FormatJSON(string rawJSON, string INDENT_STR)
    {
        return LogOld.InnerCode.FormatJSON(rawJSON, INDENT_STR);
    }

    /// <summary>
    /// The object's text, "null" for none.
    /// </summary>
    public static string ToStringSafe(this object t_Object)
    {
        return t_Object == null ? "null" : t_Object.ToString();
    }
}
