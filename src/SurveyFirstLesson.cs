/*
 * Reports the slider rating, followed by ": " and the typed text when there is any, as in "6:
 * good" or just "6"; Ready resets the rating to 6 and clears the text.
 */
using UnityEngine;
using UnityEngine.UI;

public class SurveyFirstLesson : SurveyQuestion
{
	[SerializeField] private Slider rating;

	[SerializeField] private InputField textField;

	protected override string UserResponse()
	{
		return rating.value.ToString() + (!string.IsNullOrEmpty(textField.text) ? ": " + textField.text : string.Empty);
	}

	protected override void Ready()
	{
		rating.value = 6;
		textField.text = string.Empty;
	}
}
