/*
 * Converts between JSON text and the web-service client's values. Decoding lets
 * JavaScriptSerializer parse the text, then Convert walks the result and rebuilds its objects and
 * arrays at every depth. Encoding walks a value by hand into a StringBuilder and picks a branch by
 * runtime type: null, string, bool, floating point, other numbers, dictionaries, other enumerables
 * and, last, anything else as its ToString text. The two directions share no state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web.Script.Serialization;

namespace GarleNix.VtWsClient
{
    /// <summary>
    /// JSON for the web-service client: objects come back as Hashtable, arrays as ArrayList.
    /// </summary>
    public class JSON
    {
        public static object JsonDecode(string json)
        {
            // A null input gives null rather than a serializer error.
            if (json == null)
            {
                return null;
            }

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // Lifts the serializer's default length limit so that large web-service responses
            // still decode.
            serializer.MaxJsonLength = int.MaxValue;
            return Convert(serializer.DeserializeObject(json));
        }

        /// <summary>
        /// DeserializeObject returns objects as Dictionary&lt;string, object&gt; and arrays as
        /// object[]; both are rebuilt recursively, while strings, numbers, booleans and null pass
        /// through unchanged.
        /// </summary>
        private static object Convert(object value)
        {
            IDictionary<string, object> dictionary = value as IDictionary<string, object>;
            if (dictionary != null)
            {
                Hashtable table = new Hashtable();
                foreach (KeyValuePair<string, object> pair in dictionary)
                {
                    table[pair.Key] = Convert(pair.Value);
                }

                return table;
            }

            if (value is object[])
            {
                ArrayList list = new ArrayList();
                foreach (object item in (object[])value)
                {
                    list.Add(Convert(item));
                }

                return list;
            }

            return value;
        }

        /// <summary>
        /// Writes any dictionary as an object (keys through ToString, so a Hashtable keyed by
        /// numbers works too) and any other enumerable as an array.
        /// </summary>
        public static string JsonEncode(object value)
        {
            StringBuilder sb = new StringBuilder();
            Encode(value, sb);
            return sb.ToString();
        }

        private static void Encode(object value, StringBuilder sb)
        {
            // The order of the checks matters: string comes before IEnumerable because a string
            // enumerates its chars, and IDictionary comes before IEnumerable because a Hashtable
            // is enumerable too.
            if (value == null || value is DBNull)
            {
                sb.Append("null");
            }
            else if (value is string)
            {
                EncodeString((string)value, sb);
            }
            else if (value is bool)
            {
                sb.Append((bool)value ? "true" : "false");
            }
            else if (value is double || value is float)
            {
                // The round-trip "R" format with the invariant culture writes 0.1 as 0.1 and never
                // uses a comma as the decimal mark.
                sb.Append(System.Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is decimal || value is IConvertible && value.GetType().IsPrimitive && !(value is char))
            {
                // Integers and decimals are written bare with invariant formatting, for example 42
                // as 42. bool is also primitive but was caught earlier.
                sb.Append(((IConvertible)value).ToString(CultureInfo.InvariantCulture));
            }
            else if (value is IDictionary)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    if (!first)
                    {
                        sb.Append(',');
                    }

                    first = false;
                    // Keys go through invariant ToString, so a key of 5 is written as "5".
                    EncodeString(System.Convert.ToString(entry.Key, CultureInfo.InvariantCulture), sb);
                    sb.Append(':');
                    Encode(entry.Value, sb);
                }

                sb.Append('}');
            }
            else if (value is IEnumerable)
            {
                sb.Append('[');
                bool first = true;
                foreach (object item in (IEnumerable)value)
                {
                    if (!first)
                    {
                        sb.Append(',');
                    }

                    first = false;
                    Encode(item, sb);
                }

                sb.Append(']');
            }
            else
            {
                // Anything else, such as a DateTime, an enum or a char, is written as the string
                // of its ToString text; a char 'a' becomes "a".
                EncodeString(value.ToString(), sb);
            }
        }

        private static void EncodeString(string s, StringBuilder sb)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                // Control characters, the quote, the backslash and U+2028 and U+2029 become
                // escapes; the last two end a line in JavaScript even though JSON allows them raw.
                if (c < ' ' || c == '"' || c == '\\' || c == '\u2028' || c == '\u2029')
                {
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                }
                else
                {
                    sb.Append(c);
                }
            }

            sb.Append('"');
        }
    }
}
