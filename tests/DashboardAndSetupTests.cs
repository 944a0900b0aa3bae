// The dashboard's widgets and level skip, lesson setup, and a revision lesson.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using PrimitiveUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DashboardAndSetupTests : AppTest
{
	/// <summary>The app's static user, session and lesson outlive Player.Reset; a fresh start has none.</summary>
	List<SetDisplay> Cards() => Field<List<SetDisplay>>(Get<LevelProgress>(), "sets");

	static string Text(object owner, string field) => Field<Text>(owner, field).text;

	static bool Interactable(object owner, string field) => Field<Selectable>(owner, field).interactable;

	static GameObject Obj(object owner, string field) => Field<GameObject>(owner, field);

	/// <summary>The learn-tab lessons made on the server in the session this sign-in opened.</summary>
	JsonArray NewLessons(int uid) => ServerUser(uid)["sessions"].AsArray().Last()["lessons"].AsArray();

	/// <summary>Cards of the lesson screen, by word id.</summary>
	static int[] CardIds() => Field<List<Card>>(Get<LessonScreen>(), "activeCards").Select(c => c.word.id).OrderBy(i => i).ToArray();

	void AssertCard(SetDisplay card, string name, string learning, string learnt, string memorised, string total, string button)
	{
		Assert.Equal(new[] { name, learning, learnt, memorised, total },
			new[] { "nameText", "learningText", "learntText", "memorisedText", "totalText" }.Select(f => Text(card, f)));
		object expected = Field<object>(card, button);
		Assert.Same(expected is Component c ? c.gameObject : expected, Obj(card, "openButton"));
	}

	/// <summary>Signing in as the full user fills the cards, progress bar, revision badge and graph from the server.</summary>
	[Fact]
	public void DashboardShowsTheUsersProgress()
	{
		StartMain();
		SignIn("learner", "learner123");

		var cards = Cards();
		Assert.Equal(6, cards.Count);
		AssertCard(cards[0], "Intro Level", "15", "15", "5", "15", "beginButton");
		AssertCard(cards[1], "Level One", "5", "2", "0", "16", "continueButton");
		AssertCard(cards[2], "Level Two", "0", "0", "0", "15", "skipButton");
		AssertCard(cards[3], "Level Three", "0", "0", "0", "0", "comingSoonObject");
		Assert.True(Obj(cards[1], "openButton").activeSelf);
		Assert.False(Obj(cards[0], "openButton").activeSelf);
		Assert.Equal(1f, Field<Image>(cards[0], "learntArc").fillAmount);

		var bar = Get<ProgressBar>();
		Assert.Equal(new[] { "20", "17", DataManager.TotalWords().ToString() },
			new[] { "learningText", "learnedText", "totalTextA" }.Select(f => Text(bar, f)));
		Assert.Equal(20f / DataManager.TotalWords(), Field<Image>(bar, "learningBar").fillAmount, 4);

		var revision = Get<Revision>();
		Assert.Equal("7", Text(revision, "revisionNotificationCounter"));
		Assert.True(Obj(revision, "notificationObject").activeSelf);

		var graph = Get<Graph>();
		Assert.Equal(new[] { "10", "20", "30", "40" }, Field<Text[]>(graph, "divisionLabels").Select(t => t.text));
		string[] weekdays = { "Sun", "Mon", "Tues", "Wed", "Thu", "Fri", "Sat" };
		Assert.Equal(weekdays[(int)DateTime.Now.DayOfWeek], Field<Text[]>(graph, "daysLabels")[6].text);
		// Words learnt two days ago (10) and yesterday (5 + 2) over a top of 50; revision words 5 yesterday.
		var shapes = Field<PrimitiveCanvas>(graph, "canvas").shapes;
		Assert.Equal(2 * (6 + 7), shapes.Count);
		var points = shapes.Where(s => s.kind == ShapeKind.Ellipse).Select(s => s.a.y).ToArray();
		Assert.Equal(new[] { 0f, 0, 0, 0, 0, 0.1f, 0, 0, 0, 0, 0, 0.2f, 0.14f, 0 }, points, new FloatEq());
		Assert.All(shapes, s => Assert.True(s.kind == ShapeKind.Ellipse ? s.b.x > 0 && s.color.a > 0 : s.stroke.thickness > 0 && s.stroke.color.a > 0));
		Assert.Empty(errors);
	}

	/// <summary>A week that crosses the year's end plots a session of December 31 on its day.</summary>
	[Fact]
	public void GraphPlotsTheLastDayOfTheYear()
	{
		var sessions = ServerUser(2)["sessions"].AsArray();
		sessions[0]["start_time"] = "2025-06-01 12:00:00";
		sessions[1]["start_time"] = "2025-12-31 12:00:00";
		StartMain();
		SignIn("learner", "learner123");
		Controller.currentSession.startTime = new DateTime(2026, 1, 2, 12, 0, 0);
		var graph = Get<Graph>();
		graph.Refresh();
		Player.RunUntilIdle();
		var points = Field<PrimitiveCanvas>(graph, "canvas").shapes.Where(s => s.kind == ShapeKind.Ellipse).Select(s => s.a.y);
		Assert.Equal(new[] { 0f, 0, 0, 0, 0.1f, 0, 0, 0, 0, 0, 0, 0.14f, 0, 0 }, points, new FloatEq());
	}

	class FloatEq : IEqualityComparer<float>
	{
		public bool Equals(float a, float b) => Math.Abs(a - b) < 1e-4f;
		public int GetHashCode(float f) => 0;
	}

	/// <summary>The cards open on the user's level page; a nav dot opens its card, whose skip asks first, saves the level on the server and refreshes the cards; each card's button acts on its own level.</summary>
	[Fact]
	public void SkipToLevelSavesItAndRefreshesTheCards()
	{
		StartMain();
		SignIn("learner", "learner123");
		Run("call MobileHelpScreen.Close");
		const string levels = "Controller/mainScreen/Dashboard/LevelProgress/";
		string Card(int i) => levels + "horizontalScrollSnap/levelCard(Clone)[" + (i + 1) + "]/";
		float[] Dots() => Field<List<NavDot>>(Get<LevelProgress>(), "navDots").Select(d => Field<Transform>(d, "fillTransform").localScale.x).ToArray();
		string shown = Run("show");
		Assert.Single(shown.Split('\n'), line => line.Contains("levelCard") && line.Contains(" Button "));
		Assert.Contains(Card(1) + "continueButton Button", shown);
		Assert.Equal(new[] { 0f, 1, 0, 0, 0, 0 }, Dots());
		// A swipe toward the left turns to the next card, one toward the right back.
		Assert.Contains(Card(2) + "skipButton Button", Run("drag " + Card(2).TrimEnd('/') + " " + Card(1).TrimEnd('/'), "show"));
		Assert.Equal(new[] { 0f, 0, 1, 0, 0, 0 }, Dots());
		Run("drag " + Card(1).TrimEnd('/') + " " + Card(2).TrimEnd('/'));
		Assert.Equal(new[] { 0f, 1, 0, 0, 0, 0 }, Dots());

		Run("click " + levels + "navParent/navDot(Clone)[3]");
		Assert.Equal(new[] { 0f, 0, 1, 0, 0, 0 }, Dots());
		Run("click " + Card(2) + "skipButton");
		var skip = Get<ConfirmSkip>();
		Assert.Contains("ConfirmSkip/message Text: Skip to HSK Level 2?", Run("show"));
		Run("call ConfirmSkip.Confirm");

		Assert.False(skip.gameObject.activeSelf);
		Assert.Equal(2, (int)ServerUser(2)["default_level"]);
		Assert.Equal(2, (int)ServerUser(2)["last_level"]);
		var cards = Cards();
		AssertCard(cards[1], "Level One", "5", "2", "0", "16", "beginButton");
		AssertCard(cards[2], "Level Two", "0", "0", "0", "15", "continueButton");
		Assert.True(Obj(cards[2], "openButton").activeSelf);
		Assert.DoesNotContain(Card(2) + "skipButton", Run("show"));
		// The closed card keeps neither its old button nor its new one.
		shown = Run("click " + levels + "navParent/navDot(Clone)[2]", "show");
		Assert.DoesNotContain(Card(2) + "continueButton", shown);
		Assert.DoesNotContain(Card(2) + "skipButton", shown);
		Run("click " + Card(1) + "beginButton");
		Assert.Contains("lessonSetup/header Text: HSK Level 1", Run("show"));
		Assert.Empty(errors);
	}

	/// <summary>Cancelling the skip leaves the level as it was.</summary>
	[Fact]
	public void CancelledSkipChangesNothing()
	{
		StartMain();
		SignIn("learner", "learner123");
		var skip = Get<ConfirmSkip>();
		Cards()[2].SkipToLevel();
		skip.Cancel();
		Player.RunUntilIdle();

		Assert.False(skip.gameObject.activeSelf);
		Assert.Equal(1, (int)ServerUser(2)["default_level"]);
		Assert.Equal(1, Controller.currentUser.defaultLevel);
	}

	/// <summary>The new-level popup shows on the next level's card once every word of the user's level is learned.</summary>
	[Fact]
	public void NextLevelPopupWhenTheLevelIsLearned()
	{
		var words = ServerUser(2)["words"].AsArray();
		StartMain();
		SignIn("learner", "learner123");
		foreach (var card in Cards()) {
			Obj(card, "newLevelPopup").SetActive(false);
		}
		Get<Dashboard>().Open(true);
		Player.RunUntilIdle();
		Assert.False(Obj(Cards()[2], "newLevelPopup").activeSelf);

		for (int id = 16; id <= 31; id++) {
			var stats = words.FirstOrDefault(w => (int)w["m_id"] == id);
			if (stats == null) {
				words.Add(stats = new JsonObject { ["m_id"] = id, ["next_revision"] = "null" });
			}
			stats["status"] = 2;
		}
		Get<Dashboard>().Open(true);
		Player.RunUntilIdle();
		Assert.True(Obj(Cards()[2], "newLevelPopup").activeSelf);
		Assert.Equal("16", Text(Cards()[1], "memorisedText"));
	}

	/// <summary>The revision badge and toggle need at least five due words.</summary>
	[Theory]
	[InlineData(5, true)]
	[InlineData(4, false)]
	public void RevisionBadgeNeedsFiveDueWords(int due, bool shown)
	{
		int[] dueIds = { 6, 7, 8, 9, 10, 19, 20 };
		foreach (var stats in ServerUser(2)["words"].AsArray().Where(w => Array.IndexOf(dueIds, (int)w["m_id"]) >= due)) {
			stats["status"] = 2;
		}
		StartMain();
		SignIn("learner", "learner123");

		var revision = Get<Revision>();
		Assert.Equal(shown, Obj(revision, "notificationObject").activeSelf);
		Assert.Equal(shown, Interactable(revision, "revisionToggle"));
		if (shown) {
			Assert.Equal(due.ToString(), Text(revision, "revisionWordsWaiting"));
		}
		Assert.Equal(shown, Run("show").Contains("revisionNotificationCounter"));
		// The next user's badge, with no word due, shows no count of the last one's.
		Run("call Controller.Logout");
		SignIn("trial", "trial123");
		Assert.DoesNotContain("revisionWordsWaiting", Run("show"));
	}

	/// <summary>A level card's button opens its setup; starting makes the lesson on the server and opens its cards.</summary>
	[Fact]
	public void LessonSetupStartsALesson()
	{
		StartMain();
		SignIn("learner", "learner123");
		Cards()[1].BeginLevel();

		var setup = Get<LessonSetup>();
		Assert.True(setup.gameObject.activeInHierarchy);
		Assert.Equal("HSK Level 1", Text(setup, "header"));
		Assert.Equal("10", Field<InputField>(setup, "countField").text);
		Assert.Equal("Words Remaining At Level: 4", Text(setup, "remainingLabel"));

		setup.StartLesson();
		Player.RunUntilIdle();

		var lesson = NewLessons(2).Single();
		Assert.Equal(1, (int)lesson["level"]);
		Assert.Equal(10, (int)lesson["lesson_size"]);
		Assert.Equal(0, (int)lesson["revision_size"]);
		Assert.False(setup.gameObject.activeSelf);
		Assert.True(Get<LessonScreen>().gameObject.activeInHierarchy);
		int[] ids = CardIds();
		Assert.Equal(10, ids.Length);
		Assert.All(ids, id => Assert.InRange(id, 16, 31));
		Assert.All(ids, id => Assert.Equal(WordStats.WordRank.Unlearned, Controller.currentUser.WordRank(id)));
		Assert.Empty(errors);
	}

	/// <summary>The new-word count stays between min and the words left at the level; buttons turn off at the ends.</summary>
	[Fact]
	public void CountClampsToMinAndWordsLeft()
	{
		StartMain();
		SignIn("learner", "learner123");
		Cards()[1].BeginLevel();
		var setup = Get<LessonSetup>();
		var field = Field<InputField>(setup, "countField");

		setup.CountDown();
		setup.CountDown();
		Assert.Equal("5", field.text);
		Assert.False(Interactable(setup, "countDown"));
		Assert.True(Interactable(setup, "countUp"));

		setup.CountFromText("99");
		Assert.Equal("14", field.text);
		Assert.False(Interactable(setup, "countUp"));
		Assert.Equal("Words Remaining At Level: 0", Text(setup, "remainingLabel"));

		setup.CountFromText("seven");
		Assert.Equal("14", field.text);
		setup.CountFromText("2");
		Assert.Equal("5", field.text);
	}

	/// <summary>The most words offered: max when the level has more left, and learned words top up a level with fewer than min left.</summary>
	[Theory]
	[InlineData(2, 12, "12")]
	[InlineData(0, 20, "5")]
	public void OfferedWordsCappedByMaxAndToppedUpToMin(int level, int max, string most)
	{
		StartMain();
		SignIn("learner", "learner123");
		SceneHelper.Set<LessonSetup>("max", max);
		Get<Dashboard>().StartLesson(level);
		var setup = Get<LessonSetup>();

		setup.CountFromText("99");
		Assert.Equal(most, Field<InputField>(setup, "countField").text);
		Assert.False(Interactable(setup, "countUp"));
		if (level == 0) {
			setup.StartLesson();
			Player.RunUntilIdle();
			Assert.Equal(5, CardIds().Length);
			Assert.All(CardIds(), id => Assert.True(Controller.currentUser.HasLearnedWord(id)));
		}
	}

	/// <summary>Revision words added to a level lesson are capped by max minus the new words and by the words due.</summary>
	[Fact]
	public void RevisionWordsAddedToALesson()
	{
		StartMain();
		SignIn("learner", "learner123");
		Cards()[1].BeginLevel();
		var setup = Get<LessonSetup>();
		var rField = Field<InputField>(setup, "rCountField");
		Assert.True(Field<Button>(setup, "addRevisionWordsButton").gameObject.activeSelf);

		setup.AddRevisionWords();
		Assert.True(Obj(setup, "revisionWordsObject").activeSelf);
		setup.RCountUp();
		setup.RCountUp();
		Assert.Equal("7", rField.text);
		Assert.False(Interactable(setup, "rCountUp"));
		setup.CountUp();
		setup.RCountFromText("20");
		Assert.Equal("6", rField.text);

		setup.StartLesson();
		Player.RunUntilIdle();
		var lesson = NewLessons(2).Single();
		Assert.Equal(14, (int)lesson["lesson_size"]);
		Assert.Equal(6, (int)lesson["revision_size"]);
		Assert.Equal(20, CardIds().Length);
		Assert.Equal(6, CardIds().Count(id => Controller.currentUser.RevisionWords().Contains(id)));
		Assert.Empty(errors);
	}

	/// <summary>A trial user with no words left gets the trial-expired popup instead of the setup; one with words left gets the setup.</summary>
	[Theory]
	[InlineData(0, true)]
	[InlineData(6, false)]
	public void TrialUserWithoutWordsLeftGetsThePopup(int wordsLeft, bool expired)
	{
		ServerUser(1)["trial_words_remaining"] = wordsLeft;
		StartMain();
		SignIn("trial", "trial123");
		Cards()[0].BeginLevel();

		var setup = Get<LessonSetup>();
		Assert.Equal(expired, Obj(setup, "trialExpiredPopup").activeSelf);
		Assert.Equal(!expired, Obj(setup, "setupWindow").activeSelf);
		Assert.Empty(NewLessons(1));
	}

	/// <summary>A new user's lesson setup keeps its count buttons off.</summary>
	[Fact]
	public void NewUserKeepsTheDefaultCount()
	{
		StartMain();
		SignIn("newbie", "newbie123");
		Get<SkillLevelSelect>().Beginner();
		Player.RunUntilIdle();

		var setup = Get<LessonSetup>();
		Assert.True(setup.gameObject.activeInHierarchy);
		Assert.Equal("10", Field<InputField>(setup, "countField").text);
		Assert.False(Interactable(setup, "countUp"));
		Assert.False(Interactable(setup, "countDown"));
	}

	/// <summary>The revision toggle opens a review of the due words; starting it makes a level -1 lesson of those words.</summary>
	[Fact]
	public void RevisionLessonOfTheDueWords()
	{
		StartMain();
		SignIn("learner", "learner123");
		Get<Revision>().BeginRevision();

		var setup = Get<LessonSetup>();
		Assert.Equal("Review", Text(setup, "header"));
		Assert.Equal("7", Field<InputField>(setup, "countField").text);
		Assert.Equal("Remaining Words to Revise: 0", Text(setup, "remainingLabel"));
		Assert.False(Field<Button>(setup, "addRevisionWordsButton").gameObject.activeSelf);

		setup.StartLesson();
		Player.RunUntilIdle();

		var lesson = NewLessons(2).Single();
		Assert.Equal(-1, (int)lesson["level"]);
		Assert.Equal(7, (int)lesson["lesson_size"]);
		Assert.Equal(1, (int)ServerUser(2)["last_level"]);
		Assert.Equal(new[] { 6, 7, 8, 9, 10, 19, 20 }, CardIds());
		Assert.Empty(errors);
	}
}
