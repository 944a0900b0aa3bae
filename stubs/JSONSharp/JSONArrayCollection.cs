// Stand-in for JSONSharp's JSONSharp.Collections.JSONArrayCollection (its source is not in this repo).
using System.Collections.Generic;
using System.Text;

namespace JSONSharp.Collections
{
    public class JSONArrayCollection : JSONValue
    {
        private List<JSONValue> _values;

        public JSONArrayCollection(List<JSONValue> values)
        {
            _values = values;
        }

        public override string ToString()
        {
            var sb = new StringBuilder("[");
            for (int i = 0; i < _values.Count; i++)
            {
                if (i > 0) { sb.Append(','); }
                sb.Append(_values[i] == null ? "null" : _values[i].ToString());
            }
            return sb.Append(']').ToString();
        }

        public override string PrettyPrint()
        {
            if (_values.Count == 0) { return "[]"; }
            var sb = new StringBuilder("[\n");
            CURRENT_INDENT++;
            for (int i = 0; i < _values.Count; i++)
            {
                if (i > 0) { sb.Append(",\n"); }
                for (int t = 0; t < CURRENT_INDENT; t++) { sb.Append(HORIZONTAL_TAB); }
                sb.Append(_values[i] == null ? "null" : _values[i].PrettyPrint());
            }
            CURRENT_INDENT--;
            sb.Append('\n');
            for (int t = 0; t < CURRENT_INDENT; t++) { sb.Append(HORIZONTAL_TAB); }
            return sb.Append(']').ToString();
        }
    }
}
