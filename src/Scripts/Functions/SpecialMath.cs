using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

/*/////////////////////////////////////////////////////
This class holds general math functions which might come
in handy anywhere
/////////////////////////////////////////////////////*/
public static class SpecialMath
{
	// Z multiplier used for Z axis ordering
	public const float Z_OFFSET = 200;
	public const float Z_MULTIPLIER = 0.1f;

	// Offsets
	public const float Z_RUBBLE = 9050f; // 9099 - 9050
	public const float Z_BUILDING_BACKITEM = 9110f;
	public const float Z_BUILDING_SHADOW = 9120f;
	public const float Z_OVALS = 9140f;
	public const float Z_BASE = 9150f; // 9199 - 9150
	public const float Z_MOATS = 9190f; // -20 for attack range indicator
	public const float Z_UNIT_SHADOW = 9300f;

	private static Dictionary<string, int> SizeDictSmall;
	private static Dictionary<string, int> SizeDictBig;
	private static Dictionary<string, int> MiscDict;

	/// <summary>
	/// Cache of parsed enum values keyed first by the input's ToString text and then by the target
	/// enum type, so each text and type pair goes through Enum.Parse only once. The outer entry is
	/// added before parsing, so text that fails to parse leaves an empty inner dictionary behind.
	/// </summary>
	private static Dictionary<string, Dictionary<Type, object>> allEnums = new Dictionary<string, Dictionary<Type, object>>();

	public static bool RectangleCollision(Rect rect, Vector2 point)
	{
		// Treats the point as a zero-size rectangle and reuses the overlap test, so a point
		// exactly on an edge counts as inside; e.g. rect (0,0,10,10) contains (10,5).
		return RectangleCollision(rect.x, rect.y, rect.width, rect.height, point.x, point.y, 0, 0);
	}

    public static bool CircleCollision(float posX1, float posY1, float posX2, float posY2, float range)
    {
        // Compares squared distance with squared range so no square root is needed. The boundary
        // is inclusive: (0,0) and (3,4) with range 5 gives 9+16 <= 25, true. Squaring also makes
        // the sign of range irrelevant.
        float firstThing = Mathf.Pow(posX1 - posX2, 2);
        float secondThing = Mathf.Pow(posY1 - posY2, 2);

        range *= range;

        return firstThing + secondThing <= range;
    }


    /// <summary>
    /// Each rectangle is an origin plus a width and height extending in the positive direction, so
    /// widths and heights are expected to be non-negative. The test reports overlap unless one
    /// rectangle lies entirely beyond the other on some axis, and touching edges count as overlap.
    /// </summary>
    public static bool RectangleCollision(float r1x, float r1y, float r1w, float r1h, float r2x, float r2y, float r2w, float r2h)
    {
        float r1r = r1x + r1w;
        float r1b = r1y + r1h;
        float r2r = r2x + r2w;
        float r2b = r2y + r2h;

        // Separation test, negated; e.g. r1 = (0,0,10,10) and r2.x = 11 makes r2x > r1r, so the
        // result is false.
        return !(r2x > r1r || r2r < r1x || r2y > r1b || r2b < r1y);
    }


    // Angle between 2 points
    // 0 = da right
    // 90 = da up
    public static float AngleBetweenPoints(Vector2 pointA, Vector2 pointB)
    {
        // The difference points from B to A, so the result is the direction of A as seen from B,
        // in degrees between -180 and 180; e.g. A=(0,1), B=(0,0) gives 90. Pass the result to
        // NormaliseAngle to get 0..360.
        Vector2 diff = pointA - pointB;
        return Mathf.Atan2(diff.y, diff.x) * 180 / Mathf.PI;
    }

    // Normalise 360 degrees
    public static float NormaliseAngle(float angle)
    {
        // The C# remainder keeps the sign of the dividend, so -90 % 360 stays -90 and the next
        // step lifts it to 270; 720 becomes 0.
        angle %= 360;
        if (angle < 0)
            angle += 360;
        return angle;
    }

    // Convert pixels to Unity Units
    public static float PixelsSizeToUnity(float pixels)
    {
        // Linear scale by Isometric.scale with no offset, so it converts sizes and distances, not
        // positions.
        return pixels * Isometric.scale;
    }

    public static bool IsNearlyEqual(Vector2 v1, Vector2 v2, float errorMargin)
    {
        // Each axis is tested separately, which gives a square tolerance rather than a circular
        // one. The comparison is strict, so a difference exactly equal to errorMargin is not
        // nearly equal.
        Vector2 diff = new Vector2(Mathf.Abs(v1.x - v2.x), Mathf.Abs(v1.y - v2.y));
        return diff.x < errorMargin && diff.y < errorMargin;
    }

    // Elliptic collision detection with specific isometric map ratio
    public static bool EllipticalCollision(Vector2 point1, Vector2 point2, float radius)
    {
        // The horizontal semi-axis is 4/3 of the vertical one, giving an ellipse wider than it is
        // tall around point1. With radius 3, a=4 and b=3, so a point 4 units to the right is
        // inside (1 <= 1) but a point 4 units up is not. With radius 0 the divisions give infinity
        // or NaN, so the test is false even for identical points.
        float a = radius*4.0f/3.0f;
        float b = radius;

        float x = point2.x - point1.x;
        float y = point2.y - point1.y;

        float firstThing = Mathf.Pow(x/a, 2);
        float secondThing = Mathf.Pow(y/b, 2);

        return firstThing + secondThing <= 1;
    }

    public static float GetAngleBetweenTwoPoints(Vector2 point1, Vector2 point2)
    {
        float xDiff = point2.x - point1.x;
        float yDiff = point2.y - point1.y;
        // Unlike AngleBetweenPoints, the direction runs from point1 to point2 and the result stays
        // in radians, which is the unit RotateVector takes.
        return Mathf.Atan2(yDiff, xDiff);
    }

    /// <summary>
    /// Rotate vector by rad.
    /// Cos 0 + sin 1 = x
    /// Cos 1 - sin 0 = y
    /// </summary>
    public static Vector2 RotateVector(Vector2 vector, float rad)
    {
        // Standard counter-clockwise rotation; e.g. (1,0) rotated by PI/2 gives about (0,1). Both
        // components read the original vector, so x must not be written back into vector before y
        // is computed.
        float x = vector.x*Mathf.Cos(rad) - vector.y*Mathf.Sin(rad);
        float y = vector.x*Mathf.Sin(rad) + vector.y*Mathf.Cos(rad);
        return new Vector2(x, y);
    }

    /// <summary>
    /// Returns distance between two points with awesome optimalization
    /// </summary>
    public static float Distance(float value1, float value2)
    {
        return Mathf.Abs(value1 - value2);
    }
    public static float Distance(Vector2 pointA, Vector2 pointB)
    {
        // Goes through DistanceSquared; callers that only compare distances can call
        // DistanceSquared against a squared threshold and skip the root.
        return Mathf.Sqrt(DistanceSquared(pointA, pointB));
    }
    public static float DistanceSquared(Vector2 pointA, Vector2 pointB)
    {
        Vector2 diff = pointA - pointB;
        return diff.x*diff.x + diff.y*diff.y;
    }



    /*/////////////////////////////////////////////////////
    This class holds general math functions which might come
    in handy anywhere
    /////////////////////////////////////////////////////*/

    /// <summary>
    /// Format integer to format [DD days]:HH:MM:SS
    /// </summary>
    public static string Format(this int time)
    {
        // TimeSpan normalises the seconds, so 3725 becomes 1 hour, 2 minutes, 5 seconds and the
        // hours branch joins 1, 2, 5 with the Translate unit labels. Each branch shows three units
        // starting from the largest non-zero one, so the days branch leaves the seconds out.
        TimeSpan timeSpan = new TimeSpan(0, 0, time);

        if (timeSpan.Days != 0) // return Days
        {
            return string.Format("{0:0}" + Translate.Day + "{1:0}" + Translate.Hour + "{2:0}" + Translate.Minute, timeSpan.Days, timeSpan.Hours, timeSpan.Minutes);
        }
        else if (timeSpan.Hours != 0) // return Hours
        {
            return string.Format("{0:0}" + Translate.Hour + "{1:0}" + Translate.Minute + "{2:0}" + Translate.Second, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }
        else if (timeSpan.Minutes != 0) // return Minutes
        {
            return string.Format("{0:0}" + Translate.Minute + "{1:0}" + Translate.Second, timeSpan.Minutes, timeSpan.Seconds);
        }

        // Else return Seconds
        return string.Format("{0:0}" + Translate.Second, timeSpan.Seconds);
    }

    // Don't write 0s (0 Days 0 Hours) -> Write (Days Hours)
    public static string FormatNoZeros(this int time)
    {
        // Each non-zero unit is appended in order, so 3605 gives hours followed by seconds with no
        // minutes part. Seconds are also written when nothing else was, so 0 yields the
        // zero-second label instead of an empty string.
        string result = string.Empty;
        TimeSpan timeSpan = new TimeSpan(0, 0, time);
        if (timeSpan.Days != 0) // return Days
        {
            result += string.Format("{0:0}" + Translate.Day, timeSpan.Days);
        }
        if (timeSpan.Hours != 0) // return Hours
        {
            result += string.Format("{0:0}" + Translate.Hour, timeSpan.Hours);
        }
        if (timeSpan.Minutes != 0) // return Minutes
        {
            result += string.Format("{0:0}" + Translate.Minute, timeSpan.Minutes);
        }

        // Else return Seconds
        if (timeSpan.Seconds != 0 || string.IsNullOrEmpty(result))
        {
            result += string.Format("{0:0}" + Translate.Second, timeSpan.Seconds);
        }
        return result;
    }

    // Output format: 
    // 1 second = 1s
    // 1 minute = 1m0s
    // 1 hour = 1h0m
    // 1 day = 1d0h

    public static string FormatShort(int time)
    {
        // Shows two units starting from the largest non-zero one, zeros included, or seconds
        // alone; e.g. 90061 gives 1 day and 1 hour. Minutes and seconds are dropped whenever days
        // are present.
        TimeSpan timeSpan = new TimeSpan(0, 0, time);
        if (timeSpan.Days != 0) // return Days
        {
            return string.Format("{0:0}" + Translate.Day, timeSpan.Days) + string.Format("{0:0}" + Translate.Hour, timeSpan.Hours);
        }
        if (timeSpan.Hours != 0) // return Hours
        {
            return string.Format("{0:0}" + Translate.Hour, timeSpan.Hours) + string.Format("{0:0}" + Translate.Minute, timeSpan.Minutes);
        }
        if (timeSpan.Minutes != 0) // return Minutes
        {
            return string.Format("{0:0}" + Translate.Minute, timeSpan.Minutes) + string.Format("{0:0}" + Translate.Second, timeSpan.Seconds);
        }

        // Else return Seconds
        return string.Format("{0:0}" + Translate.Second, timeSpan.Seconds);
    }

    /// <summary>
    /// Tries to parse object to typeof(T) enum
    /// </summary>
    public static T ToEnum<T>(this object value)
    {
        // Fuck Bottles
        if (typeof (T) == typeof (Bottle))
        {
            // Bottle values are parsed by BottleManager.ParseBottle instead of the enum cache. The
            // cast through object is needed because T is not known to be Bottle at compile time.
            return (T) (object) BottleManager.ParseBottle(value);
        }

        return ToEnumUnsafe<T>(value);
    }

    /// <summary>
    /// Tries to parse object to typeof(T) enum but doesn't check for Bottles. Causes ArgumentException if doesn't exist.
    /// </summary>
    public static T ToEnumUnsafe<T>(object value)
    {
        // value.ToString() is the cache key, so value must not be null, and an int 3 and a string
        // "3" share one entry. Enum.Parse ignores case here while the key is exact text, so "gold"
        // and "GOLD" are cached separately but map to the same member. Numeric text parses to that
        // number even when no member has it.
        string name = value.ToString();
        if (!allEnums.ContainsKey(name))
            allEnums.Add(name, new Dictionary<Type, object>());


        Type type = typeof (T);
        // When the text names no member, Enum.Parse throws before Add runs, so no bad value is
        // cached and a later call with the same text throws again.
        if (!allEnums[name].ContainsKey(type))
            allEnums[name].Add(type, Enum.Parse(type, name, true));

        return (T)allEnums[name][type];
    }

	public static ReferenceDictionary.REFERENCE_KEY ToReferenceKey(this object value)
	{
		try
		{
			// Any failure, including a null value, is logged and mapped to MISSING_REFERENCE, so
			// callers get a usable key and never see the exception.
			return ToEnum<ReferenceDictionary.REFERENCE_KEY>(value);
		}
		catch (Exception)
		{
			Debug.Log("ReferenceDictionary> Reference key '" + value + "' is missing!");
			return ReferenceDictionary.REFERENCE_KEY.MISSING_REFERENCE;
		}
	}

    /// <summary>
    /// Tries to parse object to typeof(T) enum with default value
    /// </summary>
    public static T ToEnum<T>(this object value, T defaultValue)
    {
        try
        {
            // Every exception is caught here, including an unknown name, a null value and a failed
            // Bottle parse, so defaultValue covers all of them.
            return ToEnum<T>(value);
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// Extracts dictionary value or returns default value if the key is missing
    /// </summary>
    public static int ToIntExists(IDictionary<string, object> dict, string key, int defaultValue)
    {
        // A present key is converted with ToInt and its own fallback of 0, independent of
        // defaultValue, which applies only when the key is absent. A present key holding null
        // makes ToInt throw.
        if (dict.ContainsKey(key))
            return ToInt(dict[key], 0);
        return defaultValue;
    }

    /// <summary>
    /// Extracts dictionary value or returns default value if the key is missing
    /// </summary>
    public static long ToLongExists(IDictionary<string, object> dict, string key, long defaultValue)
    {
        // Only a missing key falls back. A present value that cannot be parsed, or is null, throws
        // from ToLong.
        if (dict.ContainsKey(key))
            return ToLong(dict[key]);
        return defaultValue;
    }

    /// <summary>
    /// Extracts dictionary value or returns default value if the key is missing
    /// </summary>
    public static bool ToBoolExists(IDictionary<string, object> dict, string key, bool defaultValue)
    {
        // bool.Parse accepts "True" or "false" in any case, with surrounding whitespace, but
        // numeric text such as "1" throws FormatException.
        if (dict.ContainsKey(key))
            return ToBool(dict[key]);
        return defaultValue;
    }

    /// <summary>
    /// Extracts dictionary value or returns default value if it's missing
    /// </summary>
    public static int TryToIntCheckNaN(IDictionary<string, object> json, string key, int defaultValue = 0)
    {
        // A missing key and a null value both fall back. Anything else goes through TryToInt, so
        // unparsable text and a double NaN, which makes Convert.ToInt32 throw OverflowException,
        // also yield defaultValue.
        if (json.ContainsKey(key) && json[key] != null)
        {
            return TryToInt(json[key], defaultValue);
        }
        return defaultValue;
    }

    /// <summary>
    /// Safe version of ToInt. Returns default value if it fails
    /// </summary>
    public static int TryToInt(this object value, int defaultValue)
    {
        try
        {
            // ToInt is called with its own default of 0, so empty text returns 0. defaultValue is
            // returned only when an exception is thrown: null, non-numeric text or a value outside
            // the int range.
            return ToInt(value);
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// Converts an object to int
    /// </summary>
    public static int ToInt(this object value, int defaultValue = 0)
    {
        // A boxed double goes through Convert.ToInt32, which rounds half to even (2.5 gives 2, 3.5
        // gives 4) instead of truncating. Any other type is parsed from its text, so a float 2.5f
        // or the text "2.5" throws FormatException.
        if (value is double)
            return Convert.ToInt32((double) value);

        string str = value.ToString();
        // Only empty text yields defaultValue. Whitespace-only text is not empty and makes
        // int.Parse throw.
        return string.IsNullOrEmpty(str) ? defaultValue : int.Parse(value.ToString());
    }

    /// <summary>
    /// Converts an object to float
    /// </summary>
    public static float ToFloat(this object value)
    {
        // A boxed double is narrowed directly. Other values are parsed from their text with the
        // current culture, so the decimal separator expected in the text depends on it.
        if (value is double)
            return Convert.ToSingle((double) value);
        return float.Parse(value.ToString());
    }

    /// <summary>
    /// Converts an object to float with default value
    /// </summary>
    public static float ToFloat(this object value, float defaultValue)
    {
        if (value is double)
            return Convert.ToSingle((double) value);

        string str = value.ToString();
        // Same rule as ToInt: empty text gives defaultValue, and any other unparsable text throws.
        return string.IsNullOrEmpty(str) ? defaultValue : float.Parse(value.ToString());
    }

    public static double TryToDouble(object value, double defaultValue)
    {
        try
        {
            // Only FormatException is caught, so a null value still throws NullReferenceException
            // out of this method.
            return ToDouble(value);
        }
        catch (FormatException)
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// Converts an object to double
    /// </summary>
    public static double ToDouble(this object value)
    {
        // A boxed double passes through unchanged. Every other type, int and float included, is
        // converted through its text.
        if (value is double)
            return (double) value;

        return double.Parse(value.ToString());
    }

    public static double ToDouble(this object value, double defaultValue)
    {
        if (value is double)
            return Convert.ToDouble((double) value);

        // Empty text gives defaultValue; the double branch above returns the value unchanged.
        string str = value.ToString();
        return string.IsNullOrEmpty(str) ? defaultValue : double.Parse(value.ToString());
    }

    /// <summary>
    /// Converts an object to long
    /// </summary>
    public static long ToLong(this object value)
    {
        // Convert.ToInt64 rounds half to even and throws OverflowException for doubles outside the
        // long range.
        if (value is double)
            return Convert.ToInt64((double) value);

        return long.Parse(value.ToString());
    }

    /// <summary>
    /// Converts an object to ulong
    /// </summary>
    public static ulong ToULong(object value)
    {
        // A double that rounds below zero throws OverflowException; e.g. -1.0 throws while -0.4
        // rounds to 0.
        if (value is double)
            return Convert.ToUInt64((double) value);

        return ulong.Parse(value.ToString());
    }

    /// <summary>
    /// Converts an object to uint
    /// </summary>
    public static uint ToUInt(this object value)
    {
        // Same rules as ToULong, limited to the uint range.
        if (value is double)
            return Convert.ToUInt32((double) value);

        return uint.Parse(value.ToString());
    }

    /// <summary>
    /// Converts an object to short
    /// </summary>
    public static short ToShort(object value)
    {
        // The result must fit -32768..32767. Doubles are rounded first, and values outside that
        // range throw OverflowException.
        if (value is double)
            return Convert.ToInt16((double) value);

        return short.Parse(value.ToString());
    }

    /// <summary>
    /// Converts an object to byte
    /// </summary>
    public static byte ToByte(object value)
    {
        // Doubles are rounded before the range check, so 255.4 gives 255 while 255.6 rounds to 256
        // and throws OverflowException.
        if (value is double)
            return Convert.ToByte((double) value);

        return byte.Parse(value.ToString());
    }

    /// <summary>
    /// Converts an object to bool
    /// </summary>
    public static bool ToBool(this object value)
    {
        // There is no numeric branch, so 1, 1.0 or "1" throws FormatException; only true or false
        // text parses.
        return bool.Parse(value.ToString());
    }

    /// <summary>
    /// Converts dictionary to EnumWithValue
    /// </summary>
    public static EnumWithValue<T> ToEnumWithValue<T>(IDictionary<string, object> data, string keyTag, string valueTag)
    {
        // Both tags must be present, otherwise the indexer throws KeyNotFoundException. The key is
        // parsed with ToEnum, Bottle handling included, and the value with ToInt and a fallback of
        // 0.
        return new EnumWithValue<T>(ToEnum<T>(data[keyTag]), ToInt(data[valueTag], 0));
    }

    /// <summary>
    /// Converts enumarable to EnumWithValue array
    /// </summary>
    public static EnumWithValue<T>[] ToEnumWithValueArray<T>(IEnumerable<object> data, string keyTag, string valueTag)
    {
        List<EnumWithValue<T>> items = new List<EnumWithValue<T>>();

        // The foreach casts each element to a dictionary, so an element of any other type throws
        // InvalidCastException. Input order is kept in the array.
        foreach (IDictionary<string, object> item in data)
        {
            items.Add(ToEnumWithValue<T>(item, keyTag, valueTag));
        }

        return items.ToArray();
    }

    /// <summary>
    /// Prints value as error
    /// </summary>
    public static void ToProblem(object value)
    {
        // ToString runs before logging, so a null value throws instead of logging.
        Debug.LogError(value.ToString());
    }

    /// <summary>
    /// Extracts dictionary value, if not entry it, returns 0
    /// </summary>
    public static int ExtractInt(this IDictionary<string, object> json, string key)
    {
        // A missing key gives 0; a present key holding null throws from ToInt.
        return json.ContainsKey(key) ? ToInt(json[key], 0) : 0;
    }

    /// <summary>
    /// Converts number to easy reading format: 1000 -> 1.000
    /// </summary>
    public static string SmartFormat(int num)
    {
        // "N0" rounds to a whole number and groups digits with the current culture's separator.
        // The Replace turns commas into dots, so under comma grouping 1234567 becomes 1.234.567,
        // and other separators are left as they are.
        return num.ToString("N0").Replace(",", ".");
    }

    public static bool UpdateEasing(EasingManager.EasingDelegate easing, out float value, ref float currTime, float startValue, float change, float duration)
    {
        // currTime belongs to the caller and must be reset to 0 before the easing is reused.
        // Because it advances by Time.deltaTime, the method is meant to be called once per frame;
        // calling it twice in a frame advances time twice.
        bool complete = false;
        currTime += Time.deltaTime;
        // Clamping to duration makes the last call evaluate the easing exactly at its end; e.g.
        // duration 1, currTime 0.98 and deltaTime 0.05 give currTime 1 and a return of true.
        if (currTime >= duration)
        {
            currTime = duration;
            complete = true;
        }

        value = easing(currTime, startValue, change, duration);
        return complete;
    }

    public static float EasingLerp(float currTime, float startValue, float change, float duration)
    {
        // Mathf.Lerp clamps its factor to 0..1, so times before 0 or past duration stay at the
        // start or end value.
        return Mathf.Lerp(startValue, startValue + change, currTime/duration);
    }

    // Bouncy easing        
    public static float EasingBounceOut(float currTime, float startValue, float change, float duration)
    {
        // currTime is normalised to 0..1 in place, and each branch evaluates one arc of the
        // bounce. Inside a branch, local and currTime hold the same shifted time, so their product
        // is that value squared. At t=0 the result is startValue and at t=1 it is startValue +
        // change.
        if ((currTime /= duration) < (1/2.75f))
        {
            return change * (7.5625f * currTime * currTime) + startValue;
        }
        if (currTime < (2/2.75f))
        {
            float local = (currTime -= (1.5f/2.75f));
            return change * (7.5625f * local * currTime + .75f) + startValue;
        }
        if (currTime < (2.5/2.75))
        {
            float local = (currTime -= (2.25f/2.75f));
            return change * (7.5625f*local*currTime + .9375f) + startValue;
        }
        else
        {
            float local = (currTime -= (2.625f/2.75f));
            return change * (7.5625f*local*currTime + .984375f) + startValue;
        }
    }
    public static float EasingBounceIn(float currTime, float startValue, float change, float duration)
    {
        // Mirrors BounceOut in both time and value: currTime 0 evaluates BounceOut at its end
        // (change) and returns startValue, and currTime = duration evaluates it at 0 and returns
        // startValue + change.
        return change - EasingBounceOut(duration - currTime, 0, change, duration) + startValue;
    }

    // Quadratic ease functions
    public static float EasingQuadOut(float currTime, float startValue, float change, float duration)
    {
        currTime /= duration;
        // currTime*(2 - currTime) rises quickly and flattens at the end; halfway through, the
        // result has covered 0.75 of change.
        return -change * currTime * (currTime - 2) + startValue;
    }
    public static float EasingQuadIn(float currTime, float startValue, float change, float duration)
    {
        currTime /= duration;
        // Squared progress starts slowly; halfway through, the result has covered 0.25 of change.
        return change * currTime * currTime + startValue;
    }

    // Shaking function with out and in easing used to shaking UI elements n stuff
    public static float EasingShakeSingle(float currTime, float startValue, float amplitude, float duration)
    {
        // The duration is split into four equal quarters: rise to startValue + amplitude, return,
        // fall to startValue - amplitude, return. Each quarter starts where the previous one
        // ended, so the curve is continuous. With duration 1 and currTime 0.3, phase is 1 and
        // phaseTime 0.05, giving startValue + 0.96 * amplitude.
        float realDuration = duration/4;

        int phase = (int) (currTime/realDuration);
        float phaseTime = currTime - realDuration*phase;

        switch (phase)
        {
            case 0: // Increase out
                return EasingQuadOut(phaseTime, startValue, amplitude, realDuration);

            case 1: // Increase in
                return EasingQuadIn(phaseTime, startValue + amplitude, -amplitude, realDuration);

            case 2: // Decrease out
                return EasingQuadOut(phaseTime, startValue, -amplitude, realDuration);

            case 3: // Decrease in
                return EasingQuadIn(phaseTime, startValue - amplitude, amplitude, realDuration);

            // currTime at or past duration gives phase 4 or more, so the value rests at
            // startValue.
            default:
                return startValue;
        }
    }

    // Multiple waves where each wave has decreasing amplitude
    // Duration should be [0.01, INF)
    public static float EasingShakeDescending(float currTime, float startValue, float amplitude, float duration)
    {
        // Last % when the wave/phase ends
        float[] phasePortions = new float[] {0.445f, 0.755f, 1};
        // The fractions are cumulative end points, so the three waves take 44.5%, 31% and 24.5% of
        // duration at 1, 0.7 and 0.55 of amplitude. Each wave is a full EasingShakeSingle over its
        // own span, so the value passes through startValue between waves. With duration 2 and
        // currTime 1.2, the second wave runs from 0.89 to 1.51 and is evaluated at 0.31.
        float previousPhaseEnd = 0;
        for (int i = 0; i < phasePortions.Length; i++)
        {
            float phaseEnd = phasePortions[i]*duration;
            // The strict comparison gives a time that lands exactly on a boundary to the earlier
            // wave, where EasingShakeSingle is past its end and returns startValue.
            if (currTime > phaseEnd) // If this wave isn't the one, pass
            {
                previousPhaseEnd = phaseEnd;
                continue;
            }

            float[] phaseAmplituteModifiers = new[] {1f, 0.7f, 0.55f};
            return EasingShakeSingle(currTime - previousPhaseEnd, startValue, amplitude*phaseAmplituteModifiers[i], phaseEnd - previousPhaseEnd);
        }

        // Reached only when currTime is beyond duration, so the shake ends at rest.
        return startValue;
    }

    /*/////////////////////////////////////////////////////
    Display numbers funcstions
    EXAMPLES:
    goodLookingRounding: 95033 --> 95 100
    roundTo: 3515 to 100 --> 3600
    roundTo: 3511 to 500 --> 4000
    roundTo: 3555 to 1000 --> 4000
    /////////////////////////////////////////////////////*/
    public static int GoodLookingRounding(float number)
    {
        // Rounds up, never down, to a step chosen by magnitude. The thresholds are strict, so
        // exactly 1000 uses the step of 10 and stays 1000, and 250.1 becomes 260. Values of 100 or
        // less, negatives included, only get a ceiling.
        if (number > 100000) // Round to last 3 digits
        {
            return RoundTo(number, 1000);
        }
        if (number > 1000) // Round to last 2 digits
        {
            return RoundTo(number, 100);
        }
        if (number > 100) // Round to last digit
        {
            return RoundTo(number, 10);
        }

        return Mathf.CeilToInt(number); // No rounding
    }

    public static int RoundTo(float number, int scope)
    {
        // Ceiling to a multiple of scope, so negative numbers move toward zero: -3515 with scope
        // 100 gives ceil(-35.15) = -35, which is -3500. scope must be non-zero.
        return Mathf.CeilToInt(number/scope)*scope;
    }

    // -- Array helpers --

    // Prettify array output
    public static string ArrayToString<T>(T[] array)
    {
        // Each element is appended through its ToString, and a null element appends nothing. The
        // separator follows every element except the last, which is followed by the closing brace;
        // e.g. {1, 2} renders as "{ 1, 2 }".
        StringBuilder builder = new StringBuilder();
        builder.Append("{ ");
        for (int i = 0; i < array.Length; i++)
        {
            builder.Append(array[i]);
            if (i == array.Length - 1)
            {
                builder.Append(" }");
            }
            else
            {
                builder.Append(", ");
            }
        }

        return builder.ToString();
    }

    public static string ArrayToString(IEnumerable<object> array)
    {
        // A separator is written after every element and the trailing one is removed when anything
        // was written; an empty sequence gives "{  }".
        StringBuilder builder = new StringBuilder();
        builder.Append("{ ");
        bool any = false;
        foreach (object obj in array)
        {
            builder.Append(obj);
            builder.Append(", ");
            any = true;
        }

        if (any)
            builder.Remove(builder.Length - 2, 2);

        builder.Append(" }");
        return builder.ToString();
    }

    /// <summary>
    /// Converts all array data to integers.
    /// </summary>
    public static List<int> ToIntList(this object array)
    {
        // The argument must be an IEnumerable<object>, such as a List<object> or a string[]
        // through array covariance. An int[] is not one, so the cast throws InvalidCastException.
        List<int> intList = new List<int>();
        foreach (object o in ((IEnumerable<object>)array))
        {
            intList.Add(ToInt(o));
        }
        return intList;
    }

    /// <summary>
    /// Converts all array data to integers.
    /// </summary>
    public static int[] ToIntArray(this object array)
    {
        // Same conversion as ToIntList; each element goes through ToInt, so doubles are rounded
        // half to even and empty text becomes 0.
        List<int> intList = new List<int>();
        foreach (object o in ((IEnumerable<object>)array))
        {
            intList.Add(ToInt(o));
        }
        return intList.ToArray();
    }

    /// <summary>
    /// Converts all array data to float.
    /// </summary>
    public static float[] ToFloatArray(this object array)
    {
        // Uses ToFloat without a default, so an empty string element makes float.Parse throw.
        List<float> floatList = new List<float>();
        foreach (object o in ((IEnumerable<object>)array))
        {
            floatList.Add(ToFloat(o));
        }
        return floatList.ToArray();
    }

    /// <summary>
    /// Converts all array data to strings.
    /// </summary>
    public static string[] ToStringArray(this object array)
    {
        List<string> strList = new List<string>();
        foreach (object o in ((IEnumerable<object>)array))
        {
            // A null element throws here because ToString is called on it.
            strList.Add(o.ToString());
        }
        return strList.ToArray();
    }

    /// <summary>
    /// Traverses json with order of keys
    /// </summary>
    public static IDictionary<string, object> TraverseJson(IDictionary<string, object> json, params string[] keys)
    {
        // Each key descends one level. A missing key throws KeyNotFoundException, a non-dictionary
        // level throws InvalidCastException, and no keys at all return json itself.
        IDictionary<string, object> temp = json;
        foreach (string key in keys)
        {
            temp = (IDictionary<string, object>)temp[key];
        }

        return temp;
    }

    // Nth root calculator
    public static double NthRoot(double A, float N)
    {
        // Computed as a fractional power: NthRoot(27, 3) is about 3, while a negative A with a
        // non-integer exponent such as NthRoot(-8, 3) gives NaN.
        return Math.Pow(A, 1.0/N);
    }

    /// <summary>
    /// Formats integer to format 12 345
    /// </summary>
    public static string FormatNumber(this int number)
    {
        string negative = string.Empty;
        // The sign is removed and added back so the pattern only formats the magnitude. Spaces in
        // the pattern are literal characters, so leading groups without digits can leave spaces at
        // the front. Those are trimmed before the remaining spaces become the font's space
        // character, giving e.g. -1234567 as -1, 234, 567 joined by that character.
        if (number < 0)
        {
            number *= -1;
            negative = "-";
        }

        // ea60 - special unicode space character generated in font manager
        return negative + number.ToString("### ### ### ##0").TrimStart(' ').Replace(" ", '\uEA60'.ToString());
    }

    /// <summary>
    /// Formats longint to format 12 345
    /// </summary>
    public static string FormatNumber(this long number)
    {
        // Same approach as the int overload; the pattern has 19 digit placeholders, enough for
        // every digit of a long.
        string negative = string.Empty;
		if (number < 0)
		{
			number *= -1;
			negative = "-";
		}

		// ea60 - special unicode space character generated in font manager
		return negative + number.ToString("# ### ### ### ### ### ##0").TrimStart(' ').Replace(" ", '\uEA60'.ToString());
    }

    /// <summary>
    /// Makes big numbers shorter: 100 000 -> 100k
    /// </summary>
    public static string ShortenedNumberNotation(this long number)
	{
		// Uses the largest unit the number reaches and floors to two decimals, so the display
		// never rounds up into the next step. 1999999 gives 1.99M rather than 2M, 1500 gives 1.5k
		// because "0.##" drops trailing zeros, and 999 is printed as is. Negative numbers always
		// take the plain ToString path.
		if (number >= 1000000000000) // Trillion
		{
			double real = number/1000000000000.00;
			return FloorNumberTo2Decimal(real).ToString("0.##") + "T";
		}
		if (number >= 1000000000) // Giga
		{
			double real = number/1000000000.00;
			return FloorNumberTo2Decimal(real).ToString("0.##") + "G";
		}
		if (number >= 1000000) // Mega
		{
			double real = number/1000000.00;
			return FloorNumberTo2Decimal(real).ToString("0.##") + "M";
		}
		if (number >= 1000) // Kilo
		{
			double real = number / 1000.00;
			return FloorNumberTo2Decimal(real).ToString("0.##") + "k";
		}
		return number.ToString();
	}

	public static string ShortenedNumberNotation(this int number)
	{
		// Widens to long so both overloads share one implementation.
		return ShortenedNumberNotation((long)number);
	}

	private static double FloorNumberTo2Decimal(double number)
	{
		// Flooring the value times 100 truncates toward negative infinity; e.g. 1.999 gives 1.99.
		return (Math.Floor(number * 100) / 100);
	}

	public static string BossHealthNotation(long health)
	{
		// Zero and negative health both show the translated dead label instead of a number.
		if (health <= 0)
		{
			return Translate.Simple("BossStatus.Dead");
		}
		return ShortenedNumberNotation(health);
	}

    /// <summary>
    /// Extracts specific amout of time from string
    /// </summary>
    /// <param name="inputString">String to match</param>
    /// <param name="symbol">Symbol assigned to day, hour, minute and second</param>
    private static float ExtractTime(string inputString, string symbol)
    {
        // Matches the first number, with an optional decimal part, that is directly followed by
        // symbol, and returns 0 when there is none. For "1d2.5h" and symbol "h" the match is
        // "2.5h", giving 2.5. A new compiled Regex is built on every call.
        Regex regex = new Regex(@"\d+(\.\d+)?" + symbol, RegexOptions.IgnoreCase | RegexOptions.Compiled);

        Match match = regex.Match(inputString);
        return match.Success ? ToFloat(match.Value.Replace(symbol, string.Empty)) : 0f;
    }

	/// <summary>
	/// Parses string time to seconds.
	///
	/// Structure:
	/// XdYhZmWs
	/// X - Days
	/// Y - Hours
	/// Z - Minutes
	/// W - Seconds
	/// </summary>
	public static float ParseTimeToSec(string inputString)
	{
		// Each unit is searched separately, so the order of parts in the string does not matter
		// and missing units count as 0.
		float d = ExtractTime(inputString, "d");
		float h = ExtractTime(inputString, "h");
		float m = ExtractTime(inputString, "m");
		float s = ExtractTime(inputString, "s");

		// Nested conversion to seconds; e.g. "1d2h3m4s" gives ((24+2)*60+3)*60+4 = 93784, and
		// "90m" gives 5400.
		return (((d*24 + h)*60 + m)*60 + s);
	}

    public static DateTime JavascriptTimeToDateTime(long jsTime)
    {
        // The epoch value has DateTimeKind.Unspecified, and so does the result. ToLocalTime treats
        // Unspecified as UTC, which DateTimeToLocalString relies on when it converts this result.
        // 86400000 milliseconds lands one day after the epoch.
        var timeStart = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        return timeStart.AddMilliseconds(jsTime);
    }

    public static string DateTimeToLocalString(this DateTime input, bool fullDate)
    {
        // "G" is the general date and long time pattern and "T" is the long time only, both
        // rendered in GlobalController.CurrentCultureInfo.
        DateTime result = input.ToLocalTime();
        return result.ToString(fullDate ? "G" : "T", GlobalController.CurrentCultureInfo);
    }

	public static string DateTimeToUniversalString(DateTime input, bool fullDate)
	{
		// ToUniversalTime treats Local and Unspecified values as local time and converts them; Utc
		// values are returned unchanged.
		DateTime result = input.ToUniversalTime();
		return result.ToString(fullDate ? "G" : "T", GlobalController.CurrentCultureInfo);
	}

    public static string JavascriptTimeToLocalString(long jsTime, bool fullDate)
    {
        return DateTimeToLocalString(JavascriptTimeToDateTime(jsTime), fullDate);
    }

    public static string JavascriptTimeToDiffString(long jsTime, bool fullDate)
    {
        // DateTime subtraction ignores Kind, so comparing against UtcNow gives the elapsed time
        // since the UTC timestamp.
        TimeSpan diff = DateTime.UtcNow - JavascriptTimeToDateTime(jsTime);
        // The casts truncate toward zero. 30 hours gives days = 1 and takes the days branch; 50
        // minutes gives days = 0 and hours = 0, the moment-ago text. Anything over 7 whole days
        // shows the absolute local date instead.
        int days = (int) diff.TotalDays;
        int hours = (int) diff.TotalHours;

        if (days > 7)
        {
            return JavascriptTimeToLocalString(jsTime, fullDate);
        }
        if (days == 0)
        {
            if (hours == 0) 
            {
                return Translate.Simple("Time.MomentAgo");
            }
            return Translate.WithParams("Time.HoursAgo", hours);
        }

        return Translate.Simple("Time.DaysAgo" + diff.Days);
    }

    public static T OpenDictionary<T>(this object dictionary, string key)
    {
        IDictionary<string, object> usableDictionary;
        // This is an exact type comparison, unlike the is check in CastToDictionary. The final
        // cast to T throws InvalidCastException on a type mismatch, and the indexer throws on a
        // missing key.
        if (dictionary.GetType() == typeof(GameSparks.Core.GSData))
        {
            usableDictionary = ((GameSparks.Core.GSData) dictionary).BaseData;
        }
        else
        {
            usableDictionary = (IDictionary<string, object>)dictionary;
        }

        return (T) usableDictionary[key];
    }

    public static IDictionary<string, object> CastToDictionary(this object dictionary)
    {
        // null passes through, GSData is unwrapped to its BaseData, and anything else must already
        // be a string-keyed dictionary or the cast throws.
        if (dictionary == null)
        {
            return null;
        }

        if (dictionary is GameSparks.Core.GSData)
        {
            return ((GameSparks.Core.GSData)dictionary).BaseData;
        }
        return (IDictionary<string, object>)dictionary;
    }

    /// <summary>
    /// Replaces all materials of GameObjects including childs
    /// </summary>
    public static void FullMaterialReplaceY(Transform parent, Material spriteMat, Material fontMat, Material symbolsMat)
    {
        // At each node a SpriteRenderer takes precedence. Otherwise two exact GameObject names,
        // including the "(Clone)" suffix Unity adds to instantiated objects, choose fontMat or
        // symbolsMat, and those nodes must carry a MeshRenderer. sharedMaterial changes which
        // material asset the renderer uses rather than creating a per-renderer copy.
        SpriteRenderer spriteRenderer = parent.gameObject.GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            spriteRenderer.sharedMaterial = spriteMat;
        } 
        else if (parent.name == "renderer_clipy(Clone)")
        {
            MeshRenderer meshRenderer = parent.gameObject.GetComponent<MeshRenderer>();
            meshRenderer.sharedMaterial = fontMat;
        }
        else if (parent.name == "fontWCRenderer_symbolsy(Clone)") 
        {
            MeshRenderer meshRenderer = parent.gameObject.GetComponent<MeshRenderer>();
            meshRenderer.sharedMaterial = symbolsMat;
        }

        // The recursion visits every descendant, so the whole subtree under parent, parent
        // included, is processed.
        foreach (Transform trans in parent)
            FullMaterialReplaceY(trans, spriteMat, fontMat, symbolsMat);
    }

    /// <summary>
    /// Sets child and parent's SpriteRenderers material to material
    /// </summary>
    public static void SetChildAndParentMaterials(this GameObject parent, Material spriteMaterial)
    {
        // The parent is handled here because SetChildMaterials only visits children.
        SpriteRenderer spriteRenderer = parent.GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            spriteRenderer.sharedMaterial = spriteMaterial;
        }

        SetChildMaterials(parent.transform, spriteMaterial);
    }

    /// <summary>
    /// Sets child and parent's SpriteRenderers and TextMeshes material
    /// </summary>
    public static void SetChildMaterials(this Transform parent, Material spriteMaterial, Material fontMaterial)
    {
        // Both renderer kinds on a child are updated, and recursion then continues depth-first
        // into that child.
        if (parent.childCount == 0) return; // Child check

        foreach (Transform trans in parent)
        {
            SpriteRenderer renderer = trans.gameObject.GetComponent<SpriteRenderer>();
            TextMesh textMesh = trans.gameObject.GetComponent<TextMesh>();

            if (renderer != null)
                renderer.sharedMaterial = spriteMaterial;

            if (textMesh != null)
                textMesh.GetComponent<Renderer>().sharedMaterial = fontMaterial;

            SetChildMaterials(trans, spriteMaterial, fontMaterial);
        }
    }

    // Sets sharedMaterial
    public static void SetChildMaterials(this Transform parent, Material spriteMaterial)
    {
        // The AutoPanel check is on the node whose children are about to be visited, so an
        // AutoPanel node still gets its own SpriteRenderer set by its parent's loop, but nothing
        // below it is changed. SetAutopanelChildMaterials is the way into such a subtree.
        if (parent.childCount == 0 || parent.GetComponent<AutoPanel>() != null) return; // Child check

        foreach (Transform trans in parent)
        {
            SpriteRenderer renderer = trans.gameObject.GetComponent<SpriteRenderer>();

            if (renderer != null)
                renderer.sharedMaterial = spriteMaterial;

            SetChildMaterials(trans, spriteMaterial);
        }
    }

    /// <summary>
    /// Only function which recreates material references for single parent 
    /// and it's childrens recursively without some checks and additional collection creation.
    /// </summary>
    public static void SetMaterialQuick<T>(this Transform parent, Material material) where T : Renderer
    {
        // Index-based GetChild avoids the Transform enumerator. The parent itself is not changed,
        // only its descendants.
        int childCount = parent.childCount;
        // Check if there is any child
        for (int i = 0; i < childCount; i++)
        {
            Transform child = parent.GetChild(i);

            // Exclude childs which contains DontSetMaterial component
            if (child.GetComponent<DontSetMaterial>() != null)
            {
                // Skipping here also skips the recursion, so the whole subtree under a
                // DontSetMaterial child keeps its materials.
                continue;
            }

            // Check for Renderer component
            T renderer = child.GetComponent<T>();
            if (renderer != null)
            {
                renderer.sharedMaterial = material;
            }

            // Recursion step
            SetMaterialQuick<T>(child, material);
        }
    }

	// Sets SpriteRenderer's color
	public static void SetChildAndParentColor(this GameObject parent, Color color)
	{
		// Colors the parent and every descendant SpriteRenderer. Unlike SetChildMaterials, there
		// is no AutoPanel stop.
		SpriteRenderer spriteRenderer = parent.GetComponent<SpriteRenderer>();
		if (spriteRenderer != null)
		{
			spriteRenderer.color = color;
		}

		SetChildColor(parent.transform, color);
	}

	private static void SetChildColor(Transform parent, Color color)
	{
		if (parent.childCount == 0) return; // Child check

		foreach (Transform trans in parent)
		{
			SpriteRenderer renderer = trans.gameObject.GetComponent<SpriteRenderer>();

			if (renderer != null)
				renderer.color = color;

			SetChildColor(trans, color);
		}
	}

	public static void SetAutopanelChildMaterials(Transform parent, Material spriteMaterial)
	{
		// Called on an AutoPanel itself: its direct children are updated, and SetChildMaterials
		// continues below them while still stopping at any nested AutoPanel.
		if (parent.childCount == 0) return;

		foreach (Transform trans in parent)
		{
			SpriteRenderer renderer = trans.gameObject.GetComponent<SpriteRenderer>();
			if (renderer != null)
			{
				renderer.sharedMaterial = spriteMaterial;
			}

			SetChildMaterials(trans, spriteMaterial);
		}
	}

	public static Renderer FindTextBoxRenderer(this CatlikeCoding.TextBox.TextBox textBox, string style)
	{
		// style is a case-insensitive regular expression matched anywhere in the renderer's
		// GameObject name, not a literal, so a style of "bold" matches any name containing "Bold".
		// The first match in renderer index order wins, and null means none matched.
		Regex regex = new Regex(style, RegexOptions.IgnoreCase);
		for (int i = 0; i < textBox.TextRendererCount; i++)
		{
			CatlikeCoding.TextBox.TextRenderer textRenderer = textBox.GetTextRenderer(i);
			Match match = regex.Match(textRenderer.gameObject.name);
			if (match.Success)
			{
				return textRenderer.GetComponent<Renderer>();
			}
		}
		return null;
	}

	public static void SetTextBoxTintPropertyBlock(CatlikeCoding.TextBox.TextBox textBox, Color tint)
	{
		for (int i = 0; i < textBox.TextRendererCount; i++)
		{
			CatlikeCoding.TextBox.TextRenderer textRenderer = textBox.GetTextRenderer(i);
			Renderer renderer = textRenderer.GetComponent<Renderer>();
			// Reading the existing block first keeps any other overrides already on the renderer,
			// and only _Color is replaced. The shared material is untouched, so the tint affects
			// this renderer alone.
			MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
			renderer.GetPropertyBlock(propertyBlock);
			propertyBlock.SetColor("_Color", tint);
			renderer.SetPropertyBlock(propertyBlock);
		}
	}

	public static void SetMaterialToTextBox(CatlikeCoding.TextBox.TextBox textBox, string style, Material mat)
	{
		Renderer found = FindTextBoxRenderer(textBox, style);
		if (found != null)
		{
			// Does nothing when no renderer matches the style.
			found.sharedMaterial = mat;
		}
	}

	public static void SetPropertyToTextBox(this CatlikeCoding.TextBox.TextBox textBox, string style, string property, float value)
	{
		if (textBox == null)
		{
			return;
		}

		Renderer found = FindTextBoxRenderer(textBox, style);
		if (found != null)
		{
			// This changes the shared material itself, so every renderer using that material sees
			// the new value, unlike the per-renderer tint above.
			found.sharedMaterial.SetFloat(property, value);
		}
	}

    public static string GenerateAnonymousName(string uid)
    {
        if (uid == null)
            return "No Name";
            
        // The remainder is taken before Abs, so the value is within -9..9 and Abs never sees
        // int.MinValue. The chosen name depends on string.GetHashCode and is only as stable as
        // that hash is on the running platform.
        int index = Mathf.Abs(uid.GetHashCode() % ANONYMOUS_NAME.Length);
        return ANONYMOUS_NAME[index];
    }

	private static readonly string[] ANONYMOUS_NAME =
		new string[]
		{
			"Swift Doggy", "Fluffy Sheep", "Emotional Llama", "Calm Deer", "Loyal Eagle", "Silient Kitten",
			"Dominant Hog", "Imaginary Owl", "Desperate Donkey", "Stealthy Crow"
		};

    /// <summary>
    /// IMPORTANT PARAMENTER IS ONLY FOR READING!
    /// Goes trough all childs recursively in search for component T and adds it to output.
    /// </summary>
    public static void ListComponents<T>(ref LinkedList<T> output, IEnumerable<GameObject> input, bool deepSearch) where T : Component
    {
        // Results are appended to output, which is not cleared. Each input object's own component
        // comes before its descendants' (pre-order), and with deepSearch false only the input
        // objects themselves are checked.
        foreach (GameObject gameObject in input)
        {
            T component = gameObject.GetComponent<T>();
            if (component != null) 
                output.AddLast(component);

            if (deepSearch) 
                ListComponents(ref output, gameObject.transform, deepSearch);
        }
    }

    /// <summary>
    /// IMPORTANT PARAMENTER IS ONLY FOR READING!
    /// Goes trough all childs recursively in search for component T and adds it to output.
    /// </summary>
    public static void ListComponents<T>(ref LinkedList<T> output, Transform inputParent, bool deepSearch) where T : Component
    {
        // inputParent itself is not checked; with deepSearch false only its direct children are.
        foreach (Transform transform in inputParent)
        {
            T component = transform.gameObject.GetComponent<T>();
            if (component != null)
                output.AddLast(component);

            if (deepSearch)
                ListComponents(ref output, transform, deepSearch);
        }
    }

    public static string ToRoman(this int number)
    {
        // When TextBox.AssumeArabic is set, plain digits are returned.
        if (CatlikeCoding.TextBox.TextBox.AssumeArabic)
        {
            return number.ToString();
        }

        if (number >= 10) return "X" + ToRoman(number - 10);
        if (number >= 9) return "IX" + ToRoman(number - 9);
        if (number >= 5) return "V" + ToRoman(number - 5);
        if (number >= 4) return "IV" + ToRoman(number - 4);
        if (number >= 1) return "I" + ToRoman(number - 1);

        return string.Empty;
    }

    public static Vector3 Middle(Vector3 left, Vector3 right)
    {
        // Component-wise average of the two points.
        return new Vector3((left.x + right.x) / 2, (left.y + right.y) / 2, (left.z + right.z) / 2);
    }

    // Recursive transformation search
    public static void DeepSearch(this Transform root, TransformDelegate action)
    {
        // Pre-order walk: action runs on each child before its descendants, and root itself is
        // never passed to action.
        foreach (Transform child in root)
        {
            action(child);
            DeepSearch(child, action);
        }
    }

    /// <summary>
    /// Breaks words which has length equal or bigger than maxLen
    /// </summary>
    public static string BreakLongWords(string input, int maxLen)
    {
        // A space is inserted after every maxLen consecutive non-whitespace characters when
        // another non-whitespace character follows. With maxLen 3, "abcdefg" becomes "abc def g",
        // while a word of exactly maxLen is left alone because whitespace or the end follows it. A
        // maxLen of 1 or less separates every pair of adjacent non-space characters.
        StringBuilder builder = new StringBuilder();
        int len = 0;
        for (int i = 0; i < input.Length; i++)
        {
            char c = input[i];
            builder.Append(c);

            if (IsWhiteSpace(c))
            {
                len = 0;
            }
            // Word length is greater or equal -> cut
            else
            {
                ++len;
                if (len >= maxLen && i + 1 < input.Length && !IsWhiteSpace(input[i + 1]))
                {
                    builder.Append(' ');
                    len = 0;
                }
            }
        }

        return builder.ToString();
    }


    public static bool IsWhiteSpace(char c)
    {
        // Only space, newline and tab count, so '\r' and other Unicode spaces are treated as word
        // characters.
        return c == ' ' || c == '\n' || c == '\t';
    }

    /// <summary>
    /// Spawns floating combat text with specific value and color. Use only for Unity.
    /// </summary>
    public static void SpawnFloatingCombatText(int diff, Vector2 unityPosition, float offsetY = 0, string customTag = null, float scale = 1)
    {
        if (diff == 0) return; //No changes, no fired events - no text

        // The copy is placed at z -8 and parented under the MiscFolder element; assigning
        // transform.parent keeps the world position that was just set.
        GameObject floatingText = ResourceManager.GetResource("Prefabs/FloatingCombatText");
        GameObject combatTextGameObject = (GameObject) MonoBehaviour.Instantiate(floatingText);

        combatTextGameObject.transform.position = new Vector3(unityPosition.x, unityPosition.y + offsetY, -8);
        combatTextGameObject.transform.parent = ElementManager.Get("MiscFolder").GetTransform;

        FloatingCombatTextScript script = combatTextGameObject.GetComponent<FloatingCombatTextScript>();
        script.Run(diff, 1.25f, customTag, scale);
    }

	/// <summary>
	/// Spawns string floating combat text with specific value and color. Use only for Unity.
	/// </summary>
	public static void SpawnFloatingCombatText(string text, Vector2 unityPosition, float offsetY = 0, float textScale = 1f, float customZet = -8, float duration = 1.25f, float changePosX = 0.45f, float changePosY = 2.5f)
	{
		// Unlike the int overload, no value is checked, so even empty text spawns an instance.
		GameObject floatingText = ResourceManager.GetResource("Prefabs/FloatingCombatText");
		GameObject combatTextGameObject = (GameObject)MonoBehaviour.Instantiate(floatingText);

		combatTextGameObject.transform.position = new Vector3(unityPosition.x, unityPosition.y + offsetY, customZet);
		combatTextGameObject.transform.parent = ElementManager.Get("MiscFolder").GetTransform;

		FloatingCombatTextScript script = combatTextGameObject.GetComponent<FloatingCombatTextScript>();
		script.Run(text, duration, textScale, changePosX, changePosY);
	}

    public static void SpawnFloatingDailyReward(int value, string symbol, Vector3 effectPosition)
    {
        // Both effects are placed at the same position. Only the second is given a 3-second
        // destroy delay here.
        GameObject effCoin = (GameObject)MonoBehaviour.Instantiate(ResourceManager.GetResource("FxPrefabs/coin_gain"));
        effCoin.transform.position = effectPosition;
        effCoin.GetComponent<CoinScript>().SetText(value, symbol);
        GameObject effM = (GameObject)MonoBehaviour.Instantiate(ResourceManager.GetResource("FxPrefabs/coin_gain_m"));
        effM.transform.position = effectPosition;
        effM.GetComponent<TextBoxReference>().textbox.SetTextWithRender(symbol);
        MonoBehaviour.Destroy(effM, 3f);
    }
    
    
    public static string GetAdvertiserID()
    {
        // Works only in an Android player: each call goes through JNI to the Unity activity and to
        // the Google Play services advertising-ID client, and a Java exception there surfaces as a
        // C# exception.
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		
		AndroidJavaClass AdIdClientClass = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
		AndroidJavaObject adInfo = AdIdClientClass.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);
		
		return adInfo.Call<string>("getId");
    }

	public static Color HeatToColor(float value, float max)
	{
		// Linear blend from blue at 0 to red at max, with no green and full alpha; e.g. value 25
		// and max 100 give (0.25, 0, 0.75). Values outside 0..max give components outside 0..1,
		// which Color does not clamp.
		float factor = value/max;
		Color heat = new Color();
		heat.a = 1f;
		heat.r = factor;
		heat.g = 0f;
		heat.b = 1 - factor;

		return heat;
	}

	public static void Swap(GameObject gameObject1, GameObject gameObject2)
	{
		// Only world positions are exchanged; rotation, scale and parents stay as they were.
		Vector3 tmpPosition = gameObject1.transform.position;
		gameObject1.transform.position = gameObject2.transform.position;
		gameObject2.transform.position = tmpPosition;
	}

	public static void Swap(GameObject gameObject1, GameObject gameObject2, Vector3 addOffset)
	{
		// Both results are shifted: gameObject1 moves to position2 + addOffset and gameObject2 to
		// position1 + addOffset.
		Vector3 tmpPosition = gameObject1.transform.position + addOffset;
		gameObject1.transform.position = gameObject2.transform.position + addOffset;
		gameObject2.transform.position = tmpPosition;
	}

	public static void Swap(CatlikeCoding.TextBox.TextBox textBox1, CatlikeCoding.TextBox.TextBox textBox2, bool reRender = false)
	{
		// After the positions are exchanged, both boxes have their alignment and anchor reversed.
		// The change shows only after RenderText, which runs here only when reRender is true, so
		// callers passing false must render the boxes themselves.
		Swap(textBox1.gameObject, textBox2.gameObject);

		textBox1.ReverseAlignment();
		textBox1.ReverseAnchor();

		textBox2.ReverseAlignment();
		textBox2.ReverseAnchor();

		if (reRender)
		{
			textBox1.RenderText();
			textBox2.RenderText();
		}
	}

	public static void Swap(CatlikeCoding.TextBox.TextBox textBox1, CatlikeCoding.TextBox.TextBox textBox2, Vector3 addOffset, bool reRender = false)
	{
		// Same as the overload above, with the offset swap.
		Swap(textBox1.gameObject, textBox2.gameObject, addOffset);

		textBox1.ReverseAlignment();
		textBox1.ReverseAnchor();

		textBox2.ReverseAlignment();
		textBox2.ReverseAnchor();

		if (reRender)
		{
			textBox1.RenderText();
			textBox2.RenderText();
		}
	}

	public static bool ContainsFlag(this int flagCollection, int flag)
	{
		// True when any bit of flag is set, so a multi-bit flag matches on partial overlap: 5 & 4
		// and 5 & 6 both give 4, true. A flag of 0 is always false.
		return (flagCollection & flag) != 0;
	}

	public static bool ContainsFlag(this Unit.DAMAGE_SOURCE_FLAG flagCollection, Unit.DAMAGE_SOURCE_FLAG flag)
	{
		// Same any-bit rule as the int overload.
		return (flagCollection & flag) != 0;
	}

	public static void ActivateAndDestroyTrash(this Transform root)
	{
		// Destroy stupid old bar...
		if (root.name == "Simple Health Bar")
		{
			// Object.Destroy is deferred until the end of the frame, and the bar's own children
			// are not visited.
			Object.Destroy(root.gameObject);
		}
		else
		{
			// Every other node in the subtree is activated, depth-first.
			root.gameObject.SetActive(true);

			if (root.childCount == 0)
			{
				return;
			}
			foreach (Transform child in root)
			{
				ActivateAndDestroyTrash(child);
			}
		}
	}

    /// <summary>
    /// Creates ellipsoid shape
    /// </summary>
    /// <param name="t_AxX">Axe X value</param>
    /// <param name="t_AxY">Axe Y value</param>
    /// <param name="x">Ellipsoid X position</param>
    /// <param name="y">Ellipsoid Y position</param>
    /// <param name="z">Ellipsoid Z position</param>
    /// <param name="resolution">Specifies shape quality/complexity</param>
    /// <param name="t_d_Alpha">Specifies the angle covered by the shape (PI for half circle)</param>
    /// <returns></returns>
    public static Vector3[] CreateEllipsoid(float t_AxX, float t_AxY, float x, float y, float z, int resolution, double t_d_Alpha = (Math.PI*2))
	{
		// Points lie in the XY plane at the given z, stepping by t_d_Alpha / resolution from angle
		// 0. With resolution 4 and a full circle, the loop yields angles 0, PI/2, PI and 3PI/2.
		double l_d_Angle = t_d_Alpha/resolution;
		List<Vector3> v_Results = new List<Vector3>();
		for (double d = 0; d < t_d_Alpha; d += l_d_Angle)
		{
			v_Results.Add(new Vector3(x + (float)(t_AxX*Math.Cos(d)),
								 y + (float)(t_AxY*Math.Sin(d)), z));
		}
		// The angle-0 point is appended again, so a full ellipse comes back as a closed loop.
		v_Results.Add(new Vector3(x + (float)(t_AxX*Math.Cos(0)),
							 y + (float)(t_AxY*Math.Sin(0)), z));
		return v_Results.ToArray();
	}

	public static void RescaleParticle(float scale, GameObject go)
	{
		// GetComponentsInChildren skips inactive objects by default. scale is applied as an
		// absolute start size, not as a multiplier.
		ParticleSystem[] ps = go.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem p in ps)
		{
			p.startSize = scale;
		}
	}

	public static void RecolorParticlesByRarity(GameObject particleRoot, Rarity rarity)
	{
		// A rarity not listed keeps white. The root is recolored here and every descendant through
		// RecolorParticlesToColor.
		Color rootColor = Color.white;
		switch (rarity)
		{
			case Rarity.COMMON:
				rootColor = new Color(50f/255f, 165f/255f, 200f/255f);
				break;
			case Rarity.RARE:
				rootColor = new Color(200f/255f, 50f/255f, 200f/255f);
				break;
			case Rarity.EPIC:
				rootColor = new Color(180f/255f, 50f/255f, 50f/255f);
				break;
			case Rarity.LEGEND:
				rootColor = new Color(225f/255f, 141/255f, 18f/255f);
				break;
		}
		ParticleSystem rootPs = particleRoot.GetComponent<ParticleSystem>();

		if (rootPs != null)
		{
			// Each system keeps its own start alpha; only RGB comes from the rarity.
			rootColor.a = rootPs.startColor.a;
			rootPs.startColor = rootColor;
		}

		// Recolor all childs
		foreach (Transform child in particleRoot.transform)
		{
			RecolorParticlesToColor(child.gameObject, rootColor);
		}
	}

	public static void RecolorParticlesToColor(GameObject particleRoot, Color color)
	{
		// color is a struct copy, so changing its alpha here does not reach the caller. Each
		// system's own alpha is written in before its start color is set.
		ParticleSystem rootPs = particleRoot.GetComponent<ParticleSystem>();

		if (rootPs != null)
		{
			color.a = rootPs.startColor.a;
			rootPs.startColor = color;
		}

		// Recolor all childs
		foreach (Transform child in particleRoot.transform)
		{
			RecolorParticlesToColor(child.gameObject, color);
		}
	}

	public static void SetHeroStars(SpriteRenderer[] starSprites, int starCount)
	{
		// The first min(length, starCount) sprites get gold stars and the rest get empty ones.
		// Counts above the array length are ignored, and a negative count leaves every star empty.
		int i;
		for (i = 0; i < Mathf.Min(starSprites.Length, starCount); i++)
		{
			starSprites[i].sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.GOLD_STAR);
		}
		for (; i < starSprites.Length; i++)
		{
			starSprites[i].sprite = ReferenceDictionary.GetSprite(ReferenceDictionary.REFERENCE_KEY.NO_STAR);
		}
	}

	public static void LogIfKeyMissing(IDictionary<string,object> json, params string[] keys)
	{
		foreach (string key in keys)
		{
			// Only logs a warning for each missing key; nothing is thrown and nothing is returned.
			if (!json.ContainsKey(key))
			{
				Debug.LogWarning("Key missing: " + key);
			}
		}
	}

	/// <summary>
	/// Probabilities are relative weights; nothing requires them to add up to 1.
	/// </summary>
	public interface WeightedElement
	{
		float GetProbability();
	}

	public static T GetRandomElement<T>(IEnumerable<T> array) where T : WeightedElement
	{
		// The sequence is enumerated twice and GetProbability is called several times per element,
		// so both must give the same results each time.
		float accumulatedProbabilities = 0;
		foreach (T element in array)
		{
			accumulatedProbabilities += element.GetProbability();
		}

		float randomNumber = Mathf.Clamp(Random.value, 0, 1);
		// A uniform draw scaled to the total weight, then weights subtracted in order until the
		// draw reaches 0. With weights 1 and 3, a draw of 0.5 becomes 2, then 1 after the first
		// element and -2 after the second, so the second is picked. An empty sequence, or one with
		// only non-positive weights, returns default(T).
		randomNumber *= accumulatedProbabilities;
		foreach (T element in array)
		{
			// Skip lol
			if (element.GetProbability() <= 0)
			{
				continue;
			}

			randomNumber -= element.GetProbability();
			if (randomNumber <= 0)
			{
				return element;
			}
		}

		return default(T);
	}

	public static void UnpackUnifiedCosts(IDictionary<string,object> costJson, out int cost, out string type, out string item)
	{
		// Cost and Type are required and throw KeyNotFoundException when missing; Item is optional
		// and null when absent.
		cost = ToInt(costJson["Cost"], 0);
		type = costJson["Type"].ToString();
		item = null;
		if (costJson.ContainsKey("Item"))
		{
			item = costJson["Item"].ToString();
		}
	}

	public static string GetUnifiedCostLabel(IDictionary<string,object> costJson)
	{
		int cost;
		string type, item;
		UnpackUnifiedCosts(costJson, out cost, out type, out item);
		return GetUnifiedCostLabel(cost, type, item);
	}

	public static string GetUnifiedCostLabel(int cost, string type, string item = null)
	{
		// Type strings are matched exactly and case-sensitively, and an unknown type gives an
		// empty label.
		switch (type)
		{
			case "PRIMARY":
				return SpecialIcons.GetPrimary(cost);
			case "SECONDARY":
				return SpecialIcons.GetSecondary(cost);
			case "PREMIUM":
				return SpecialIcons.GetPremium(cost);
			case "TROPHIES":
				return SpecialIcons.GetTrophies(cost);
			case "KNOWLEDGE":
				return SpecialIcons.GetKnowledge(cost);
			case "ITEM":
				string itemPart;
				Bottle bottle = BottleManager.ParseBottle(item);
				// Three bottle kinds use a glyph from the symbols font; every other bottle gets "
				// x" followed by its name after the formatted amount.
				switch (bottle)
				{
					case Bottle.SILVER_DUST:
						itemPart = "<symbols>i</>";
						break;
					case Bottle.SILVER_STONE:
						itemPart = "<symbols>j</>";
						break;
					case Bottle.EVO_DUST:
						itemPart = "<symbols>D</>";
						break;
					default:
						itemPart = " x" + BottleManager.GetBottleName(bottle);
						break;
				}
				return FormatNumber(cost) + itemPart;
		}

		return string.Empty;
	}

	public static bool CanPayUnifiedCost(IDictionary<string,object> costJson)
	{
		int cost;
		string type, item;
		UnpackUnifiedCosts(costJson, out cost, out type, out item);
		return CanPayUnifiedCost(cost, type, item);
	}

	public static bool CanPayUnifiedCost(int cost, string type, string item = null)
	{
		// Each type is checked against its own GameData balance; KNOWLEDGE uses the experience
		// pool and ITEM the bottle stack. An unknown type is never payable.
		switch (type)
		{
			case "PRIMARY":
				return GameData.Player.Primary >= cost;
			case "SECONDARY":
				return GameData.Player.Secondary >= cost;
			case "PREMIUM":
				return GameData.Premium >= cost;
			case "TROPHIES":
				return GameData.Trophies >= cost;
			case "KNOWLEDGE":
				return GameData.ExperiencePool >= cost;
			case "ITEM":
				Bottle bottle = BottleManager.ParseBottle(item);
				return BottleManager.GetBottleStack(bottle) >= cost;
		}

		return false;
	}

	public static void SpendLocallyUnifiedCost(IDictionary<string,object> costJson)
	{
		int cost;
		string type, item;
		UnpackUnifiedCosts(costJson, out cost, out type, out item);
		SpendLocallyUnifiedCost(cost, type, item);
	}

	public static void SpendLocallyUnifiedCost(int cost, string type, string item = null)
	{
		// No balance check is made here, so callers pair it with CanPayUnifiedCost. KNOWLEDGE is
		// spent by adding a negative amount, and an unknown type changes nothing.
		switch (type)
		{
			case "PRIMARY":
				GameData.SpendPrimary(cost);
				break;
			case "SECONDARY":
				GameData.SpendSecondary(cost);
				break;
			case "PREMIUM":
				GameData.SpendPremium(cost);
				break;
			case "TROPHIES":
				GameData.UseTrophies(cost);
				break;
			case "KNOWLEDGE":
				GameData.AddToExperiencePool(-cost);
				break;
			case "ITEM":
				Bottle bottle = BottleManager.ParseBottle(item);
				BottleManager.GameSparks.Remove(bottle, cost);
				break;
		}
	}

	/// <summary>
	/// Called only for objects not already culled as off-screen; its result becomes the object's
	/// active state.
	/// </summary>
	public delegate bool OffscreenDisablerActiveDelegate<in T>(T obj, float axisPos);
	/// <summary>
	/// Maps the item count, the item's index, the current scroll value and the per-item step to the
	/// item's center on the scrolled axis.
	/// </summary>
	public delegate float OffscreenDisablerPositionDelegate(int count, int iterator, float scrollValue, float sumDist);

	public static void OffscreenDisablerX<T>(IEnumerable<T> objects, ScrollingManagerX scrollManagerX, float objectWidth,
	                                         float objectSpacing, OffscreenDisablerActiveDelegate<T> odad,
	                                         OffscreenDisablerPositionDelegate odpd) where T : MonoBehaviour
	{
		// sumDist is the per-item step handed to the position delegate.
		float sumDist = (objectWidth + objectSpacing);

		// maxX holds the left edge of the shader area and minX its right edge.
		float maxX = scrollManagerX.GetShaderAreaX - scrollManagerX.GetShaderAreaWidth / 2f;
		float minX = scrollManagerX.GetShaderAreaX + scrollManagerX.GetShaderAreaWidth / 2f;
		
		// Count() enumerates objects once before the loop, so the sequence must give the same
		// items in the same order both times.
		int count = objects.Count();
		int i = 0;
		foreach (T obj in objects)
		{
			float axisPos = odpd(count, i, scrollManagerX.Scroll, sumDist);
			
			// Turn off off-screen
			if (axisPos + objectWidth/2f < maxX || axisPos - objectWidth / 2f > minX)
			{
				// Only objects lying entirely outside the window are turned off without asking
				// odad, so partly visible ones go on to odad. With an area centered at 0 and 10
				// wide, an object 2 wide at 5.5 spans 4.5..6.5 and is kept, while one at 6.5 spans
				// 5.5..7.5 and is disabled.
				obj.gameObject.SetActive(false);
				// The index is advanced on both paths so it always matches the object's position
				// in the sequence.
				++i;
				continue;
			}

			// Delegate deciding
			obj.gameObject.SetActive(odad(obj, axisPos));
			++i;
		}
	}

	public static void OffscreenDisablerY<T>(IEnumerable<T> objects, ScrollingManagerY scrollManagerY, float objectHeight,
											 float objectSpacing, OffscreenDisablerActiveDelegate<T> odad,
											 OffscreenDisablerPositionDelegate odpd) where T : MonoBehaviour
	{
		float sumDist = (objectHeight + objectSpacing);

		// Same culling as the X version: maxY holds the lower edge of the shader area and minY its
		// upper edge.
		float maxY = scrollManagerY.GetShaderAreaY - scrollManagerY.GetShaderAreaHeight / 2f;
		float minY = scrollManagerY.GetShaderAreaY + scrollManagerY.GetShaderAreaHeight / 2f;

		int count = objects.Count();
		int i = 0;
		foreach (T obj in objects)
		{
			float axisPos = odpd(count, i, scrollManagerY.Scroll, sumDist);

			// Turn off off-screen
			if (axisPos + objectHeight / 2f < maxY || axisPos - objectHeight / 2f > minY)
			{
				obj.gameObject.SetActive(false);
				++i;
				continue;
			}

			// Delegate deciding
			obj.gameObject.SetActive(odad(obj, axisPos));
			++i;
		}
	}
}
