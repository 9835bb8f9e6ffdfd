/*
 * Turns an int or a name into a member of enum T, returning the given default when T defines no
 * such member.
 */
using System;

namespace PellaRel.ZALSAREL.CoreLibrary.Util
{
    public static class EnumUtil
    {
        public static T GetValueOrDefault<T>(int value, T defaultValue)
        {
            // Enum.IsDefined throws ArgumentException when T is not an enum or its underlying type
            // is not int.
            if (!Enum.IsDefined(typeof(T), value))
            {
                return defaultValue;
            }
            else
            {
                return (T)Enum.ToObject(typeof(T), value);
            }
        }

        public static T GetValueOrDefault<T>(string value, T defaultValue)
        {
            // Names match case-sensitively, and a numeric string such as "1" is not a defined
            // name, so it gives the default.
            if (!Enum.IsDefined(typeof(T), value))
            {
                return defaultValue;
            }
            else
            {
                return (T)Enum.Parse(typeof(T), value);
            }
        }
    }
}
