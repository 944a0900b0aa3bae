// Stand-in for the CML base of namespace MBS (CMLBase, CMLDataBase, CMLData): records kept one a line as "key=value" pairs separated by ';'.
using System.Collections.Generic;
using System.Text;

namespace MBS
{
	/// <summary>A list of records that reads and writes its text form, one record a line.</summary>
	public class CMLBase<T> where T : CMLDataBase, new()
	{
		public List<T> Nodes = new List<T>();

		public virtual void Initialize()
		{
			Nodes = new List<T>();
		}

		/// <summary>Adds a new record whose id follows the highest one in use.</summary>
		public T AddNode()
		{
			var node = new T();
			node.id = 0;
			foreach (var n in Nodes) { if (n.id >= node.id) { node.id = n.id + 1; } }
			Nodes.Add(node);
			return node;
		}

		/// <summary>Replaces the records with those in the text; false (and no records) if a line is malformed.</summary>
		public virtual bool Parse(string text)
		{
			Initialize();
			foreach (var line in text.Replace("\r", "").Split('\n'))
			{
				if (line.Length == 0) { continue; }
				var node = new T();
				if (!node.Parse(line))
				{
					Initialize();
					return false;
				}
				if (node.id < 0) { node.id = Nodes.Count; }
				Nodes.Add(node);
			}
			return true;
		}

		public virtual string ToString(bool include_id)
		{
			var sb = new StringBuilder();
			foreach (var node in Nodes) { sb.Append(node.ToString(include_id)).Append('\n'); }
			return sb.ToString();
		}

		public override string ToString()
		{
			return ToString(true);
		}
	}

	/// <summary>One record; its id is written as the pair "id=N" when asked to.</summary>
	public abstract class CMLDataBase
	{
		public int id = -1;

		public abstract bool Parse(string line);

		public abstract string ToString(bool include_id);

		public override string ToString()
		{
			return ToString(true);
		}
	}

	/// <summary>A record of string values by key ("id" is kept for the record's id).</summary>
	public class CMLData : CMLDataBase
	{
		private readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public string this[string key]
		{
			get { string v; return values.TryGetValue(key, out v) ? v : string.Empty; }
			set { values[key] = value ?? string.Empty; }
		}

		public IEnumerable<string> Keys { get { return values.Keys; } }

		public override bool Parse(string line)
		{
			values.Clear();
			var key = new StringBuilder();
			var value = new StringBuilder();
			var current = key;
			bool hasEquals = false;
			for (int i = 0; i <= line.Length; i++)
			{
				if (i == line.Length || line[i] == ';')
				{
					if (!hasEquals && key.Length > 0) { return false; }
					if (hasEquals && key.ToString() == "id")
					{
						if (!int.TryParse(value.ToString(), out id)) { return false; }
					}
					else if (hasEquals)
					{
						values[key.ToString()] = value.ToString();
					}
					if (i == line.Length) { break; }
					key.Clear(); value.Clear(); current = key; hasEquals = false;
				}
				else if (line[i] == '\\' && i + 1 < line.Length)
				{
					i++;
					current.Append(line[i] == 'n' ? '\n' : line[i] == 'r' ? '\r' : line[i]);
				}
				else if (line[i] == '=' && !hasEquals)
				{
					hasEquals = true;
					current = value;
				}
				else
				{
					current.Append(line[i]);
				}
			}
			return true;
		}

		public override string ToString(bool include_id)
		{
			var sb = new StringBuilder();
			if (include_id) { sb.Append("id=").Append(id); }
			foreach (var kv in values)
			{
				if (sb.Length > 0) { sb.Append(';'); }
				sb.Append(Escape(kv.Key)).Append('=').Append(Escape(kv.Value));
			}
			return sb.ToString();
		}

		private static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace(";", "\\;").Replace("=", "\\=").Replace("\n", "\\n").Replace("\r", "\\r");
		}
	}
}
