/*
 * Answers with the length range of the last toggle switched on. A toggle switching off changes
 * nothing, and until one is chosen the placeholder set by Ready stands.
 */
using UnityEngine;
using UnityEngine.UI;

public class SurveySessionLength : SurveyQuestion
{
	private string answer;

	protected override string UserResponse()
	{
		return answer;
	}

	protected override void Ready()
	{
		answer = "[answer not given]";
	}

	public void ShortestToggle(bool value)
	{
		if (value)
		{
			answer = "< 5 minutes";
		}
	}

	public void ShortToggle(bool value)
	{
		if (value)
		{
			answer = "5 to 15 minutes";
		}
	}

	public void AverageToggle(bool value)
	{
		if (value)
		{
			answer = "16 to 30 minutes";
		}
	}

	public void LongerToggle(bool value)
	{
		if (value)
		{
			answer = "> 30 minutes";
		}
	}
}
