// Stand-in for JSONSharp's JSONSharp.Collections.JSONObjectCollection (its source is not in this repo).
using System.Collections.Generic;
using System.Text;
using JSONSharp.Values;

namespace JSONSharp.Collections
{
    public class JSONObjectCollection : JSONValue
    {
        private Dictionary<JSONStringValue, JSONValue> _namedValues;

        public JSONObjectCollection(Dictionary<JSONStringValue, JSONValue> namedValues)
        {
            _namedValues = namedValues;
        }

        public override string ToString()
        {
            var sb = new StringBuilder("{");
            foreach (var kvp in _namedValues)
            {
                if (sb.Length > 1) { sb.Append(','); }
                sb.Append(kvp.Key.ToString()).Append(':').Append(kvp.Value == null ? "null" : kvp.Value.ToString());
            }
            return sb.Append('}').ToString();
        }

        public override string PrettyPrint()
        {
            if (_namedValues.Count == 0) { return "{}"; }
            var sb = new StringBuilder("{\n");
            CURRENT_INDENT++;
            var first = true;
            foreach (var kvp in _namedValues)
            {
                if (!first) { sb.Append(",\n"); }
                first = false;
                for (int i = 0; i < CURRENT_INDENT; i++) { sb.Append(HORIZONTAL_TAB); }
                sb.Append(kvp.Key.PrettyPrint()).Append(": ").Append(kvp.Value == null ? "null" : kvp.Value.PrettyPrint());
            }
            CURRENT_INDENT--;
            sb.Append('\n');
            for (int i = 0; i < CURRENT_INDENT; i++) { sb.Append(HORIZONTAL_TAB); }
            return sb.Append('}').ToString();
        }
    }
}
