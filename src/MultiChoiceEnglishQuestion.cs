/*
 * Runs a three-option question that asks for the English meaning of the target word in its
 * sentence. Ready highlights the word in every display, puts the right meaning into one random
 * slot and fills the others with meanings of other words the user has seen. A button or arrow key
 * sets the answer through SelectOption, which hands it to the base class's OpenFinished.
 * FinishedDisplay then colours the disabled buttons and plays a sound, and Finished reports
 * whether the chosen slot matched.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MultiChoiceEnglishQuestion : TestQuestion
{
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

    /// <summary>
    /// Slot index 0 to 2 (A, B, C) that holds the right meaning; givenAnswer uses the same
    /// indexing.
    /// </summary>
    private int correctAnswer;
	private int givenAnswer;

    public override WordStats.Category category
    {
        get { return WordStats.Category.Translation; }
    }

    protected override void Ready()
    {
        Chunk chunk = sentence.chunks.Where(sc => sc.word == word).First();

        chineseDisplay.HighlightIndex(chunk);
        englishDisplay.HighlightIndex(chunk);
        pinyinDisplay.HighlightIndex(chunk);
        pinyinDisplayA.HighlightIndex(chunk);
        pinyinDisplayA.gameObject.SetActive(intro);

        correctAnswer = UnityEngine.Random.Range(0, 3);
		// Distractors leave out the target word, any word sharing its Chinese or its first English
		// meaning, and words the user has not seen. Distinct drops repeated meanings, and at least
		// three must remain or answers[2] throws.
		List<string> answers = DataManager.LoadedWords().Where(w => chunk.word != w && 
                                                               chunk.chinese != w.chinese && 
                                                               chunk.english != w.firstEnglish &&
                                                               Controller.currentUser.HasSeenWord(w.id)).Select(w => w.firstEnglish).Distinct().ToList();
        Util.Shuffle(answers);

        textA.text = answers[0];
        textB.text = answers[1];
        textC.text = answers[2];

        // Overwrites one distractor with the right meaning. For example, correctAnswer 1 puts it
        // in B, while A and C keep answers[0] and answers[2].
        switch (correctAnswer)
        {
            case 0: textA.text = chunk.english; break;
            case 1: textB.text = chunk.english; break;
            case 2: textC.text = chunk.english; break;
        }
    }

    private void Update()
    {
        // While buttons accept input, the left arrow picks A, up or down picks B, and right picks
        // C. Afterwards any arrow key advances, through Continue if testObj is active and through
        // Finished otherwise.
        if (buttons.interactable)
        {
            if (Input.GetKeyUp(KeyCode.LeftArrow))
            {
                SelectOption(0);
            }
            else if (Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.DownArrow))
            {
                SelectOption(1);
            }
            else if (Input.GetKeyUp(KeyCode.RightArrow))
            {
                SelectOption(2);
            }
        }
        else if (Input.GetKeyUp(KeyCode.LeftArrow) || Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.DownArrow) || Input.GetKeyUp(KeyCode.RightArrow))
        {
            if (testObj.activeSelf)
            {
                Continue();
            }
            else
            {
                Finished();
            }
        }
    }

    public void SelectOption(int option)
	{
		givenAnswer = option;
		OpenFinished();
	}

	protected override void FinishedDisplay()
	{
		// ColorBlock is a struct, so these copies are edited and then assigned back at the end.
		ColorBlock cbA = optionA.colors;
		ColorBlock cbB = optionB.colors;
		ColorBlock cbC = optionC.colors;
		cbA.disabledColor = fade;
		cbB.disabledColor = fade;
		cbC.disabledColor = fade;

		switch (correctAnswer)
		{
			case 0:
	            cbA.disabledColor = correct;
				break;
			case 1:
                cbB.disabledColor = correct;
				break;
			case 2:
                cbC.disabledColor = correct;
				break;
		}

		if (givenAnswer != correctAnswer)
		{
			SoundEffects.Incorrect();

			switch (givenAnswer)
			{
				case 0:
	                cbA.disabledColor = incorrect;
					break;
				case 1:
	                cbB.disabledColor = incorrect;
					break;
				case 2:
	                cbC.disabledColor = incorrect;
					break;
			}
		}
		else {
			SoundEffects.Correct();
		}

		optionA.colors = cbA;
		optionB.colors = cbB;
		optionC.colors = cbC;
	}

	public void Finished()
	{
        test.QuestionResults(word, givenAnswer == correctAnswer);
    }
}
