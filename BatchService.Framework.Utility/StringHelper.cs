/*
 * Small conversions used across the utilities: data cells to text and null-safe string helpers.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace BatchService.Framework.Utility
{
    public static class StringHelper
    {
        /// <summary>
        /// The value as text; defaultValue for null, DBNull or an empty text.
        /// </summary>
        public static string GetString(object value, string defaultValue = "")
        {
            var text = value == null || value is DBNull ? null : value.ToString();
            // GetString(DBNull.Value, "-") gives -, and GetString(0) gives 0.
            return string.IsNullOrEmpty(text) ? defaultValue : text;
        }

        public static bool IsNumeric(string value)
        {
            double number;
            // Parses with the current culture, so what counts as numeric depends on the server's
            // locale.
            return double.TryParse(value, out number);
        }

        public static string TryParseToString(this string value)
        {
            return value ?? "";
        }

        public static string TryParseToString(this JToken value)
        {
            // A JValue yields its plain value; a JObject or JArray yields its JSON text.
            return value == null ? "" : value.ToString();
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static void AddOrUpdate<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            // The indexer adds a missing key or overwrites the existing value.
            dictionary[key] = value;
        }
    }
}
