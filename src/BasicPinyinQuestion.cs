/*
 * Asks for the pinyin of a word shown as characters, with three buttons. Ready places the right
 * pinyin on a randomly chosen button and fills the other two with distractors. The learner answers
 * by clicking or with the arrow keys, and SelectOption records the choice before calling
 * OpenFinished. FinishedDisplay colours the buttons and plays a sound. Finished reports the word
 * and whether the choice matched to the test.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class BasicPinyinQuestion : TestQuestion
{
	public override WordStats.Category category {
		get {
			return WordStats.Category.Pinyin;
		}
	}

	[SerializeField]
	private Text questionText;
	[SerializeField]
	private Button optionA;
	[SerializeField]
	private Button optionB;
	[SerializeField]
	private Button optionC;
	[SerializeField]
	private Text textA;
	[SerializeField]
	private Text textB;
	[SerializeField]
	private Text textC;
	[SerializeField]
	private Color correct;
	[SerializeField]
	private Color incorrect;
	[SerializeField]
	private Color normal;
	[SerializeField]
	private Color fade;

	private int correctAnswer;
	private int givenAnswer;

	protected override void Ready ()
	{
		audioManager.Clear ();
		questionText.text = word.chinese;
		// Random.Range with int arguments excludes the upper bound, so the result is 0, 1 or 2.
		correctAnswer = Random.Range (0, 3);

		// Distractors are the distinct pinyin, other than the answer's, of other current words whose
		// characters differ; a short lesson is topped up to three from the other loaded words.
		List<string> options = LessonScreen.currentWords.Where (m => m != word && m.chinese != word.chinese && m.pinyin != word.pinyin).Select (m => m.pinyin).Distinct ().ToList ();
		if (options.Count < 3) {
			Util.TopUpFromLoadedWords (options, 3 - options.Count, m => m.chinese != word.chinese && m.pinyin != word.pinyin, m => m.pinyin);
		}
		// After the shuffle, the first three options fill all three buttons, then the switch
		// overwrites the chosen one with the answer. For example, correctAnswer 1 replaces textB,
		// so options[1] is not shown.
		Util.Shuffle<string> (options);
		textA.text = options [0];
		textB.text = options [1];
		textC.text = options [2];

		switch (correctAnswer) {
		case 0:
			textA.text = word.pinyin;
			break;
		case 1:
			textB.text = word.pinyin;
			break;
		case 2:
			textC.text = word.pinyin;
			break;
		}
	}

	private void Update ()
	{
		// While answering, Left picks A, Up or Down picks B, and Right picks C. Once answered, any
		// arrow key moves on.
		if (buttons.interactable) {
			if (Input.GetKeyUp (KeyCode.LeftArrow)) {
				SelectOption (0);
			} else if (Input.GetKeyUp (KeyCode.UpArrow) || Input.GetKeyUp (KeyCode.DownArrow)) {
				SelectOption (1);
			} else if (Input.GetKeyUp (KeyCode.RightArrow)) {
				SelectOption (2);
			}
		} else if (Input.GetKeyUp (KeyCode.LeftArrow) || Input.GetKeyUp (KeyCode.UpArrow) || Input.GetKeyUp (KeyCode.DownArrow) || Input.GetKeyUp (KeyCode.RightArrow)) {
			// If testObj is still active the question continues; otherwise the result is reported.
			if (testObj.activeSelf) {
				Continue ();
			} else {
				Finished ();
			}

		}
	}

	public void SelectOption (int option)
	{
		givenAnswer = option;
		OpenFinished ();
	}

	protected override void FinishedDisplay ()
	{
		// ColorBlock is a struct, so the copies are edited and then assigned back to each button
		// at the end.
		ColorBlock optionAColors = optionA.colors;
		ColorBlock optionBColors = optionB.colors;
		ColorBlock optionCColors = optionC.colors;
		// Only disabledColor changes, so the colours show once the buttons are no longer
		// interactable. Unchosen wrong options fade.
		optionAColors.disabledColor = fade;
		optionBColors.disabledColor = fade;
		optionCColors.disabledColor = fade;
		switch (correctAnswer) {
		case 0:
			optionAColors.disabledColor = correct;
			break;
		case 1:
			optionBColors.disabledColor = correct;
			break;
		case 2:
			optionCColors.disabledColor = correct;
			break;
		}
		// The correct option is coloured first. A wrong choice then gets the incorrect colour, so
		// both buttons stand out.
		if (givenAnswer != correctAnswer) {
			SoundEffects.Incorrect ();
			switch (givenAnswer) {
			case 0:
				optionAColors.disabledColor = incorrect;
				break;
			case 1:
				optionBColors.disabledColor = incorrect;
				break;
			case 2:
				optionCColors.disabledColor = incorrect;
				break;
			}
		} else {
			SoundEffects.Correct ();
		}
		optionA.colors = optionAColors;
		optionB.colors = optionBColors;
		optionC.colors = optionCColors;
	}

	public void Finished ()
	{
		test.QuestionResults (word, givenAnswer == correctAnswer);
	}
}
