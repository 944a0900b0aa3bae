/*
 * Drives the sentence test end to end through scripted commands and checks both what the app shows
 * and what the fake server records. Each test edits the server's users or sentences before
 * StartMain, signs in and reaches the test through StartTest, then answers with Answer or
 * AnswerAll. Answer reads the shown question's private correct answer and works the controls that
 * question kind uses; AnswerAll repeats it while the test runs and records each question's type
 * and sentence. Rows and Stats then read the results table and the server's word and sentence
 * stats for the assertions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SentenceTestTests : AppTest
{
	/// <summary>
	/// These are the order questions answered by placing tiles in trays; the three-round test
	/// expects them only in the last round.
	/// </summary>
	static readonly Type[] multiWord = { typeof(WrittenPinyinOrderQuestion), typeof(AudioPinyinOrderQuestion) };

	public SentenceTestTests()
	{
		// xUnit builds a new instance for each test, so every test starts Unity's random sequence
		// from the same seed.
		UnityEngine.Random.InitState(7);
	}

	SentenceTest Test => Get<SentenceTest>();
	TestQuestion Current => Field<TestQuestion>(Test, "currQuestion");
	/// <summary>
	/// With five words, indices 0 to 4 are round 0, 5 to 9 round 1 and 10 to 14 round 2.
	/// </summary>
	int Round => Field<int>(Test, "currIndex") / Field<int>(Test, "numberOfWords");
	/// <summary>
	/// Today(1) gives tomorrow as yyyy-MM-dd, which the tests match as a prefix of next_revision.
	/// </summary>
	static string Today(int days) => DateTime.Now.Date.AddDays(days).ToString("yyyy-MM-dd");

	/// <summary>Signs in (unless already in, with no user), starts a lesson at the level through the lesson setup and moves on to its test.</summary>
	void StartTest(string user, int level, bool begin = true)
	{
		// A null user skips signing in, for a second test in a session already signed in.
		if (user != null) {
			SignIn(user, user + "123");
		}
		Run("call Dashboard.StartLesson " + level, "call LessonSetup.StartLesson", "call LessonScreen.StartTest");
		if (begin) {
			Run("call SentenceTest.StartTest");
		}
	}

	/// <summary>Drops the user's stats of these words on the server, as if never seen.</summary>
	void Forget(int uid, params int[] ids)
	{
		// Stats entries are matched by m_id; ToList copies the matches first so the array is not
		// changed while it is being enumerated.
		var words = ServerUser(uid)["words"].AsArray();
		foreach (var w in words.Where(w => ids.Contains((int)w["m_id"])).ToList()) {
			words.Remove(w);
		}
	}

	/// <summary>
	/// Returns null when the user has no entry for the id, which Tested turns into 0.
	/// </summary>
	JsonNode Stats(int uid, string list, string key, int id) => ServerUser(uid)[list].AsArray().FirstOrDefault(s => (int)s[key] == id);
	int Tested(int uid, int sid) => (int?)Stats(uid, "sentences", "s_id", sid)?["times_tested"] ?? 0;

	/// <summary>
	/// Builds the tiles in tray order by taking, for each tray, the first unused loose tile whose
	/// wordId matches the tray's target, so a repeated word gets a separate tile for each tray.
	/// </summary>
	List<WOWord> Tiles(TestQuestion q)
	{
		WordOrdering wo = Field<WordOrdering>(q, "wordOrdering");
		var loose = Field<List<WOWord>>(wo, "activeWords").ToList();
		var tiles = new List<WOWord>();
		foreach (WOTray tray in Field<List<WOTray>>(wo, "activeTrays")) {
			WOWord w = loose.First(x => x.wordId == tray.targetId);
			loose.Remove(w);
			tiles.Add(w);
		}
		return tiles;
	}

	/// <summary>Answers the question on show as its controls would, then continues to the next.</summary>
	void Answer(bool right)
	{
		TestQuestion q = Current;
		string name = q.GetType().Name;
		if (q is TypePinyinQuestion) {
			// A right answer types the question's stored answer; a wrong one types "zzz".
			Run("type TypePinyinQuestion.input " + (right ? Field<string>(q, "correctAnswer") : "zzz"), "call TypePinyinQuestion.Submit");
		} else if (multiWord.Contains(q.GetType())) {
			List<WOWord> tiles = Tiles(q);
			if (!right) {
				tiles.Reverse();
			}
			// The first tile is dragged onto the first tray; the others are clicked into the next free ones.
			WOTray first = Field<List<WOTray>>(Field<WordOrdering>(q, "wordOrdering"), "activeTrays")[0];
			Run("drag " + Player.PathOf(tiles[0].gameObject) + " " + Player.PathOf(first.gameObject));
			foreach (WOWord w in tiles.Skip(1)) {
				Run("click " + Player.PathOf(w.gameObject));
			}
			Assert.True(Field<Button>(q, "submitButton").interactable);
			Run("call " + name + ".Submit");
		} else {
			int c = Field<int>(q, "correctAnswer");
			// Adding one modulo three picks another of the three options, so a correct answer of 2
			// gives 0.
			Run("call " + name + ".SelectOption " + (right ? c : (c + 1) % 3));
		}
		// Continue and then Finished move the test on to its next question.
		Run("call " + name + ".Continue", "call " + name + ".Finished");
	}

	/// <summary>Answers every question as the rule says for the asked word and round; returns the questions' types and sentences.</summary>
	List<(Type type, int sentence)> AnswerAll(Func<int, int, bool> right)
	{
		var asked = new List<(Type, int)>();
		while (Test.testRunning) {
			TestQuestion q = Current;
			asked.Add((q.GetType(), Field<Sentence>(q, "sentence").id));
			// The progress label must show the question's number, counting from 1, before it is
			// answered.
			Assert.Contains("SentenceTest/test/progress/countLabel Text: " + asked.Count, Run("show"));
			Answer(right(Field<Word>(q, "word").id, Round));
		}
		return asked;
	}

	Dictionary<string, string[]> Rows() => Field<List<TestResult>>(Test, "resultObjects").ToDictionary(
		r => Field<Text>(r, "word").text.Split(':')[0],
		r => new[] { "timesTested", "correct", "incorrect", "percentage" }.Select(f => Field<Text>(r, f).text).ToArray());

	[Fact]
	public void ThreeRoundsAllRight_LearnWordsCountSentencesAndCompleteLevel()
	{
		Forget(2, 11, 12, 13, 14, 15);
		// Saves times_tested for sentences 1 to 8 before the test so each sentence's count can be
		// checked as an increase.
		var seedTested = Enumerable.Range(1, 8).ToDictionary(s => s, s => Tested(2, s));
		StartMain();
		StartTest("learner", 0);

		var asked = AnswerAll((word, round) => true);

		// Fifteen questions are five words in three rounds: ten single-word questions, then five
		// order questions.
		Assert.Equal(15, asked.Count);
		Assert.All(asked.Take(10), a => Assert.DoesNotContain(a.type, multiWord));
		Assert.All(asked.Skip(10), a => Assert.Contains(a.type, multiWord));
		Dictionary<string, string[]> rows = Rows();
		foreach (int id in new[] { 11, 12, 13, 14, 15 }) {
			string[] row = rows[DataManager.GetWord(id).chinese];
			// Columns are times tested, correct, incorrect and percentage, so all right means
			// tested equals correct and nothing incorrect.
			Assert.Equal(row[0], row[1]);
			Assert.Equal(new[] { "0", "100%" }, row.Skip(2));
			JsonNode stats = Stats(2, "words", "m_id", id);
			Assert.Equal(1, (int)stats["status"]);
			// A new word answered right every time becomes status 1, due again tomorrow.
			Assert.StartsWith(Today(1), (string)stats["next_revision"]);
		}
		foreach (var group in asked.GroupBy(a => a.sentence)) {
			Assert.Equal(seedTested[group.Key] + group.Count(), Tested(2, group.Key));
		}

		Run("call SentenceTest.EndLesson");
		Assert.Contains("LevelComplete/levelText Text: Basic Intro Level", Run("show"));
		Run("click Controller/mainScreen/Dashboard");
		Assert.False(Get<LevelComplete>().gameObject.activeSelf);
		Assert.True(Field<Toggle>(Get<Controller>(), "dashboardToggle").isOn);
		Assert.Equal("", (string)ServerUser(2)["lesson_in_progress"]);
		Assert.Empty(errors);
	}

	/// <summary>Learned words move on the revision steps by how many of their three answers were right.</summary>
	[Fact]
	public void LearnedWords_RepeatTimerFollowsScore()
	{
		// Word 7 starts at revision step 3, so three right answers take it to status 2 without a
		// step change.
		Stats(2, "words", "m_id", 7)["revision_step"] = 3;
		var rounds = new Dictionary<int, bool[]> {
			[6] = new[] { true, false, true },
			[7] = new[] { true, true, true },
			[8] = new[] { false, false, true },
			[9] = new[] { false, false, false },
			[10] = new[] { true, false, false },
		};
		StartMain();
		StartTest("learner", 0);

		AnswerAll((word, round) => rounds[word][round]);

		Dictionary<string, string[]> rows = Rows();
		// Word 6 with two of three right gives 66%, step 2 and five days; word 9 with none right
		// gives 0%, step 0 and one day; a days value of -1 skips the date check.
		var expected = new (int id, string percent, int status, int step, int days)[] {
			(6, "66%", 1, 2, 5), (7, "100%", 2, 3, -1), (8, "33%", 1, 2, 5), (9, "0%", 1, 0, 1), (10, "33%", 1, 1, 3) };
		foreach (var e in expected) {
			Assert.Equal(e.percent, rows[DataManager.GetWord(e.id).chinese][3]);
			JsonNode stats = Stats(2, "words", "m_id", e.id);
			Assert.Equal(e.status, (int)stats["status"]);
			Assert.Equal(e.step, (int)stats["revision_step"]);
			if (e.days > 0) {
				Assert.StartsWith(Today(e.days), (string)stats["next_revision"]);
			}
		}
		Assert.Empty(errors);
	}

	/// <summary>One wrong answer keeps a new word unlearned, so the level is not complete at the lesson's end.</summary>
	[Fact]
	public void WrongAnswer_KeepsWordUnlearnedAndLevelOpen()
	{
		Forget(2, 11, 12, 13, 14, 15);
		StartMain();
		StartTest("learner", 0);

		// Only word 11's answer in round 0 is wrong; every other answer is right.
		AnswerAll((word, round) => word != 11 || round != 0);
		Assert.Contains("SentenceTest/results/resultsParent/", Run("show"));
		Run("call SentenceTest.EndLesson");

		// Word 11 stays at status 0 while the four others are learned.
		Assert.Equal(new[] { 0, 1, 1, 1, 1 }, new[] { 11, 12, 13, 14, 15 }.Select(id => (int)Stats(2, "words", "m_id", id)["status"]));
		Assert.False(Get<LevelComplete>().gameObject.activeSelf);
		Assert.True(Field<Toggle>(Get<Controller>(), "dashboardToggle").isOn);
		// The next test's question shows without the last test's rows.
		StartTest(null, 0);
		Assert.DoesNotContain("resultsParent", Run("show"));
		Assert.Empty(errors);
	}

	/// <summary>Each question type, put in the test's question lists as a scene could, records its answer by category.</summary>
	[Theory]
	[InlineData("BasicPinyinQuestion", true)]
	[InlineData("BasicToneQuestion", false)]
	[InlineData("BasicTranslationQuestion", true)]
	[InlineData("MultiChoiceEnglishQuestion", false)]
	[InlineData("MultichoiceChineseQuestion", true)]
	[InlineData("TypePinyinQuestion", false)]
	[InlineData("WrittenPinyinOrderQuestion", false)]
	[InlineData("AudioPinyinOrderQuestion", true)]
	public void QuestionType_RecordsAnswer(string typeName, bool right)
	{
		StartMain();
		// Gathers the questions in all three lists and picks the first of the named type; the
		// matching list is then set to hold only it, and the loop answers right until it is the
		// current question.
		var all = new[] { "basicQuestions", "singleWordQuestions", "multiWordQuestions" }.SelectMany(f => Field<TestQuestion[]>(Test, f));
		TestQuestion q = all.First(x => x.GetType().Name == typeName);
		SceneHelper.Set<SentenceTest>(multiWord.Contains(q.GetType()) ? "multiWordQuestions" : "singleWordQuestions", new[] { q });
		StartTest("learner", 0);
		while (Current != q) {
			Answer(true);
		}
		int word = Field<Word>(q, "word").id, sentence = Field<Sentence>(q, "sentence").id;
		string counter = right ? "times_correct" : "times_incorrect";
		// The counter and currIndex are read just before answering so each can be checked to rise
		// by one.
		int before = (int?)Stats(2, "sentences", "s_id", sentence)?[counter] ?? 0, index = Field<int>(Test, "currIndex");

		Answer(right);

		Assert.Equal(before + 1, (int)Stats(2, "sentences", "s_id", sentence)[counter]);
		// The word's history for the question's category holds the newest answer first, as 1 for
		// right and 0 for wrong.
		string history = (string)Stats(2, "words", "m_id", word)[q.category.ToString().ToLowerInvariant()];
		Assert.Equal(right ? '1' : '0', history[0]);
		Assert.Equal(index + 1, Field<int>(Test, "currIndex"));
		Assert.Empty(errors);
	}

	/// <summary>A first lesson (the seed's new trial user's) shows a trial user the popup at the third question, and ends on the first-time screen or the trial's offer.</summary>
	[Theory]
	[InlineData("starter", 4, true)]
	[InlineData("newbie", 3, false)]
	public void FirstLesson_PopupAndFirstTimeEnd(string user, int uid, bool trial)
	{
		// Setting first_run marks the user's next lesson as a first lesson.
		ServerUser(uid)["first_run"] = 1;
		StartMain();
		StartTest(user, 0);
		var popup = Field<FirstTimePopup>(Test, "firstTimePopup");
		Answer(true);
		Assert.False(popup.gameObject.activeSelf);
		Answer(true);

		Assert.Equal(trial, popup.gameObject.activeSelf);
		if (trial) {
			// After two answers the popup shows the test's length minus two as the questions left.
			Assert.Equal((Field<Word[]>(Test, "testOrder").Length - 2).ToString(), Field<Text>(popup, "questionsLeftText").text);
		}
		// Skipping to the end and ending the lesson must show no result rows.
		Run("call SentenceTest.SkipToEnd", "call SentenceTest.EndLesson");
		Assert.DoesNotContain("resultsParent", Run("show"));
		Assert.Equal(trial, Field<GameObject>(Test, "trialFirstTimeObj").activeSelf);
		Assert.Equal(!trial, Field<GameObject>(Test, "firstTimeObj").activeSelf);
		if (trial) {
			Run("call SentenceTest.RejectCoupon");
			Assert.True(Get<PostTrialSurvey>().gameObject.activeInHierarchy);
			Assert.Equal("", (string)ServerUser(uid)["lesson_in_progress"]);
		}
		Assert.Empty(errors);
	}

	/// <summary>A word with no usable sentence is left out of the test; with none at all the test shows its empty state.</summary>
	[Theory]
	[InlineData(new[] { 8 }, 4)]
	[InlineData(new[] { 2, 4, 6, 8 }, 0)]
	public void WordsWithoutSentences_LeftOut(int[] removed, int words)
	{
		// Removing sentence 8 leaves four words without word 11; removing 2, 4, 6 and 8 leaves
		// none.
		var sentences = server.State["sentences"].AsArray();
		foreach (var s in sentences.Where(s => removed.Contains((int)s["id"])).ToList()) {
			sentences.Remove(s);
		}
		Forget(2, 11, 12, 13, 14, 15);
		StartMain();
		StartTest("learner", 0, false);

		Assert.Equal(words == 0, Field<GameObject>(Test, "noWords").activeSelf);
		Assert.Equal(words > 0, Field<GameObject>(Test, "preTest").activeSelf);
		if (words > 0) {
			Run("call SentenceTest.StartTest");
			// Each remaining word gets three questions, one a round.
			Assert.Equal(words * 3, AnswerAll((word, round) => true).Count);
			Assert.DoesNotContain(DataManager.GetWord(11).chinese, Rows().Keys);
			Assert.Equal(0, (int)Stats(2, "words", "m_id", 11)["status"]);
		}
		Assert.Empty(errors);
	}
}
