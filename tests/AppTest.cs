// Test helper: each test gets the API stand-in on a free loopback port, a fresh data folder, and the
// scene as the start builds it; commands go through the player as a person's would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class AppTest : IDisposable
{
	protected readonly ApiServer server;
	protected readonly string dataPath;
	protected readonly List<string> errors = new List<string>();

	protected AppTest()
	{
		Player.Reset();
		// The app's static state outlives the scene; a new page load starts without it.
		ChiLibrary.Network.WebLink.SetUID(-1);
		typeof(Controller).GetProperty("currentUser").SetValue(null, null);
		typeof(Controller).GetProperty("currentSession").SetValue(null, null);
		typeof(LessonScreen).GetProperty("lessonInProgress").SetValue(null, false);
		LessonScreen.selectedCards.Clear();
		server = ApiServer.Start(0);
		dataPath = Path.Combine(Path.GetTempPath(), "app-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
		Environment.SetEnvironmentVariable("API_ADDRESS", "http://127.0.0.1:" + server.Port + "/api");
		Environment.SetEnvironmentVariable("AUDIO_BUCKET_ADDRESS", "http://127.0.0.1:" + server.Port + "/bucket/");
		Environment.SetEnvironmentVariable("TTS_ADDRESS", "http://127.0.0.1:" + server.Port + "/tts");
		Application.logMessageReceived += OnLog;
	}

	void OnLog(string message, string stackTrace, LogType type)
	{
		if (type == LogType.Exception || type == LogType.Error) {
			errors.Add(message);
		}
	}

	/// <summary>Builds the main scene as the start does and runs it until the sign-in form waits.</summary>
	protected void StartMain()
	{
		AppStart.BuildMain();
		Player.RunUntilIdle();
	}

	/// <summary>Runs player commands, one a string, and returns what they printed.</summary>
	protected string Run(params string[] commands)
	{
		var output = new StringWriter();
		foreach (string command in commands) {
			Player.Execute(command, output);
		}
		return output.ToString();
	}

	protected void SignIn(string username, string password)
	{
		Run("type WPLogin.username " + username, "type WPLogin.password " + password, "call WPLogin.Login");
	}

	protected static T Get<T>() where T : Component => SceneHelper.Instance<T>();

	/// <summary>Reads a field, public or not, of an object or of a class's static state.</summary>
	protected static TValue Field<TValue>(object target, string name)
	{
		Type type = target as Type ?? target.GetType();
		for (; type != null; type = type.BaseType) {
			FieldInfo f = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
			if (f != null) {
				return (TValue)f.GetValue(f.IsStatic ? null : target);
			}
		}
		throw new MissingFieldException(name);
	}

	/// <summary>The server's state of one user, as the requests have changed it.</summary>
	protected System.Text.Json.Nodes.JsonObject ServerUser(int uid)
	{
		foreach (var user in server.State["users"].AsArray()) {
			if ((int)user["uid"] == uid) {
				return user.AsObject();
			}
		}
		return null;
	}

	public void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		Player.Reset();
		server.Stop();
		try {
			Directory.Delete(dataPath, true);
		} catch (IOException) {
		}
	}
}
