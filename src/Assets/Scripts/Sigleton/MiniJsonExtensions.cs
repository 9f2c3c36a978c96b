/*
 * String extension shortcuts over MiniJSON: they serialize a string dictionary, or parse text and
 * cast the result, yielding null when the top-level JSON has a different shape.
 */
using MiniJSON;
using System.Collections;
using System.Collections.Generic;

public static class MiniJsonExtensions
{
	public static string toJsonString(this IDictionary<string, string> obj)
	{
		return Json.Serialize(obj);
	}

	public static IDictionary<string, object> toJsonDict(this string json)
	{
		return Json.Deserialize(json) as IDictionary<string, object>;
	}

	public static IEnumerable<object> toJsonArray(this string json)
	{
		return Json.Deserialize(json) as IEnumerable<object>;
	}
}
