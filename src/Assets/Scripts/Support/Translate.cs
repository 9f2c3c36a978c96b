/*
 * Static translation helpers that resolve a key through GlobalController and then substitute
 * placeholders. Time unit words are cached once by InitTimeTranslation and read through the
 * properties, which are null until it runs.
 */
using UnityEngine;

public class Translate
{
	static string day, hour, minute, second;
	public static string Day   { get { return day;    } }
	public static string Hour  { get { return hour;   } }
	public static string Minute{ get { return minute; } }
	public static string Second{ get { return second; } }
	
	public static void InitTimeTranslation()
	{
		day = Translate.Simple("Info.Day"   ,false);
		hour = Translate.Simple("Info.Hour" ,false);
		minute = Translate.Simple("Info.Minute" ,false);
		second = Translate.Simple("Info.Second" ,false);
	}
	
	public static string Simple(string key, bool skipDebug = false, bool loadAllTranslations = false)
	{
		return GlobalController._DontUseThisMethod(key);
	}
	public static string Multiline(string key, string replacement = "\n")
	{
		string translation = Simple(key);
		// Turns literal backslash-n sequences in the stored text into the replacement, a newline
		// by default.
		return translation.Replace("\\n",replacement);
	}
	
	public static string Var(string key, string varValue)
	{
		string translation;
		translation = Simple(key);
		return translation.Replace("{var}", varValue); 
	}
	public static string VarMultiline(string key, string varValue)
	{
		string translation;
		translation = Multiline(key);
		return translation.Replace("{var}", varValue); 
	}
	
	public static string WithParams(string key, params object[] parameters) {
        string translation = Simple(key);

        if (translation == null) {
            return null;
        }
        // Placeholders are positional; a null argument leaves its placeholder in place, so "{0} of
        // {1}" with 3 and null gives "3 of {1}".
        for (int i = 0; i < parameters.Length; ++i) {
            if (parameters[i] == null)
                continue;
            translation = translation.Replace("{" + i + "}", parameters[i].ToString());
        }
        return translation;
    }
	public static string WithParamsMultiline(string key, params object[] parameters) {
		// Newlines are expanded after parameter substitution here, so a backslash-n inside
		// parameter text becomes a newline too.
		return Translate.WithParams(key,parameters).Replace("\\n", "\n");
	}
}
