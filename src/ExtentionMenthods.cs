/*
 * String extensions that parse int, float or DateTime and fall back to a default when parsing
 * fails.
 */
using System;

public static class ExtentionMenthods
{
    /// <summary>
    /// A null, empty or malformed string yields defaultValue; for example "12x".TryParseInt()
    /// returns 0.
    /// </summary>
    public static int TryParseInt(this string value, int defaultValue = 0)
    {
        int result;
        return int.TryParse(value, out result) ? result : defaultValue;
    }

    public static float TryParseFloat(this string value, float defaultValue)
    {
        float result;
        return float.TryParse(value, out result) ? result : defaultValue;
    }

    public static DateTime TryParseDateTime(this string value, DateTime defaultValue)
    {
        DateTime result;
        return DateTime.TryParse(value, out result) ? result : defaultValue;
    }
}
