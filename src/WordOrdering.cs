/*
 * Builds and runs a word-ordering exercise. Each non-helper chunk gets a shuffled word tile and an
 * empty tray, placed in sentence order, while each helper chunk becomes fixed text among the
 * trays. Two dictionaries link tiles and trays in both directions, with null meaning unplaced or
 * empty. Clicks and drops from WOWord go through MoveWord, which keeps both maps in step and
 * evicts any occupant. Once IsReady reports every tray filled, ConfirmAnswers grades each tray by
 * comparing its targetId with its tile's wordId.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WordOrdering : MonoBehaviour
{
    [SerializeField]
    private Transform unorderedWordsTransform;

    [SerializeField]
    private Transform answerTransform;

    [SerializeField]
    private WOWord wordPrefab;

    [SerializeField]
    private WOTray trayPrefab;

    [SerializeField]
    private WOHelper helperPrefab;

    private List<WOWord> activeWords = new List<WOWord>();
    private List<WOTray> activeTrays = new List<WOTray>();
    private List<WOHelper> activeHelpers = new List<WOHelper>();

    /// <summary>
    /// The two maps must mirror each other: trayTable[t] == w exactly when wordTable[w] == t.
    /// </summary>
    private Dictionary<WOTray, WOWord> trayTable = new Dictionary<WOTray, WOWord>();
    private Dictionary<WOWord, WOTray> wordTable = new Dictionary<WOWord, WOTray>();

    public class WOChunk
    {
        public WOChunk(string text, bool isHelper, int wordId)
        {
            this.text = text;
            this.isHelper = isHelper;
            this.wordId = wordId;
        }

        public string text { get; private set; }
        public bool isHelper { get; private set; }
        public int wordId { get; private set; }
    }

    public void Init(List<WOChunk> sentence)
    {
        Clear();
        GenerateObjects(sentence);
        ShuffleWords();
    }

    private void Clear()
    {
        foreach (WOWord word in activeWords)
        {
            Destroy(word.gameObject);
        }
        activeWords.Clear();

        foreach (WOTray tray in activeTrays)
        {
            Destroy(tray.gameObject);
        }
        activeTrays.Clear();

        foreach (WOHelper helper in activeHelpers)
        {
            Destroy(helper.gameObject);
        }
        activeHelpers.Clear();

        trayTable.Clear();
        wordTable.Clear();
    }

    private void GenerateObjects(List<WOChunk> sentence)
    {
        foreach (var chunk in sentence)
        {
            if (chunk.isHelper)
            {
                WOHelper wohelper = Instantiate(helperPrefab);
                wohelper.gameObject.SetActive(true);
                wohelper.transform.SetParent(answerTransform, false);

                wohelper.Init(chunk.text);

                activeHelpers.Add(wohelper);
            }
            else
            {
                WOWord word = Instantiate(wordPrefab);
                word.gameObject.SetActive(true);
                word.transform.SetParent(unorderedWordsTransform, false);

                word.Init(chunk.text, chunk.wordId);

                activeWords.Add(word);
                wordTable.Add(word, null);

                WOTray tray = Instantiate(trayPrefab);
                tray.gameObject.SetActive(true);
                tray.transform.SetParent(answerTransform, false);

                tray.Init(chunk.wordId);

                activeTrays.Add(tray);
                trayTable.Add(tray, null);
            }
        }
    }

    private void ShuffleWords()
    {
        // After shuffling, each tile is moved to the end in list order, so the layout follows the
        // shuffled list.
        Util.Shuffle(activeWords);

        foreach (var word in activeWords)
        {
            word.transform.SetAsLastSibling();
        }
    }

    public void WordClicked(WOWord word)
    {
        WOTray tray = wordTable[word];

        if (tray != null)
        {
            MoveWord(word, null);
        }
        else
        {
            // An unplaced tile goes to the first empty tray in sentence order. When every tray is
            // full, the click does nothing.
            WOTray t = activeTrays.Where(tr => trayTable[tr] == null).FirstOrDefault();
            if (t != null)
            {
                MoveWord(word, t);
            }
        }
    }

    public void WordDropped(WOWord word, WOTray tray)
    {
        MoveWord(word, tray);
    }

    private void MoveWord(WOWord word, WOTray tray)
    {
        // Detaches the word from its current tray first, so moving between trays never leaves the
        // old tray pointing at this word.
        if (wordTable[word] != null)
        {
            trayTable[wordTable[word]] = null;
            wordTable[word] = null;
        }

        if (tray != null)
        {
            // An occupied target sends its occupant back to the unordered area. For example,
            // dropping X from tray 1 onto tray 2, which holds Y, leaves tray 1 empty, Y unordered
            // and X in tray 2.
            if (trayTable[tray] != null)
            {
                MoveWord(trayTable[tray], null);
            }

            word.transform.SetParent(tray.wordParent, false);

            wordTable[word] = tray;
            trayTable[tray] = word;
        }
        else
        {
            word.transform.SetParent(unorderedWordsTransform, false);

            wordTable[word] = null;
        }
    }

    public bool IsReady()
    {
        // True only when no tray is empty; with no trays at all it is also true.
        return trayTable.All(kv => kv.Value != null);
    }

    public void ConfirmAnswers()
    {
        foreach (var word in activeWords)
        {
            word.interactable = false;
        }

        foreach (var kv in trayTable)
        {
            // Needs every tray filled, as IsReady checks, or kv.Value is null here. Matching is by
            // id, so two copies of the same word can go in either tray.
            bool correct = kv.Key.targetId == kv.Value.wordId;
            kv.Key.DisplayResult(correct);
            kv.Value.DisplayResult(correct);
        }
    }

    public IEnumerable<int> CorrectAnswers()
    {
        return trayTable.Where(kv => kv.Key.targetId == kv.Value.wordId).Select(kv => kv.Key.targetId).Distinct();
    }

    public IEnumerable<int> IncorrectAnswers()
    {
        // A repeated word id can appear both here and in CorrectAnswers when one of its trays is
        // right and another is wrong.
        return trayTable.Where(kv => kv.Key.targetId != kv.Value.wordId).Select(kv => kv.Key.targetId).Distinct();
    }
}
