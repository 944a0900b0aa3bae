/*
 * Lets the user choose how many words a lesson holds, then starts it. Open shows either the
 * trial-expired popup or the setup window, builds the candidate new-word list, or the revision
 * list for level -1, and resets the counts. Every count button and text field goes through
 * ClampCount and UpdateLabels, which keep count within the available words and the revision count
 * within what max leaves. StartLesson runs a coroutine that registers the lesson with DataManager,
 * loads the chosen words plus extra ones, waits on each callback and passes only the chosen words
 * to LessonScreen.Open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

public class LessonSetup : MonoBehaviour {
    [SerializeField]
    private int min = 5;
    [SerializeField]
    private int max = 20;
    [SerializeField]
    private int start = 10;
    [SerializeField]
    private int delta = 5;

    /// <summary>
    /// -1 selects review mode; 0 is the intro level.
    /// </summary>
    private int level;
    private bool revision;
    private bool addRevisionWords;

    [SerializeField]
    private GameObject setupWindow;
    [SerializeField]
    private Text header;
    [SerializeField]
    private Text remainingLabel;
    [SerializeField]
    private InputField countField;
    [SerializeField]
    private InputField rCountField;
    [SerializeField]
    private Button countUp;
    [SerializeField]
    private Button countDown;
    [SerializeField]
    private Button rCountUp;
    [SerializeField]
    private Button rCountDown;
    [SerializeField]
    private Button addRevisionWordsButton;
    [SerializeField]
    private GameObject revisionWordsObject;
    [SerializeField]
    private GameObject trialExpiredPopup;
    [SerializeField]
    private string homePageLink;
    [SerializeField]
    private string purchasePlansLink;
    [SerializeField]
    private CanvasGroup group;
    [SerializeField]
    private GameObject startButtonObject;
    [SerializeField]
    private GameObject loadingObject;

    [SerializeField]
    private LessonScreen lesson;
    [SerializeField]
    private PostTrialSurvey survey;

    /// <summary>
    /// Candidate new words, taken from the front when the lesson starts; rWordList holds revision
    /// words and is null in review mode, which AddRevisionWords checks before touching it.
    /// </summary>
    private List<WordData> wordList;
    private List<WordData> rWordList;
    private int count;
    private int rCount;
    /// <summary>
    /// Upper bound for count: 14 candidates with max 20 gives 14, and 30 candidates give 20.
    /// </summary>
    private int total;

    private int wordsWaiting;

    public void Open() {
        int level = Controller.currentUser.defaultLevel;
        Open(level);
    }

    public void Open(int level) {
        gameObject.SetActive(true);
        group.interactable = true;

        // An out-of-words trial user sees only the expired popup, and the level check below is
        // skipped.
        if (Controller.verified && Controller.currentUser.isTrialUser && Controller.currentUser.trialWordsRemaining <= 0) {
            setupWindow.SetActive(false);
            trialExpiredPopup.SetActive(true);
        } else {
            setupWindow.SetActive(true);
            trialExpiredPopup.SetActive(false);

            if (level < -1) {
                throw new UnityException("Cannot open lesson for levels below -1");
            }
            header.text = level == -1 ? "Review" : (level == 0 ? "Intro Level" : ("HSK Level " + level));
            this.level = level;
            revision = level == -1;
            PrepareWordList();
            count = start;
            rCount = 0;
            total = Mathf.Min(wordList.Count, max);
            addRevisionWords = false;

            addRevisionWordsButton.gameObject.SetActive(!revision && rWordList.Count > 0);
            revisionWordsObject.SetActive(false);

            Refresh();

            // Users for whom newUser is set keep the default count.
            bool notNewUser = !Controller.newUser;
            // Set after Refresh so they override what UpdateLabels chose for the count buttons.
            countUp.interactable = notNewUser;
            countDown.interactable = notNewUser;

            startButtonObject.SetActive(true);
            loadingObject.SetActive(false);
        }
    }

    /// <summary>
    /// New words are unlearned words at the level first; if fewer than min exist, learned and then
    /// memorised words fill the gap. With min 5 and 2 unlearned words, up to 3 learned words are
    /// added.
    /// </summary>
    private void PrepareWordList() {
        if (revision) {
            wordList = Controller.currentUser.RevisionWords().Select(DataManager.GetWordData).ToList();
            rWordList = null;
        } else {
            // prepare min words for user to learn
            wordList = DataManager.WordsAtLevel(level)
                .Where(wd => Controller.currentUser.WordRank(wd.id) == WordStats.WordRank.Unlearned)
                .ToList();

            if (wordList.Count() < min) {
                wordList.AddRange(
                    DataManager.WordsAtLevel(level)
                    .Where(wd => Controller.currentUser.WordRank(wd.id) == WordStats.WordRank.Learned)
                    .Take(min - wordList.Count())
                );
            }

            if (wordList.Count() < min) {
                wordList.AddRange(
                    DataManager.WordsAtLevel(level)
                    .Where(wd => Controller.currentUser.WordRank(wd.id) == WordStats.WordRank.Memorised)
                    .Take(min - wordList.Count())
                );
            }

            rWordList = Controller.currentUser.RevisionWords().Select(DataManager.GetWordData).ToList();
        }
    }

    private void Refresh() {
        ClampCount();
        UpdateLabels();
    }

    private void ClampCount() {
        // When total is less than min, total is also the lower bound, so count never exceeds the
        // words available.
        count = Mathf.Clamp(count, Mathf.Min(min, total), total);
        if (addRevisionWords) {
            // Revision words fill only what count leaves under max: max 20, count 15 and 10
            // revision words allow at most 5.
            rCount = Mathf.Clamp(rCount, 0, Mathf.Min(max - count, rWordList.Count));
        } else {
            rCount = 0;
        }
    }

    private void UpdateLabels() {
        countField.SetValue(count.ToString());
        rCountField.SetValue(rCount.ToString());
        countUp.interactable = count < total;
        // Compared with min rather than the clamp's lower bound, so when total is below min the
        // button is disabled.
        countDown.interactable = count > min;
        if (addRevisionWords) {
            rCountUp.interactable = rCount < Mathf.Min(max - count, rWordList.Count);
            rCountDown.interactable = rCount > 0;
        }
        // Words not taken this time: total 20 and count 10 shows 10.
        remainingLabel.text = (revision ? "Remaining Words to Revise: " : "Words Remaining At Level: ") + (total - count).ToString();
    }

    public void CountUp() {
        count += delta;
        ClampCount();
        Refresh();
    }

    public void CountDown() {
        count -= delta;
        ClampCount();
        Refresh();
    }

    public void CountFromText(string value) {
        int t;
        // Unparsable text leaves count unchanged, and Refresh rewrites the field with the current
        // value.
        if (int.TryParse(value, out t)) {
            count = t;
            ClampCount();
        }
        Refresh();
    }

    public void AddRevisionWords() {
        if (revision || rWordList.Count == 0) {
            return; // don't do anything if in review mode, or there are no revision words 
        }
        addRevisionWordsButton.gameObject.SetActive(false);
        revisionWordsObject.SetActive(true);
        addRevisionWords = true;
        Refresh();
    }

    public void RCountUp() {
        rCount += delta;
        ClampCount();
        Refresh();
    }

    public void RCountDown() {
        rCount -= delta;
        ClampCount();
        Refresh();
    }

    public void RCountFromText(string value) {
        int t;
        if (int.TryParse(value, out t)) {
            rCount = t;
            ClampCount();
        }
        Refresh();
    }

    public void StartLesson() {
        // Revision words are passed as null unless the user added them, so the lesson is
        // registered with zero revision words.
        StartCoroutine(OpenLessonRoutine(wordList.Take(count), addRevisionWords ? rWordList.Take(rCount) : null));
    }

    private IEnumerator OpenLessonRoutine(IEnumerable<WordData> newWords, IEnumerable<WordData> revisionWords) {
        IEnumerable<WordData> chosenWords =
            revisionWords != null ? newWords.Union(revisionWords) : newWords;

        // Input is locked and the loading indicator shown for the rest of the routine; success
        // hides this object.
        group.interactable = false;

        startButtonObject.SetActive(false);
        loadingObject.SetActive(true);

        bool finished = false;
        DataManager.NewLesson(
            Controller.currentUser,
            Controller.currentSession,
            level,
            newWords.Count(),
            revisionWords == null ? 0 : revisionWords.Count(),
            () => { finished = true; }
        );
        // Waits until DataManager invokes the callback that sets the flag.
        yield return new WaitUntil(() => finished);

        List<WordData> excessWords = new List<WordData>();
        // Up to three random words of each length 1 to 3 characters are loaded as well. They are
        // not given cards, since only chosenWords pass the filter in the callback.
        for (int numChars = 1; numChars < 4; numChars++) {
            var ws = DataManager.WordsAtLevel(level).Where(w => w.numChars == numChars).ToList();
            Util.Shuffle(ws);
            excessWords.AddRange(ws.Take(3));
        }

        var wordsToLoad = chosenWords.Union(excessWords).Select(w => w.id);

        // The flag is reused for the second wait, so it must be reset before LoadWords is called.
        finished = false;
        List<Word> wordsForLesson = new List<Word>();
        DataManager.LoadWords(wordsToLoad,
            words => {
                foreach (var word in words) {
                    if (chosenWords.Any(w => w.id == word.id)) {
                        wordsForLesson.Add(word);
                    }
                }

                finished = true;
            }
        );
        yield return new WaitUntil(() => finished);

        // Only words whose id matches a chosen word reach the lesson.
        lesson.Open(level, wordsForLesson);
        gameObject.SetActive(false);
    }

    public void RejectCoupon() {
        // Users who have finished the survey go to the home page; the others get the survey first.
        if (Controller.currentUser.hasCompletedSurvey) {
            WebLink.OpenAddress(homePageLink);
        } else {
            survey.OpenSurvey();
        }
        gameObject.SetActive(false);
    }

    public void OpenCoupon() {
        // Opens the purchase page and hides the setup screen.
        WebLink.OpenAddress(purchasePlansLink);
        gameObject.SetActive(false);
    }
}
