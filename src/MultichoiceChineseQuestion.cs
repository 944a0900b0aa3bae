/*
 * Runs a three-option question that asks for the Chinese, or in intro mode the pinyin, of a word
 * hidden in its sentence. Ready hides the word in the Chinese and secondary pinyin displays,
 * highlights it in the others, and places the right string in one random slot among distractors
 * taken from other seen words. Arrow keys or buttons set givenAnswer and call OpenFinished.
 * FinishedDisplay then redraws the hidden displays with the word highlighted and colours the
 * options.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MultichoiceChineseQuestion : TestQuestion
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
    /// Kept from Ready so that FinishedDisplay can reveal the same chunk.
    /// </summary>
    private Chunk chunk;
	private int correctAnswer;
	private int givenAnswer;

    public override WordStats.Category category
    {
        get { return WordStats.Category.Translation; }
    }

    protected override void Ready()
    {
        chunk = sentence.chunks.Where(sc => sc.word == word).First();

        chineseDisplay.HideIndex(chunk);

        pinyinDisplayA.HideIndex(chunk);
        pinyinDisplayA.gameObject.SetActive(intro);

        englishDisplay.HighlightIndex(chunk);
        pinyinDisplay.HighlightIndex(chunk);

        correctAnswer = UnityEngine.Random.Range(0, 3);
        // Options are pinyin when intro is set and Chinese characters otherwise; the distractors
        // use the same form.
        string cor = intro ? chunk.pinyin : chunk.chinese;
		// Distractors are compared as display strings, so another word written the same as cor is
		// dropped. At least three distinct strings must remain or answers[2] throws.
		List<string> answers = DataManager.LoadedWords().Where(w => chunk.word != w && Controller.currentUser.HasSeenWord(w.id)).
                                                        Select(w => intro ? w.pinyin : w.chinese).
                                                        Where(w => w != cor).
                                                        Distinct().ToList();
        Util.Shuffle(answers);

        textA.text = answers[0];
        textB.text = answers[1];
        textC.text = answers[2];

        switch (correctAnswer)
        {
            case 0: textA.text = cor; break;
            case 1: textB.text = cor; break;
            case 2: textC.text = cor; break;
        }
    }

    private void Update()
    {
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
        // Redraws both displays from the sentence and highlights the chunk that Ready hid.
        chineseDisplay.Init(sentence);
        chineseDisplay.HighlightIndex(chunk);

        pinyinDisplayA.Init(sentence);
        pinyinDisplayA.HighlightIndex(chunk);

		ColorBlock cbA = optionA.colors;
		ColorBlock cbB = optionB.colors;
		ColorBlock cbC = optionC.colors;
		cbA.disabledColor = fade;
		cbB.disabledColor = fade;
		cbC.disabledColor = fade;

		// Every option fades, the right slot turns to the correct colour and a wrong pick turns to
		// the incorrect colour. These are set as disabledColor, so they show while the buttons are
		// not interactable.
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
