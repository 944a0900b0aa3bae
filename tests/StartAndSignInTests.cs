// The course data load and its cache; sign-in, the session and log out.
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using ChiLibrary.Network;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartAndSignInTests : AppTest
{
	const string MarkerWords = "[{\"id\":9999,\"level\":7,\"order\":1,\"numChars\":2}]";
	const string MarkerSentences = "[{\"id\":8888,\"level\":7,\"wordIds\":[9999]}]";

	string Message => Field<Text>(Get<WPLogin>(), "message").text;

	JsonObject LastSession(int uid) => ServerUser(uid)["sessions"].AsArray().Last().AsObject();

	/// <summary>Restarts the app in the same data folder, with the cache files replaced by a marker.</summary>
	void RestartWithMarkedCache()
	{
		Player.Reset();
		File.WriteAllText(Path.Combine(dataPath, "words.json"), MarkerWords);
		File.WriteAllText(Path.Combine(dataPath, "sentences.json"), MarkerSentences);
		StartMain();
	}

	/// <summary>The first start loads the ids from the API and caches them; a second start with the same timestamp reads the cache.</summary>
	[Fact]
	public void StartLoadsCourseDataAndSecondStartUsesCache()
	{
		StartMain();
		Assert.Equal(server.State["words"].AsArray().Count, DataManager.TotalWords());
		Assert.Equal(server.State["sentences"].AsArray().Count, DataManager.SentencesAtOrBelowLevel(99).Count());
		Assert.True(File.Exists(Path.Combine(dataPath, "words.json")));
		Assert.True(File.Exists(Path.Combine(dataPath, "sentences.json")));
		Assert.Equal((string)server.State["timestamp"], PlayerPrefs.GetString("localVersion"));
		Assert.True(Get<WPLogin>().gameObject.activeInHierarchy);

		RestartWithMarkedCache();
		Assert.Equal(new[] { 9999 }, DataManager.WordsAtLevel(7).Select(w => w.id));
		Assert.Equal(new[] { 8888 }, DataManager.SentencesAtOrBelowLevel(99).Select(s => s.id));
		Assert.Null(DataManager.WordsAtLevel(1));
		Assert.Empty(errors);
	}

	/// <summary>A newer timestamp on the server makes the next start load from the API again and store the new version.</summary>
	[Fact]
	public void NewerServerTimestampReloadsFromApi()
	{
		StartMain();
		server.State["timestamp"] = "2030-01-01 00:00:00";
		RestartWithMarkedCache();
		Assert.Null(DataManager.WordsAtLevel(7));
		Assert.Equal(server.State["words"].AsArray().Count, DataManager.TotalWords());
		Assert.DoesNotContain("9999", File.ReadAllText(Path.Combine(dataPath, "words.json")));
		Assert.Equal("2030-01-01 00:00:00", PlayerPrefs.GetString("localVersion"));
		Assert.Empty(errors);
	}

	/// <summary>Empty fields and a wrong password keep the form; the right one loads the user and opens a session; log out ends it.</summary>
	[Fact]
	public void SignInOpensSessionAndLogoutEndsIt()
	{
		StartMain();
		int sessionsBefore = ServerUser(2)["sessions"].AsArray().Count;
		Run("call WPLogin.Login");
		Assert.Equal("Enter your username and password.", Message);
		SignIn("learner", "");
		Assert.Equal("Enter your username and password.", Message);
		SignIn("learner", "wrong");
		Assert.Equal("Wrong username or password.", Message);
		Assert.Null(Controller.currentUser);
		Assert.Equal(sessionsBefore, ServerUser(2)["sessions"].AsArray().Count);

		SignIn("learner", "learner123");
		Assert.False(Get<WPLogin>().gameObject.activeSelf);
		Assert.Equal(2, Controller.currentUser.UID);
		Assert.Equal(ServerUser(2)["words"].AsArray().Count, Controller.currentUser.WordsSeen());
		Assert.Equal(sessionsBefore + 1, ServerUser(2)["sessions"].AsArray().Count);
		Assert.Equal((int)LastSession(2)["sess_id"], Controller.currentSession.sessID);
		Assert.False(Field<bool>(Controller.currentSession, "firstSession"));
		Assert.True(Get<Dashboard>().gameObject.activeInHierarchy);
		// Logging out mid-lesson reopens the dashboard, whose stats answer arrives after sign-out.
		Run("call Dashboard.StartLesson 1", "call LessonSetup.StartLesson");

		JsonObject session = LastSession(2);
		session["end_time"] = null;
		Run("call Controller.Logout");
		Assert.NotNull(session["end_time"]);
		Assert.True(Get<WPLogin>().gameObject.activeInHierarchy);
		Assert.Equal("", Field<InputField>(Get<WPLogin>(), "password").text);
		Assert.False(Field<GameObject>(Get<Controller>(), "mainScreen").activeSelf);
		Assert.Null(Controller.currentUser);
		Assert.False(WebLink.LoginReady());
		Assert.Empty(errors);
	}

	/// <summary>Every 15 game seconds the heartbeat records the session's end on the server.</summary>
	[Fact]
	public void HeartbeatUpdatesSessionEnd()
	{
		StartMain();
		SignIn("learner", "learner123");
		JsonObject session = LastSession(2);
		session["end_time"] = null;
		Run("wait 5");
		Assert.Null(session["end_time"]);
		Run("wait 16");
		Assert.NotNull(session["end_time"]);
		Assert.Empty(errors);
	}

	/// <summary>A uid from the page that the server does not know logs the error and returns to the form without a session.</summary>
	[Fact]
	public void UnknownUserReturnsToForm()
	{
		StartMain();
		WebLink.SetUID(99);
		Run("wait 1");
		Assert.Contains(errors, e => e.Contains("Error Getting User Data"));
		Assert.Null(Controller.currentUser);
		Assert.Null(Controller.currentSession);
		Assert.True(Get<WPLogin>().gameObject.activeInHierarchy);
		Assert.False(WebLink.LoginReady());
	}
}
