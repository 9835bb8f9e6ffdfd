/*
 * Converts an int or a string to a member of enum T, returning the caller's default when no member
 * matches.
 */
namespace PellaRel.ZALSAREL.CoreLibrary.Util;

public static class EnumUtil
{
    public static T GetValueOrDefault<T>(int value, T defaultValue)
    {
        if (!Enum.IsDefined(typeof(T), value))
        {
            return defaultValue;
        }

        return (T)Enum.ToObject(typeof(T), value);
    }

    /// <summary>
    /// The string must equal a member name exactly; a number written as text returns the default.
    /// </summary>
    public static T GetValueOrDefault<T>(string value, T defaultValue)
    {
        if (!Enum.IsDefined(typeof(T), value))
        {
            return defaultValue;
        }

        return (T)Enum.Parse(typeof(T), value);
    }
}
