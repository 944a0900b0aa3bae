// Stand-in for Unity's UnityEngine.Resources and TextAsset (engine not available here).
using System;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private string _text = "";

		public TextAsset() { }
		public TextAsset(string text) { _text = text ?? ""; }

		public string text => _text;
	}

	// Text assets are files under the folder named by RESOURCES_PATH (default: Resources beside the program).
	public static class Resources
	{
		private static readonly string[] extensions = { ".txt", ".json", ".bytes", ".xml", "" };

		public static Object Load(string path) => Load(path, typeof(Object));

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			string folder = Environment.GetEnvironmentVariable("RESOURCES_PATH");
			if (string.IsNullOrEmpty(folder)) folder = Path.Combine(AppContext.BaseDirectory, "Resources");
			foreach (string ext in extensions)
			{
				string file = Path.Combine(folder, path + ext);
				if (File.Exists(file))
					return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(path) };
			}
			return null;
		}
	}
}
