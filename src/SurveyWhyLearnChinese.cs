/*
 * Answers with the free text typed in, which Ready clears to empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class SurveyWhyLearnChinese : SurveyQuestion
{
	[SerializeField] private InputField textField;

	protected override string UserResponse()
	{
		return textField.text;
	}

	protected override void Ready()
	{
		textField.text = string.Empty;
	}
}
