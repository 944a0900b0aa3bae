/*
 * Asks for the English meaning of a word shown as characters, using each word's first English
 * gloss. Ready picks a random button for the answer and fills the others with glosses of other
 * words. Arrow keys or clicks call SelectOption, which records the choice and calls OpenFinished.
 * FinishedDisplay colours the buttons and plays the matching sound. Finished sends the word and
 * its result to the test.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class BasicTranslationQuestion : TestQuestion
{
	public override WordStats.Category category {
		get {
			return WordStats.Category.Translation;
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
		// The upper bound is exclusive, so correctAnswer is 0, 1 or 2.
		correctAnswer = Random.Range (0, 3);

		// Distractors are the distinct first English glosses, other than the answer's, of other
		// current words with different characters; a short lesson is topped up to three from the
		// other loaded words.
		List<string> options = LessonScreen.currentWords.Where (m => m != word && m.chinese != word.chinese && m.firstEnglish != word.firstEnglish).Select (m => m.firstEnglish).Distinct ().ToList ();
		if (options.Count < 3) {
			Util.TopUpFromLoadedWords (options, 3 - options.Count, m => m.chinese != word.chinese && m.firstEnglish != word.firstEnglish, m => m.firstEnglish);
		}
		// The three shuffled glosses fill every button, then the switch overwrites the button at
		// correctAnswer. For example, correctAnswer 2 discards options[2] in favour of the answer.
		Util.Shuffle<string> (options);
		textA.text = options [0];
		textB.text = options [1];
		textC.text = options [2];

		switch (correctAnswer) {
		case 0:
			textA.text = word.firstEnglish;
			break;
		case 1:
			textB.text = word.firstEnglish;
			break;
		case 2:
			textC.text = word.firstEnglish;
			break;
		}
	}

	private void Update ()
	{
		// Left, Up or Down, and Right map to A, B and C while answering. After answering, any of
		// these keys moves on.
		if (buttons.interactable) {
			if (Input.GetKeyUp (KeyCode.LeftArrow)) {
				SelectOption (0);
			} else if (Input.GetKeyUp (KeyCode.UpArrow) || Input.GetKeyUp (KeyCode.DownArrow)) {
				SelectOption (1);
			} else if (Input.GetKeyUp (KeyCode.RightArrow)) {
				SelectOption (2);
			}
		} else if (Input.GetKeyUp (KeyCode.LeftArrow) || Input.GetKeyUp (KeyCode.UpArrow) || Input.GetKeyUp (KeyCode.DownArrow) || Input.GetKeyUp (KeyCode.RightArrow)) {
			// An active testObj means the test goes on to Continue; otherwise the result is
			// reported through Finished.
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
		// ColorBlock copies are value types and only take effect when assigned back to the
		// buttons.
		ColorBlock optionAColors = optionA.colors;
		ColorBlock optionBColors = optionB.colors;
		ColorBlock optionCColors = optionC.colors;
		// The colours apply to the disabled state. Unchosen wrong options fade, the answer shows
		// correct, and a wrong pick shows incorrect.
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
