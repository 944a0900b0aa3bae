/*
 * Runs a listening question in which the learner puts a sentence's chunks in order while the
 * written sentence is hidden, then scores each testable word separately. Ready hides the Chinese
 * and pinyin displays, shows the audio display, and turns every chunk that has pinyin into an
 * ordering tile, taken in chineseIndex order. While the ordering is incomplete, Update keeps the
 * submit button disabled. Submit runs CheckAnswer and then OpenFinished. CheckAnswer fills
 * qResults and Finished reads it, so CheckAnswer must run before Finished reports the correct and
 * incorrect word sets to the test.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class AudioPinyinOrderQuestion : TestQuestion
{
	public override WordStats.Category category {
		get {
			return WordStats.Category.Listening;
		}
	}

	[SerializeField]
	private WordOrdering wordOrdering;
	[SerializeField]
	private GameObject audioDisplay;
	[SerializeField]
	private Button submitButton;

	private Dictionary<Word, bool> qResults = new Dictionary<Word, bool>();
	/// <summary>
	/// Maps a word id back to its Word, so the ids that wordOrdering returns can be scored.
	/// Untestable chunks carry id -1 and are never added.
	/// </summary>
	private Dictionary<int, Word> idTable = new Dictionary<int, Word>();

	protected override void Ready ()
	{
		submitButton.gameObject.SetActive (true);
		submitButton.interactable = false;
		chineseDisplay.gameObject.SetActive (false);
		pinyinDisplayA.gameObject.SetActive (false);
		audioDisplay.SetActive (true);

		var chunks = new List<WordOrdering.WOChunk>();
		List<Chunk> check = sentence.chunks.Where(c => !string.IsNullOrEmpty(c.pinyin)).OrderBy(c => c.chineseIndex).ToList();
		foreach (Chunk c in check) {
			string chineseLabel;
			// In intro mode each tile shows the pinyin under the characters.
			if (intro) {
				chineseLabel = c.chinese + "\n" + c.pinyin;
			} else {
				chineseLabel = c.chinese;
			}
			bool unTestable = !c.testable;
			int id = unTestable ? -1 : c.word.id;
			chunks.Add(new WordOrdering.WOChunk(chineseLabel, unTestable, id));
			// A word that appears in several chunks is stored once.
			if (!unTestable && !idTable.ContainsKey(id)) {
				idTable.Add(id, c.word);
			}
		}

		wordOrdering.Init (chunks);
	}

	private void Update()
	{
		submitButton.interactable = wordOrdering.IsReady ();
	}

	public void Submit ()
	{
		submitButton.gameObject.SetActive (false);
		CheckAnswer ();
		OpenFinished ();
	}

	public void CheckAnswer ()
	{
		wordOrdering.ConfirmAnswers ();
		qResults.Clear ();
		foreach (int wordId in wordOrdering.CorrectAnswers ()) {
			qResults.Add (idTable [wordId], true);
		}
		// A word already marked correct through one chunk stays correct. Only words not yet
		// recorded are marked false.
		foreach (int wordId in wordOrdering.IncorrectAnswers ()) {
			if (!qResults.ContainsKey (idTable [wordId])) {
				qResults.Add (idTable [wordId], false);
			}
		}

		// The correct sound plays when no word is false, and also when qResults is empty.
		if (qResults.Where (kv => kv.Value == false).Count () == 0) {
			SoundEffects.Correct ();
		} else {
			SoundEffects.Incorrect ();
		}
	}

	protected override void FinishedDisplay ()
	{
		chineseDisplay.gameObject.SetActive (true);
		audioDisplay.SetActive (false);
	}

	public void Finished ()
	{
		test.QuestionResults (qResults.Where(kv => kv.Value).Select(kv => kv.Key), qResults.Where(kv => !kv.Value).Select(kv => kv.Key));
	}
}
