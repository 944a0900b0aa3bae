// Stand-in for Unity's player: runs frames and reads console commands (engine not available here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Player
	{
		private const float maxSeconds = 120;
		private const int quietFrames = 5;

		public static void Frame() => World.Frame();

		// Runs frames for minSeconds, then until nothing waits on the network, a timer, an Invoke or a delayed Destroy.
		public static void RunUntilIdle(float minSeconds = 1)
		{
			float start = Time.time;
			int quiet = 0;
			while (Time.time - start < minSeconds || (Time.time - start < minSeconds + maxSeconds && quiet < quietFrames))
			{
				Frame();
				quiet = World.Idle ? quiet + 1 : 0;
			}
		}

		public static void Run(TextReader input, TextWriter output)
		{
			RunUntilIdle();
			string line;
			while ((line = input.ReadLine()) != null)
				if (!Execute(line, output)) return;
		}

		// Runs one command; false on quit. Keys held by `hold` are let go after the next other command.
		public static bool Execute(string commandLine, TextWriter output)
		{
			bool result = Command(commandLine, output);
			if (!commandLine.TrimStart().StartsWith("hold ")) Input.LetGo();
			return result;
		}

		private static bool Command(string commandLine, TextWriter output)
		{
			string[] parts = commandLine.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return true;
			string rest = parts.Length > 1 ? parts[1].Trim() : "";
			try
			{
				switch (parts[0])
				{
					case "quit": return false;
					case "show": Show(output); return true;
					case "wait": RunUntilIdle(float.Parse(rest, CultureInfo.InvariantCulture)); return true;
					case "call": Call(rest); break;
					case "type": TypeText(rest); break;
					case "click": PointerSimulator.Click(Resolve(rest)); break;
					case "drag":
						string[] ends = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
						PointerSimulator.Drag(Resolve(ends[0]), Resolve(ends[1]));
						break;
					case "key": Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); break;
					case "hold": Input.Hold((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); break;
					default: output.WriteLine("Unknown command: " + parts[0]); return true;
				}
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e)
			{
				output.WriteLine("Command failed: " + e.Message);
				return true;
			}
			RunUntilIdle();
			return true;
		}

		// Destroys every object and forgets coroutines, invokes, input and pending work; game time keeps going.
		public static void Reset()
		{
			World.Clear();
			CoroutineRunner.Clear();
			Input.Clear();
			PendingWork.Clear();
		}

		public static string PathOf(GameObject go)
		{
			var names = new List<string>();
			for (Transform t = go.transform; !(t is null); t = t.parentT)
			{
				List<Transform> same = Siblings(t.parentT).Where(s => s.gameObject.name == t.gameObject.name).ToList();
				int index = same.IndexOf(t) + 1;
				names.Insert(0, index > 1 ? t.gameObject.name + "[" + index + "]" : t.gameObject.name);
			}
			return string.Join("/", names);
		}

		// Resolves "Root/Child/name[2]" (the second sibling of that name); null when missing.
		public static GameObject FindPath(string path)
		{
			Transform current = null;
			foreach (string part in path.Split('/'))
			{
				Match m = Regex.Match(part, @"^(.*)\[(\d+)\]$");
				string name = m.Success ? m.Groups[1].Value : part;
				int index = m.Success ? int.Parse(m.Groups[2].Value) : 1;
				current = Siblings(current).Where(s => s.gameObject.name == name).Skip(index - 1).FirstOrDefault();
				if (current is null) return null;
			}
			return current?.gameObject;
		}

		private static IEnumerable<Transform> Siblings(Transform parent)
			=> parent is null ? World.Roots().Select(g => g.transform) : parent.children;

		private static GameObject Resolve(string path) => FindPath(path) ?? throw new ArgumentException("No object at " + path);

		private static Type TypeNamed(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				Type found = types.FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
				if (found != null) return found;
			}
			throw new ArgumentException("No component type " + name);
		}

		// "Type.Member rest" -> the scene's instance of Type, the member name and the rest.
		private static Component Target(string text, out string member, out string rest)
		{
			string[] parts = text.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
			int dot = parts[0].LastIndexOf('.');
			if (dot < 0) throw new ArgumentException("Expected Type.member: " + parts[0]);
			member = parts[0].Substring(dot + 1);
			rest = parts.Length > 1 ? parts[1] : "";
			return SceneHelper.Instance(TypeNamed(parts[0].Substring(0, dot)));
		}

		// Calls the method (public or not) with the arguments converted to its parameter types.
		private static void Call(string text)
		{
			Component target = Target(text, out string method, out string rest);
			string[] args = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			MethodInfo[] named = target.GetType().GetMethods(flags).Where(m => m.Name == method).ToArray();
			MethodInfo chosen = named.FirstOrDefault(m => m.GetParameters().Length == args.Length);
			if (chosen == null && args.Length > 1)
			{
				chosen = named.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(string));
				args = new[] { rest.Trim() };
			}
			if (chosen == null) throw new ArgumentException("No method " + method + " taking " + args.Length + " arguments");
			ParameterInfo[] ps = chosen.GetParameters();
			chosen.Invoke(chosen.IsStatic ? null : target, ps.Select((p, i) => Convert(args[i], p.ParameterType)).ToArray());
		}

		private static object Convert(string text, Type type)
		{
			if (type == typeof(string)) return text;
			if (type.IsEnum) return Enum.Parse(type, text, true);
			if (type == typeof(bool)) return bool.Parse(text);
			return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		private static void TypeText(string text)
		{
			Component target = Target(text, out string field, out string rest);
			object control = SceneHelper.FieldOf(target.GetType(), field).GetValue(target);
			if (control is Slider slider) slider.value = float.Parse(rest, CultureInfo.InvariantCulture);
			else ((InputField)control).text = rest;
		}

		// Each active Text, InputField, Button and Toggle with its path, one a line.
		private static void Show(TextWriter output)
		{
			foreach (GameObject root in World.Roots()) Show(root, output);
		}

		private static void Show(GameObject go, TextWriter output)
		{
			if (!go.activeInHierarchy) return;
			string path = PathOf(go);
			foreach (Component c in go.components)
			{
				if (c is Text text) output.WriteLine(path + " Text: " + OneLine(text.text));
				else if (c is InputField input) output.WriteLine(path + " InputField: " + OneLine(input.text));
				else if (c is Button button) output.WriteLine(path + " Button interactable=" + button.interactable.ToString().ToLowerInvariant());
				else if (c is Toggle toggle) output.WriteLine(path + " Toggle isOn=" + toggle.isOn.ToString().ToLowerInvariant());
			}
			foreach (Transform child in go.rect.children.ToArray()) Show(child.gameObject, output);
		}

		private static string OneLine(string s) => (s ?? "").Replace("\r", "").Replace("\n", "\\n");
	}
}
