/*
 * Case-insensitive lookup of an enum value by its name, plus a typed wrapper around
 * Enum.GetValues. FromString throws ArgumentException when no value's name matches.
 */
using System;
 
public class EnumUtils {
    public static T FromString<T>(string str) where T : struct {
        T[] values = GetEnumValues<T>();
		foreach(T value in values) {
			if(value.ToString().ToLowerInvariant().Equals(str.ToLowerInvariant())) {
				return value;
			}
		}
		throw new System.ArgumentException("FromString<T> can not find an enum valur for the string: " + str, "T");
    }
 
    public static T[] GetEnumValues<T>() where T : struct {
        if (!typeof(T).IsEnum)
        {
            throw new ArgumentException("GetValues<T> can only be called for types derived from System.Enum", "T");
        }
        return (T[])Enum.GetValues(typeof(T));
    }
}
