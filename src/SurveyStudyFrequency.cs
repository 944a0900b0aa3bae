/*
 * Answers with the frequency label of whichever toggle was last switched on. Switch-off events are
 * ignored, so the value holds until another toggle turns on, and Ready restores the placeholder.
 */
using UnityEngine;
using UnityEngine.UI;

public class SurveyStudyFrequency : SurveyQuestion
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

	public void MultiDayToggle(bool value)
	{
		if (value)
		{
			answer = "Several Times A Day";
		}
	}

	public void DailyToggle(bool value)
	{
		if (value)
		{
			answer = "Once A Day";
		}
	}

	public void MultiWeekToggle(bool value)
	{
		if (value)
		{
			answer = "Several Times A Week";
		}
	}

	public void WeeklyToggle(bool value)
	{
		if (value)
		{
			answer = "Once A Week";
		}
	}

	public void MonthlyToggle(bool value)
	{
		if (value)
		{
			answer = "Monthly";
		}
	}
}
