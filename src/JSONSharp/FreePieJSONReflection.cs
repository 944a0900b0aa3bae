/*
 * Turns an object's public instance properties into JSON text. JSONReflector reads each property
 * by reflection and maps ints, singles, doubles, decimals, bytes, strings, bools, enums and arrays
 * of these to JSONValue nodes. A property whose value maps to null is left out, so null values and
 * unhandled types produce no key. The remaining pairs go into a JSONObjectCollection, and ToString
 * and PrettyPrint pass through to it. Numbers keep preformatted text with a "." decimal separator,
 * and strings are escaped when written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Reflection;
using JSONSharp.Values;

namespace JSONSharp
{
    public abstract class JSONValue
    {
        public abstract override string ToString();

        public abstract string PrettyPrint();

        protected readonly string HORIZONTAL_TAB = "\t";

        /// <summary>
        /// Only an internal constructor exists, so JSONValue can be subclassed only inside this
        /// assembly.
        /// </summary>
        internal JSONValue()
        {
        }

        public static int CURRENT_INDENT = 0;
    }

    public class JSONReflector : JSONValue
    {
        private JSONSharp.Collections.JSONObjectCollection _jsonObjectCollection;
        /// <summary>
        /// objValue must not be null, since GetType is called on it.
        /// </summary>
        public JSONReflector(object objValue)
        {
            Dictionary<JSONStringValue, JSONValue> kvList = new Dictionary<JSONStringValue, JSONValue>();
            Type type = objValue.GetType();
            // Public indexers are returned here too, and GetValue with no index arguments throws
            // for them, so the type must not declare one.
            PropertyInfo[] propInfos = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo propInfo in propInfos)
            {
                JSONStringValue key = new JSONStringValue(propInfo.Name);
                JSONValue value = GetJSONValue(propInfo.GetValue(objValue, null));
                // Each key is a new JSONStringValue with no equality override shown, so Add does
                // not see a duplicate key.
                if (value != null) { kvList.Add(key, value); }
            }
            _jsonObjectCollection = new JSONSharp.Collections.JSONObjectCollection(kvList);
        }

        /// <summary>
        /// Matching is on the exact runtime type, so long, short, char, other numeric types and
        /// nested objects fall through and return null; only arrays are walked recursively.
        /// </summary>
        private JSONValue GetJSONValue(object objValue)
        {
            if (objValue == null)
            {
                return null;
            }
            var type = objValue.GetType();

            JSONValue retVal = null;
            if (type == typeof(int))
            {
                retVal = new JSONNumberValue(Convert.ToInt32(objValue));
            }
            else if (type == typeof(Single))
            {
                retVal = new JSONNumberValue(Convert.ToSingle(objValue));
            }
            else if (type == typeof(Double))
            {
                retVal = new JSONNumberValue(Convert.ToDouble(objValue));
            }
            else if (type == typeof(decimal))
            {
                retVal = new JSONNumberValue(Convert.ToDecimal(objValue));
            }
            else if (type == typeof(byte))
            {
                retVal = new JSONNumberValue(Convert.ToByte(objValue));
            }
            else if (type == typeof(string))
            {
                retVal = new JSONStringValue(Convert.ToString(objValue));
            }
            else if (type == typeof(bool))
            {
                retVal = new JSONBoolValue(Convert.ToBoolean(objValue));
            }
            else if(type.BaseType == typeof(Enum))
            {
                // Enums are written as their member name, a combined value as its names joined by
                // ", ", and a value with no name as its number.
                retVal = new JSONStringValue(objValue.ToString());
            }
            else if (type.IsArray)
            {
                var retValList = new List<JSONValue>();
                var arr = (Array)objValue;
                for (int i = 0; i < arr.Length; i++)
                {
                    // The result is added even when it is null, so an array of unhandled items
                    // keeps its length, with null entries.
                    var ival = GetJSONValue(arr.GetValue(i));
                    retValList.Add(ival);
                }
                retVal = new JSONSharp.Collections.JSONArrayCollection(retValList);
            }
               return retVal;
        }

        public override string ToString()
        {
            return _jsonObjectCollection.ToString();
        }

        public override string PrettyPrint()
        {
            return _jsonObjectCollection.PrettyPrint();
        }
    }
}

namespace JSONSharp.Values
{
    public class JSONBoolValue : JSONValue
    {
        private bool _value;

        public JSONBoolValue(bool value)
        {
            _value = value;
        }

        public override string ToString()
        {
            // bool.ToString gives True or False, and lower-casing yields the JSON literals true
            // and false.
            return _value.ToString().ToLower();
        }

        public override string PrettyPrint()
        {
            return ToString();
        }
    }

    public class JSONNumberValue : JSONValue
    {
        private string _value;

        protected static NumberFormatInfo JavaScriptNumberFormatInfo;

        /// <summary>
        /// A "." separator makes output independent of the machine culture, e.g. 3.25 is written as
        /// 3.25, never 3,25.
        /// </summary>
        static JSONNumberValue()
        {
            JavaScriptNumberFormatInfo = new NumberFormatInfo();
            JavaScriptNumberFormatInfo.NumberDecimalSeparator = ".";
        }

        internal JSONNumberValue(string value)
        {
            _value = value;
        }

        public JSONNumberValue(int value)
            : this(value.ToString())
        {
        }

        public JSONNumberValue(double value)
            : this(value.ToString(JavaScriptNumberFormatInfo))
        {
        }

        public JSONNumberValue(decimal value)
            : this(value.ToString(JavaScriptNumberFormatInfo))
        {
        }

        /// <summary>
        /// Single values use exponent format with six decimals, so 0.5f is written as
        /// 5.000000E-001.
        /// </summary>
        public JSONNumberValue(float value)
            : this(value.ToString("E", JavaScriptNumberFormatInfo))
        {
        }

        public JSONNumberValue(byte value)
            : this(value.ToString())
        {
        }

        public override string ToString()
        {
            return _value;
        }

        public override string PrettyPrint()
        {
            return ToString();
        }
    }

    public class JSONStringValue : JSONValue
    {
        private string _value;

        public JSONStringValue(string value)
        {
            _value = value;
        }

        public override string ToString()
        {
            return ToJSONString(_value);
        }

        public override string PrettyPrint()
        {
            return ToString();
        }

        /// <summary>
        /// The text must not be null, because ToCharArray is called on it; the result is quoted,
        /// and a slash is escaped as well, so a/b becomes "a\/b".
        /// </summary>
        public static string ToJSONString(string text)
        {
            var sb = new StringBuilder();
            sb.Append('"');
            foreach (char c in text.ToCharArray())
            {
                switch (c)
                {
                    case '\b':
                        sb.Append("\\b");
                        break;
                    case '\t':
                        sb.Append("\\t");
                        break;
                    case '\n':
                        sb.Append("\\n");
                        break;
                    case '\f':
                        sb.Append("\\f");
                        break;
                    case '\r':
                        sb.Append("\\r");
                        break;
                    case '"':
                    case '/':
                    case '\\':
                        sb.Append('\\').Append(c);
                        break;
                    default:
                        //other control characters are dropped
                        if (c > 31) { sb.Append(c); }
                        break;
                }
            }
            sb.Append('"');
            return sb.ToString();
        }
    }
}
