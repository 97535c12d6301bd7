/*
 * Extension methods that read values out of parsed JSON held as nested Dictionary<string, object>
 * and List<object>. Every lookup accepts a null dictionary, a missing key or a null value and
 * answers with null or the caller's default, so calls chain without checks, as in
 * o.Obj("aoe").Obj("damages"). Num is the single numeric converter; NumOrNull and Int are built on
 * it.
 */
using System.Collections.Generic;
using System.Globalization;

namespace FroggyMod
{
    // Helpers for reading loosely typed JSON: nested dictionaries of
    // string / double / bool / List / null.
    public static class JsonExt
    {
        public static Dictionary<string, object> AsObj(this object o)
        {
            return o as Dictionary<string, object>;
        }

        public static List<object> AsList(this object o)
        {
            return o as List<object>;
        }

        public static Dictionary<string, object> Obj(this Dictionary<string, object> d, string key)
        {
            object v;
            return d != null && d.TryGetValue(key, out v) ? v as Dictionary<string, object> : null;
        }

        public static bool Has(this Dictionary<string, object> d, string key)
        {
            return d != null && d.ContainsKey(key) && d[key] != null;
        }

        /// <summary>
        /// A JSON number arrives as double. A string such as "2.5" is parsed with the invariant
        /// culture, so a comma-decimal locale reads it the same way. A string that will not parse,
        /// or any other type such as a list, yields def.
        /// </summary>
        public static float Num(this Dictionary<string, object> d, string key, float def = 0f)
        {
            object v;
            if (d == null || !d.TryGetValue(key, out v) || v == null) return def;
            if (v is double) return (float)(double)v;
            if (v is bool) return (bool)v ? 1f : 0f;
            var s = v as string;
            if (s != null)
            {
                float f;
                return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : def;
            }
            return def;
        }

        public static float? NumOrNull(this Dictionary<string, object> d, string key)
        {
            object v;
            if (d == null || !d.TryGetValue(key, out v) || v == null) return null;
            // The key is known to be present and non-null here, so a value Num cannot convert,
            // such as a list, comes back as 0 rather than null.
            return d.Num(key);
        }

        public static int Int(this Dictionary<string, object> d, string key, int def = 0)
        {
            // Math.Round rounds halves to even by default: 2.5 gives 2 and 3.5 gives 4.
            return (int)System.Math.Round(d.Num(key, def));
        }

        public static string Str(this Dictionary<string, object> d, string key, string def = null)
        {
            object v;
            // Non-string values are turned into text, so a double 3 comes back as "3".
            return d != null && d.TryGetValue(key, out v) && v != null ? v.ToString() : def;
        }

        public static bool? Bool(this Dictionary<string, object> d, string key)
        {
            object v;
            if (d == null || !d.TryGetValue(key, out v) || v == null) return null;
            if (v is bool) return (bool)v;
            if (v is double) return (double)v != 0;
            var s = v as string;
            // Only "true" or "yes", in any case, count as true. Any other string, including "1",
            // gives false rather than null.
            if (s != null) return s.Equals("true", System.StringComparison.OrdinalIgnoreCase)
                                || s.Equals("yes", System.StringComparison.OrdinalIgnoreCase);
            return null;
        }
    }
}
