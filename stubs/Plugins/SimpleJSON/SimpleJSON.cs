// Stand-in for the SimpleJSON plug-in (JSON.Parse and JSONNode); parsing is handed to System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string text)
		{
			using (var doc = JsonDocument.Parse(text))
			{
				return JSONNode.From(doc.RootElement);
			}
		}
	}

	public class JSONNode
	{
		private enum Kind { Missing, Null, Object, Array, String, Number, Bool }

		private static readonly JsonSerializerOptions writeOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		private Kind kind;
		private string text = "";
		private readonly List<string> keys = new List<string>();
		private readonly List<JSONNode> children = new List<JSONNode>();

		private JSONNode(Kind kind) { this.kind = kind; }

		internal static JSONNode From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var obj = new JSONNode(Kind.Object);
					foreach (var p in e.EnumerateObject())
					{
						int i = obj.keys.IndexOf(p.Name);
						if (i >= 0) { obj.children[i] = From(p.Value); continue; }
						obj.keys.Add(p.Name);
						obj.children.Add(From(p.Value));
					}
					return obj;
				case JsonValueKind.Array:
					var arr = new JSONNode(Kind.Array);
					foreach (var v in e.EnumerateArray()) { arr.children.Add(From(v)); }
					return arr;
				case JsonValueKind.String:
					return new JSONNode(Kind.String) { text = e.GetString() };
				case JsonValueKind.Number:
					// Numbers keep their source text and are written back unchanged, while
					// SimpleJSON holds them as a double and writes that double back, so "1.50"
					// comes out there as "1.5".
					return new JSONNode(Kind.Number) { text = e.GetRawText() };
				case JsonValueKind.True:
				case JsonValueKind.False:
					return new JSONNode(Kind.Bool) { text = e.GetRawText() };
				default:
					return new JSONNode(Kind.Null) { text = "null" };
			}
		}

		private bool IsNull { get { return kind == Kind.Missing || kind == Kind.Null; } }

		public JSONNode this[string key]
		{
			get
			{
				int i = kind == Kind.Object ? keys.IndexOf(key) : -1;
				return i >= 0 ? children[i] : new JSONNode(Kind.Missing);
			}
		}

		public JSONNode this[int index]
		{
			get
			{
				bool ok = (kind == Kind.Object || kind == Kind.Array) && index >= 0 && index < children.Count;
				return ok ? children[index] : new JSONNode(Kind.Missing);
			}
		}

		/// <summary>The text of a string, number, bool or null ("null"); "" for a missing key, an object or an array.</summary>
		public string Value { get { return text; } }

		public int AsInt
		{
			get
			{
				int i;
				if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) { return i; }
				double d;
				return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
			}
		}

		public float AsFloat
		{
			get
			{
				float f;
				return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
			}
		}

		public int Count { get { return children.Count; } }

		public IEnumerable<JSONNode> Childs { get { return children; } }

		public override string ToString()
		{
			var sb = new StringBuilder();
			Write(sb);
			return sb.ToString();
		}

		private void Write(StringBuilder sb)
		{
			switch (kind)
			{
				case Kind.Object:
					sb.Append('{');
					for (int i = 0; i < children.Count; i++)
					{
						if (i > 0) { sb.Append(','); }
						sb.Append(JsonSerializer.Serialize(keys[i], writeOptions)).Append(':');
						children[i].Write(sb);
					}
					sb.Append('}');
					break;
				case Kind.Array:
					sb.Append('[');
					for (int i = 0; i < children.Count; i++)
					{
						if (i > 0) { sb.Append(','); }
						children[i].Write(sb);
					}
					sb.Append(']');
					break;
				case Kind.String:
					sb.Append(JsonSerializer.Serialize(text, writeOptions));
					break;
				case Kind.Number:
				case Kind.Bool:
					sb.Append(text);
					break;
				default:
					sb.Append("null");
					break;
			}
		}

		public void SaveToFile(string path)
		{
			var dir = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(dir)) { Directory.CreateDirectory(dir); }
			File.WriteAllText(path, ToString(), Encoding.UTF8);
		}

		public static JSONNode LoadFromFile(string path)
		{
			return JSON.Parse(File.ReadAllText(path, Encoding.UTF8));
		}

		// A missing key or a JSON null compares equal to null, as `data["error"] != null` expects.
		public static bool operator ==(JSONNode a, object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.IsNull;
			bool bNull = b == null || (b is JSONNode && ((JSONNode)b).IsNull);
			if (aNull || bNull) { return aNull && bNull; }
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
