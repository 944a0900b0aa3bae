/*
 * Drives the post-trial survey and the feedback form in the main app and checks both the screens
 * and what the test server stored. The server keeps each surveyData or feedbackData request's
 * fields, minus type, category and data, as one entry in its surveys or feedback list; LastSurvey
 * reads the newest survey. RejectExpiredTrial is the shared start: it brings the trial user to the
 * expired-trial offer and rejects it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SurveyAndFeedbackTests : AppTest
{
	PostTrialSurvey Survey => Get<PostTrialSurvey>();
	bool Shown(string field) => Field<GameObject>(Survey, field).activeInHierarchy;
	JsonNode LastSurvey => server.State["surveys"].AsArray().Last();

	/// <summary>Signs in the trial user with no trial words left and rejects the offer that lesson setup shows instead.</summary>
	string RejectExpiredTrial(int completedSurvey)
	{
		ServerUser(1)["trial_words_remaining"] = 0;
		ServerUser(1)["has_completed_survey"] = completedSurvey;
		StartMain();
		SignIn("trial", "trial123");
		Run("call Dashboard.StartLesson 0");
		Assert.True(Field<GameObject>(Get<LessonSetup>(), "trialExpiredPopup").activeInHierarchy);
		// RejectCoupon's console output is captured so a caller can read the address it prints;
		// the old writer is restored in finally.
		TextWriter console = Console.Out;
		var printed = new StringWriter();
		Console.SetOut(printed);
		try {
			Run("call LessonSetup.RejectCoupon");
		} finally {
			Console.SetOut(console);
		}
		return printed.ToString();
	}

	[Fact]
	public void ExpiredTrial_SurveyPostedAndMarkedCompleted()
	{
		RejectExpiredTrial(0);
		Assert.True(Shown("introObject"));

		Run("call PostTrialSurvey.StartSurvey");
		// The stored text follows the answers: rating 8 plus text gives "8: Too fast", ShortToggle
		// gives "5 to 15 minutes", and DailyToggle gives "Once A Day".
		Run("type SurveyFirstLesson.rating 8", "type SurveyFirstLesson.textField Too fast", "call PostTrialSurvey.NextQuestion",
			"call SurveySessionLength.ShortToggle true", "call PostTrialSurvey.NextQuestion",
			"call SurveyStudyFrequency.DailyToggle true", "call PostTrialSurvey.NextQuestion",
			"type SurveyWhyLearnChinese.textField For work", "call PostTrialSurvey.NextQuestion",
			"type SurveyImprovements.textField More audio", "call PostTrialSurvey.OpenFinished");

		Assert.True(Shown("finishedObject"));
		Assert.Equal(1, (int)LastSurvey["u_id"]);
		Assert.Equal("8: Too fast", (string)LastSurvey["first_lesson"]);
		Assert.Equal("5 to 15 minutes", (string)LastSurvey["session_length"]);
		Assert.Equal("Once A Day", (string)LastSurvey["study_frequency"]);
		Assert.Equal("For work", (string)LastSurvey["why_learn_chinese"]);
		Assert.Equal("More audio", (string)LastSurvey["improvements"]);
		// user/completedSurvey sets the server flag, and the signed-in user's copy changes too.
		Assert.Equal(1, (int)ServerUser(1)["has_completed_survey"]);
		Assert.True(Controller.currentUser.hasCompletedSurvey);

		// Continue closes the survey and turns the dashboard toggle on.
		Run("call PostTrialSurvey.Continue");
		Assert.False(Survey.gameObject.activeSelf);
		Assert.True(Field<Toggle>(Get<Controller>(), "dashboardToggle").isOn);
		Assert.Empty(errors);
	}

	/// <summary>A user who has done the survey goes to the home page instead.</summary>
	[Fact]
	public void SurveyDone_RejectOpensHomePage()
	{
		string printed = RejectExpiredTrial(1);

		// The page is checked through the console line captured during RejectCoupon, and no survey
		// opens.
		Assert.Contains("OpenAddress: http://127.0.0.1:8085/site/", printed);
		Assert.False(Survey.gameObject.activeSelf);
		Assert.Empty(errors);
	}

	/// <summary>Back shows after the first question, Finish replaces Next on the last, and only the open question shows.</summary>
	[Fact]
	public void Navigation_ButtonsFollowQuestion()
	{
		RejectExpiredTrial(0);
		SurveyQuestion[] questions = Field<SurveyQuestion[]>(Survey, "questions");
		// Visibility of back, next and finish, in that order.
		bool[] Buttons() => new[] { "backButton", "nextButton", "finishedButton" }.Select(Shown).ToArray();

		Run("call PostTrialSurvey.StartSurvey");
		Assert.Equal(new[] { false, true, false }, Buttons());
		// Four Nexts reach the fifth and last question, where finish replaces next; LastQuestion
		// steps back to the fourth, the only active question.
		Run("call PostTrialSurvey.NextQuestion", "call PostTrialSurvey.NextQuestion", "call PostTrialSurvey.NextQuestion", "call PostTrialSurvey.NextQuestion");
		Assert.Equal(new[] { true, false, true }, Buttons());
		Run("call PostTrialSurvey.LastQuestion");
		Assert.Equal(new[] { true, true, false }, Buttons());
		Assert.Equal(new[] { false, false, false, true, false }, questions.Select(q => q.gameObject.activeSelf));
		Assert.Empty(errors);
	}

	/// <summary>Reopening starts afresh: questions left unanswered post their defaults, not earlier answers.</summary>
	[Fact]
	public void Reopened_UnansweredQuestionsPostDefaults()
	{
		RejectExpiredTrial(0);
		Run("call PostTrialSurvey.StartSurvey", "type SurveyFirstLesson.textField Too fast", "call PostTrialSurvey.NextQuestion",
			"call SurveySessionLength.LongerToggle true");

		// Reopening and restarting discards the answers above, so skipping all four Nexts posts
		// each question's default.
		Run("call PostTrialSurvey.OpenSurvey", "call PostTrialSurvey.StartSurvey");
		for (int i = 0; i < 4; i++) {
			Run("call PostTrialSurvey.NextQuestion");
		}
		Run("call PostTrialSurvey.OpenFinished");

		// The default rating 6 is posted alone, without ": ", because its text is empty.
		Assert.Equal("6", (string)LastSurvey["first_lesson"]);
		Assert.Equal("[answer not given]", (string)LastSurvey["session_length"]);
		Assert.Equal("[answer not given]", (string)LastSurvey["study_frequency"]);
		Assert.Equal("", (string)LastSurvey["improvements"]);
		Assert.Empty(errors);
	}

	/// <summary>Feedback is posted with the user's id; submit is off while the field is empty, and reopening clears it.</summary>
	[Fact]
	public void Feedback_PostedAndSubmitDisabledWhileEmpty()
	{
		StartMain();
		SignIn("learner", "learner123");
		Feedback feedback = Get<Feedback>();
		Button submit = Field<Button>(feedback, "submitButton");

		Run("call Feedback.Open");
		Assert.False(submit.interactable);
		Run("type Feedback.feedbackField Great app");
		Assert.True(submit.interactable);
		Run("call Feedback.Submit");

		// The entry carries u_id 2, the learner signed in above.
		JsonNode sent = server.State["feedback"].AsArray().Last();
		Assert.Equal(2, (int)sent["u_id"]);
		Assert.Equal("Great app", (string)sent["feedback"]);
		Assert.False(feedback.gameObject.activeSelf);

		// Reopening after a submit clears the field and disables submit again.
		Run("call Feedback.Open");
		Assert.Equal("", Field<InputField>(feedback, "feedbackField").text);
		Assert.False(submit.interactable);
		Assert.Empty(errors);
	}
}
