// The first-run choice and the placement test.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FirstRunTests : AppTest
{
	static bool Active(string field) => Field<GameObject>(Get<FirstTimeTest>(), field).activeInHierarchy;

	void SignInNewbie()
	{
		StartMain();
		SignIn("newbie", "newbie123");
	}

	/// <summary>Answers one placement level with the given number of wrong answers, continuing after each.</summary>
	void AnswerLevel(int wrong)
	{
		FirstTimeTest test = Get<FirstTimeTest>();
		for (int q = 0; q < 4; q++) {
			int correct = Field<int>(test, "correctAnswer");
			Run("call FirstTimeTest.Answer " + (q < wrong ? (correct + 1) % 3 : correct), "call FirstTimeTest.Continue");
		}
	}

	/// <summary>A new user sees the choice; beginner records it and opens lesson setup at the intro level.</summary>
	[Fact]
	public void BeginnerOpensIntroLessonSetup()
	{
		SignInNewbie();
		var select = Get<SkillLevelSelect>();
		Assert.True(select.gameObject.activeInHierarchy);
		Assert.True(Field<Button>(select, "beginnerButton").interactable);
		Assert.True(Field<bool>(Controller.currentSession, "firstSession"));

		Run("call SkillLevelSelect.Beginner");
		Assert.False(select.gameObject.activeSelf);
		Assert.False(Field<Button>(select, "experiencedButton").interactable);
		Assert.True(Controller.newUser);
		Assert.True(Get<LessonSetup>().gameObject.activeInHierarchy);
		Assert.Equal("Intro Level", Field<Text>(Get<LessonSetup>(), "header").text);
		Assert.Equal(1, (int)ServerUser(3)["first_run"]);
		Assert.Equal(1, (int)ServerUser(3)["beginner"]);
		Assert.Empty(errors);
	}

	/// <summary>Experienced records the choice and opens the placement test at its start page.</summary>
	[Fact]
	public void ExperiencedOpensPlacementTest()
	{
		SignInNewbie();
		Run("call SkillLevelSelect.Experienced");
		Assert.False(Get<SkillLevelSelect>().gameObject.activeSelf);
		Assert.False(Controller.newUser);
		Assert.True(Active("preQuizObject"));
		Assert.False(Active("quizObject"));
		Assert.False(Field<GameObject>(Get<Controller>(), "mainScreen").activeSelf);
		Assert.Equal(1, (int)ServerUser(3)["first_run"]);
		Assert.Equal(0, (int)ServerUser(3)["beginner"]);
		Assert.Empty(errors);
	}

	/// <summary>The choice is offered only to a user with no seen words who has not made it yet.</summary>
	[Theory]
	[InlineData(3, "newbie", "newbie123", 1)]
	[InlineData(2, "learner", "learner123", 0)]
	public void NoChoiceOnceMadeOrWithSeenWords(int uid, string user, string password, int firstRun)
	{
		ServerUser(uid)["first_run"] = firstRun;
		StartMain();
		SignIn(user, password);
		Assert.False(Get<SkillLevelSelect>().gameObject.activeSelf);
		Assert.True(Get<Dashboard>().gameObject.activeInHierarchy);
		Assert.Empty(errors);
	}

	/// <summary>Failing the first placement level places the user at level 1, saves it and opens the dashboard.</summary>
	[Fact]
	public void PlacementFailSavesLevel()
	{
		SignInNewbie();
		Run("call SkillLevelSelect.Experienced", "call FirstTimeTest.StartQuiz");
		Assert.True(Active("quizObject"));
		Assert.Equal("What does 你好 mean?", Field<Text>(Get<FirstTimeTest>(), "questionText").text);
		AnswerLevel(4);
		Assert.True(Active("postQuizObject"));
		Assert.Equal("HSK Level 1", Field<Text>(Get<FirstTimeTest>(), "resultsLevelText").text);

		Run("call FirstTimeTest.CloseFTTest");
		Assert.Equal(1, (int)ServerUser(3)["default_level"]);
		Assert.Equal(1, (int)ServerUser(3)["last_level"]);
		Assert.Equal(1, Controller.currentUser.defaultLevel);
		Assert.False(Get<FirstTimeTest>().gameObject.activeSelf);
		Assert.True(Get<Dashboard>().gameObject.activeInHierarchy);
		Assert.Empty(errors);
	}

	/// <summary>The fail (4 wrong) and partial (2-3 wrong) thresholds over two levels pick the level saved.</summary>
	[Theory]
	[InlineData(3, 1, 2, true)]
	[InlineData(2, 2, 1, false)]
	[InlineData(1, 2, 2, false)]
	[InlineData(0, 4, 2, false)]
	public void PlacementThresholdsPickLevel(int wrong0, int wrong1, int level, bool maxedOut)
	{
		SignInNewbie();
		Run("call SkillLevelSelect.Experienced", "call FirstTimeTest.StartQuiz");
		AnswerLevel(wrong0);
		AnswerLevel(wrong1);
		Assert.Equal(maxedOut, Active("maxedOutObj"));
		Assert.Equal(!maxedOut, Active("resultsObj"));
		Run("call FirstTimeTest.CloseFTTest");
		Assert.Equal(level, (int)ServerUser(3)["default_level"]);
		Assert.Empty(errors);
	}
}
