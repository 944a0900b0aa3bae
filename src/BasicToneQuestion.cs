/*
 * Asks for the correct tones of a word shown as characters, offering three pinyin spellings. Ready
 * builds two wrong spellings with PinyinComparer.AlternateTones and places all three according to
 * a random correctAnswer. Arrow keys or clicks call SelectOption, which records the choice and
 * calls OpenFinished. FinishedDisplay colours the buttons and plays a sound. Finished reports the
 * word and whether the choice was right.
 */
using UnityEngine;
using UnityEngine.UI;


public class BasicToneQuestion : TestQuestion
{
	public override WordStats.Category category {
		get {
			return WordStats.Category.Tone;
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

		string correctPinyin = word.pinyin;
		// The first distractor changes tones across all of the word's characters.
		string alternatePinyin = PinyinComparer.AlternateTones (correctPinyin, word.numChars);
		// The second distractor changes tones on numChars - 1 characters of either the answer or
		// the first distractor, picked at random. Mathf.Max keeps a one-character word at 1 rather
		// than 0.
		string option3Pinyin = PinyinComparer.AlternateTones (Random.Range (0, 2) == 0 ? correctPinyin : alternatePinyin, Mathf.Max (1, word.numChars - 1));
		// The loop redraws until the third option differs from both the answer and the first
		// distractor, so all three buttons differ.
		while (option3Pinyin == correctPinyin || option3Pinyin == alternatePinyin) {
			option3Pinyin = PinyinComparer.AlternateTones (Random.Range (0, 2) == 0 ? correctPinyin : alternatePinyin, Mathf.Max (1, word.numChars - 1));
		}

		// Every case fills all three texts. The first distractor takes the first free slot in A, B
		// order, and the third option takes the remaining slot.
		switch (correctAnswer) {
		case 0:
			textA.text = correctPinyin;
			textB.text = alternatePinyin;
			textC.text = option3Pinyin;
			break;
		case 1:
			textB.text = correctPinyin;
			textA.text = alternatePinyin;
			textC.text = option3Pinyin;
			break;
		case 2:
			textC.text = correctPinyin;
			textA.text = alternatePinyin;
			textB.text = option3Pinyin;
			break;
		}
	}

	private void Update ()
	{
		// While answering, Left picks A, Up or Down picks B, and Right picks C. Once answered, any
		// arrow key continues or finishes.
		if (buttons.interactable) {
			if (Input.GetKeyUp (KeyCode.LeftArrow)) {
				SelectOption (0);
			} else if (Input.GetKeyUp (KeyCode.UpArrow) || Input.GetKeyUp (KeyCode.DownArrow)) {
				SelectOption (1);
			} else if (Input.GetKeyUp (KeyCode.RightArrow)) {
				SelectOption (2);
			}
		} else if (Input.GetKeyUp (KeyCode.LeftArrow) || Input.GetKeyUp (KeyCode.UpArrow) || Input.GetKeyUp (KeyCode.DownArrow) || Input.GetKeyUp (KeyCode.RightArrow)) {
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
		// ColorBlock is a struct, so the edited copies must be written back to the buttons at the
		// end.
		ColorBlock optionAColors = optionA.colors;
		ColorBlock optionBColors = optionB.colors;
		ColorBlock optionCColors = optionC.colors;
		// All options fade first. The correct one is then recoloured, and a wrong pick is marked
		// incorrect on top.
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
