/*
 * Steps a user through an intro screen, a list of SurveyQuestion pages and a finish screen.
 * OpenSurvey resets the index and the answer array and shows the intro. Each move calls
 * OpenQuestion, which hides every screen and question, opens one, and sets which of the back, next
 * and finish buttons show. OpenFinished posts every question's key and value, with the user id, as
 * one JSON object and records completion through DataManager, both with empty callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using JSONSharp;
using JSONSharp.Values;
using JSONSharp.Collections;

public class PostTrialSurvey : MonoBehaviour
{
	[SerializeField] private GameObject introObject;
	[SerializeField] private GameObject questionObject;
	[SerializeField] private GameObject finishedObject;

	[SerializeField] private SurveyQuestion[] questions;

	[SerializeField] private GameObject backButton;
	[SerializeField] private GameObject nextButton;
	[SerializeField] private GameObject finishedButton;

	[SerializeField] private string noThanksLink;

	private int currentIndex;
	private string[] answers;

	private SurveyQuestion currentQuestion
	{
		get { return questions[currentIndex]; }
	}

	private void CloseAllScreens()
	{
		introObject.SetActive(false);
		questionObject.SetActive(false);
		finishedObject.SetActive(false);

		for (int a = 0; a < questions.Length; a++)
		{
			questions[a].Close();
		}
	}

	public void OpenSurvey()
	{
		gameObject.SetActive(true);
		ResetSurvey();
		CloseAllScreens();
		introObject.SetActive(true);
	}

	private void ResetSurvey()
	{
		currentIndex = 0;
		answers = new string[questions.Length];
	}

	public void StartSurvey()
	{
		OpenQuestion(0);
	}

	public void LastQuestion()
	{
		OpenQuestion(currentIndex - 1);
	}

	public void NextQuestion()
	{
		OpenQuestion(currentIndex + 1);
	}

	/// <summary>
	/// Expects an index in range; the buttons keep it there, since back shows only past the first
	/// question and next only before the last.
	/// </summary>
	private void OpenQuestion(int questionNumber)
	{
		CloseAllScreens();
		questionObject.SetActive(true);

		currentIndex = questionNumber;
		backButton.SetActive(currentIndex > 0);
		nextButton.SetActive(currentIndex != questions.Length - 1);
		finishedButton.SetActive(currentIndex == questions.Length - 1);

		currentQuestion.Open();
	}

	public void OpenFinished()
	{
		CloseAllScreens();
		SubmitSurvey();
		DataManager.HasCompletedSurvey(Controller.currentUser, () => { });
		finishedObject.SetActive(true);
	}

	private void SubmitSurvey()
	{
		Dictionary<JSONStringValue, JSONValue> dictionary = new Dictionary<JSONStringValue, JSONValue>();
		// Question keys must differ from each other and from "u_id", because Dictionary.Add throws
		// on a duplicate key.
		dictionary.Add(new JSONStringValue("u_id"), new JSONNumberValue(Controller.currentUser.UID));

		for (int a = 0; a < questions.Length; a++)
		{
			dictionary.Add(
				new JSONStringValue(questions[a].GetKey()),
				new JSONStringValue(questions[a].GetValue())
			);
		}

		JSONObjectCollection data = new JSONObjectCollection(dictionary);
		DataManager.PostSurveyData(data, () => { });
	}

	public void Continue()
	{
		Controller.GoToDashboard();
		gameObject.SetActive(false);
	}
}
