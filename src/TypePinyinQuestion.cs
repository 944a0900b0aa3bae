/*
 * Runs a question in which the user types the pinyin of a highlighted word. Ready resets the
 * field, the marks and the submit area, sets up the keyboard toggle and the dropdown from the
 * mobile flag, and stores the chunk's pinyin. Submit hands a non-empty entry to the base class's
 * OpenFinished. FinishedDisplay grades the entry once, colours the field and shows a tick or a
 * cross, and Finished reports that stored result.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TypePinyinQuestion : TestQuestion
{	
	[SerializeField]
	private InputField input;

	[SerializeField]
	private Graphic textField;

	[SerializeField]
	private Graphic textLine;

	[SerializeField]
	private Color correct;

    [SerializeField]
    private Color incorrect;

    [SerializeField]
    private Color normal;

	[SerializeField]
	private GameObject tick;

	[SerializeField]
	private GameObject cross;

	[SerializeField]
	private GameObject submitObj;

	[SerializeField]
	private Button submitButton;

	[SerializeField]
	private GameObject keyboardToggle;

	[SerializeField]
	private DropDown dropdown;

	private bool isCorrect;

	private bool mobile = true;
	private string correctAnswer = string.Empty;
	private string givenAnswer = string.Empty;

    public override WordStats.Category category
    {
        get { return WordStats.Category.Pinyin; }
    }

    protected override void Ready()
	{
		submitObj.SetActive(true);

		textField.color = normal;
		textLine.color = normal;

		tick.SetActive(false);
		cross.SetActive(false);

        input.text = string.Empty;
		input.ActivateInputField();
        input.Select();

        if (keyboardToggle)
        {
            keyboardToggle.SetActive(!mobile);
        }

        if (dropdown)
        {
            dropdown.ForceOpen(mobile);
        }

        if (mobile)
        {
            input.keyboardType = (TouchScreenKeyboardType) (-1);
        }

        Chunk chunk = sentence.chunks.Where(sc => sc.word == word).First();

        chineseDisplay.HighlightIndex(chunk);
        englishDisplay.HighlightIndex(chunk);
        pinyinDisplay.HighlightIndex(chunk);
        pinyinDisplayA.HighlightIndex(chunk);
        pinyinDisplayA.gameObject.SetActive(intro);

        correctAnswer = chunk.pinyin;
    }

    public void ShowHint()
    {
        // Replaces the entry with the first character of the answer; an empty pinyin would throw
        // here.
        input.text = correctAnswer[0].ToString();
    }

    private void Update()
	{
		// Checked every frame, so the submit button works only while the field has text.
		submitButton.interactable = !string.IsNullOrEmpty(input.text);
	}

    public void Submit()
	{
		givenAnswer = input.text;
		if (string.IsNullOrEmpty(givenAnswer)) return;
        OpenFinished();
	}

	protected override void FinishedDisplay()
	{
		submitObj.SetActive(false);
		isCorrect = CheckAnswer();

		if (isCorrect)
		{
			textLine.color = correct;
			textField.color = correct;
			tick.gameObject.SetActive(true);

			SoundEffects.Correct();
		}
		else
		{
            textLine.color = incorrect;
            textField.color = incorrect;
			cross.gameObject.SetActive(true);

			SoundEffects.Incorrect();
		}
	}

    private bool CheckAnswer()
    {
	    // An exact match that ignores case under the current culture passes at once. Otherwise
	    // PinyinComparer decides, given the intro flag.
	    if (givenAnswer.Equals(correctAnswer, StringComparison.CurrentCultureIgnoreCase)) return true;

	    return PinyinComparer.ComparePinyin(givenAnswer, correctAnswer, intro, null);
    }

    public void Finished()
	{
        // Uses the isCorrect value set in FinishedDisplay, so this must run after grading.
        test.QuestionResults(word, isCorrect);
    }
}
