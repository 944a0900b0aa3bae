/*
 * Runs a reading question in which the learner orders a sentence's pinyin tiles, scoring each
 * testable word. Ready turns the sentence's pinyin chunks, in chineseIndex order, into tiles and
 * records word ids in idTable. Update enables submit once the ordering is ready, and Submit runs
 * CheckAnswer and then OpenFinished. Finished reports the qResults split that CheckAnswer built.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class WrittenPinyinOrderQuestion : TestQuestion
{
	public override WordStats.Category category {
		get {
			return WordStats.Category.Translation;
		}
	}

	[SerializeField]
	private WordOrdering wordOrdering;
	[SerializeField]
	private Button submitButton;

	private Dictionary<Word, bool> qResults = new Dictionary<Word, bool>();
	private Dictionary<int, Word> idTable = new Dictionary<int, Word>();

	protected override void Ready ()
	{
		submitButton.gameObject.SetActive (true);
		submitButton.interactable = false;
		// The pinyin sentence display is shown only in intro mode.
		pinyinDisplayA.gameObject.SetActive (intro);

		var chunks = new List<WordOrdering.WOChunk>();
		List<Chunk> pinyinChunks = sentence.chunks.Where(c => !string.IsNullOrEmpty(c.pinyin)).OrderBy(c => c.chineseIndex).ToList();
		foreach (Chunk c in pinyinChunks) {
			string pinyinLabel = c.pinyin;
			bool unTestable = !c.testable;
			// Untestable chunks get id -1 and are left out of idTable, so they are never scored.
			int id = unTestable ? -1 : c.word.id;
			chunks.Add(new WordOrdering.WOChunk(pinyinLabel, unTestable, id));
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
		// Words already counted correct through another chunk are not overwritten with false.
		foreach (int wordId in wordOrdering.IncorrectAnswers ()) {
			if (!qResults.ContainsKey (idTable [wordId])) {
				qResults.Add (idTable [wordId], false);
			}
		}

		// The correct sound plays only when no recorded word is false, including when nothing was
		// recorded.
		if (qResults.Where (kv => kv.Value == false).Count () == 0) {
			SoundEffects.Correct ();
		} else {
			SoundEffects.Incorrect ();
		}
	}

	protected override void FinishedDisplay ()
	{
	}

	public void Finished ()
	{
		test.QuestionResults (qResults.Where(kv => kv.Value).Select(kv => kv.Key), qResults.Where(kv => !kv.Value).Select(kv => kv.Key));
	}
}
