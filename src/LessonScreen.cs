/*
 * Runs the card grid for one lesson. Open clears any previous lesson, builds one card per word
 * under cardParent and starts an automatic shuffle. ShuffleRoutine swaps cards one pair at a time.
 * Each swap is animated by Move and finished by EndMove, which share the cardA/cardB, transform,
 * layout and index fields, so EndShuffle() can stop a swap midway and still restore the grid.
 * Clicks either toggle a card's selection, when Control is held, or flip it and point the audio at
 * its word. Static properties expose lesson state to other screens through the instance set in
 * Awake.
 */
#pragma warning disable

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;

public class LessonScreen : CardCatcher {
    /// <summary>
    /// Set in Awake; the static tickedCards property reaches the active cards through it.
    /// </summary>
    private static LessonScreen instance;

    new public static bool lessonInProgress { get; private set; }
    private static List<Word> wordList = new List<Word>();
    public static IEnumerable<Word> currentWords { get { return wordList.AsReadOnly(); } }

    /// <summary>
    /// Static, so the selection is shared through the class; when it is non-empty a shuffle moves
    /// only these cards.
    /// </summary>
    private static List<Card> _sel = new List<Card>();
    public static List<Card> selectedCards {
        get { return _sel; }
        private set { _sel = value; }
    }

    public static int currentLevel { get; private set; }

    [SerializeField]
    private CanvasGroup cardGroup;

    [Header("Card Settings")]

    [SerializeField]
    private Card cardPrefab;
    [SerializeField]
    private Transform cardParent;
    [SerializeField]
    private float moveSpeed = 600f;
    [SerializeField]
    private float maxMoveTime = 4f;
    [SerializeField]
    private GameObject spacerA;
    [SerializeField]
    private GameObject spacerB;
    
    [Header("UI")]

    [SerializeField]
    private GameObject newUserText;
    [SerializeField]
    private GameObject shuffleText;
    [SerializeField]
    private Button shuffle;
    [SerializeField]
    private Button addToQuiz;
    [SerializeField]
    private Button goToQuiz;
    [SerializeField]
    private OnDownButton introGuide;
    [SerializeField]
    private CardPile pile;
    [SerializeField]
    private RectSelect rectSelect;
    [SerializeField]
    private LearnScreen learn;
    [SerializeField]
    private QuickQuiz quiz;
    [SerializeField]
    private SentenceTest sentence;
    [SerializeField]
    private AudioManager audio;
    [SerializeField]
    private LevelComplete levelComplete;
    [SerializeField]
    private GoToSentencesPopup popup;
    [SerializeField]
    private FlashingShadow testFlash;
    [SerializeField]
    private FlashingShadow quizFlash;

    /// <summary>
    /// Cards created by Open and destroyed by ResetLesson; Update and tickedCards read their ticked
    /// state.
    /// </summary>
    private List<Card> activeCards = new List<Card>();
    public Card flipped { get; private set; }

    [Header("Settings")]

    [SerializeField]
    private float timeToPopup = 180f;
    [SerializeField]
    private float timeToQuiz = 60f;
    [SerializeField]
    private string introGuideAddress;
    /// <summary>
    /// Set at the end of Open; Update measures timeToQuiz and timeToPopup from it.
    /// </summary>
    private float startTime;

    /// <summary>
    /// Non-null only while a shuffle runs; Shuffle uses it to refuse a second shuffle, and
    /// EndShuffle() uses it to tell whether there is anything to stop.
    /// </summary>
    private Coroutine shuffleRoutine;
    private Coroutine moveRoutine;

    /// <summary>
    /// State of the swap in progress, written by Move and cleared by EndMove, so an interrupted
    /// swap can still be finished from outside the coroutine.
    /// </summary>
    private Card cardA;
    private Card cardB;
    private Transform transformA;
    private Transform transformB;
    private LayoutElement layoutA;
    private LayoutElement layoutB;
    private int indexA;
    private int indexB;

    public int numCards { get { return activeCards.Count(); } }

    public void Awake() {
        instance = this;
    }

    public void Open(int level, IEnumerable<Word> wordsToAdd) {
        gameObject.SetActive(true);
        // Runs before the new level and flag are set, so cards, selection and pile from an earlier
        // lesson are gone before new cards are built.
        ResetLesson();
        currentLevel = level;
        lessonInProgress = true;
        Controller.GoToLearn();

        Controller.currentUser.LessonInProgress(wordsToAdd);
        newUserText.SetActive(Controller.currentUser.firstTime);
        introGuide.gameObject.SetActive(currentLevel == 0);
        foreach (Word w in wordsToAdd) {
            // make sure the card's word has the id saved o the user object
            Controller.currentUser.AddSeenWord(w);

            wordList.Add(w);
            Card c = Instantiate(cardPrefab);
            c.Init(w);
            c.transform.SetParent(cardParent, false);
            c.gameObject.SetActive(true);
            activeCards.Add(c);
        }

        sentence.PrepareSentences();

        // New cards were appended after the spacers, so the spacers are moved back behind them.
        spacerA.transform.SetAsLastSibling();
        spacerB.transform.SetAsLastSibling();

        // The opening shuffle runs with auto set; startTime is taken after it has been started.
        shuffleRoutine = StartCoroutine(ShuffleRoutine(true));

        startTime = Time.time;
    }

    public void Shuffle() {
        if (shuffleRoutine == null) {
            shuffleRoutine = StartCoroutine(ShuffleRoutine());
            // The lesson record is told only when a shuffle actually starts, not when a request is
            // ignored.
            Controller.currentLesson.Shuffle();
        }
    }

    private IEnumerator ShuffleRoutine(bool auto = false) {
        // Card and rectangle-selection input stay disabled for the whole shuffle and are restored
        // in EndShuffle(bool).
        cardGroup.interactable = false;
        rectSelect.interactable = false;
        shuffleText.SetActive(true);

        yield return null;

        // Without a selection, only Card children of cardParent are gathered, so cards parented
        // elsewhere, such as in the pile, are not shuffled.
        List<Card> toShuffle = new List<Card>();
        if (selectedCards.Count == 0) {
            // if no cards are selected, shuffle everything
            foreach (Card c in cardParent.Cast<Transform>()
                        .Select(t => t.GetComponent<Card>()).Where(c => c != null)) {
                toShuffle.Add(c);
            }
        } else {
            // otherwise just shuffle the selected cards
            foreach (Card c in selectedCards) {
                toShuffle.Add(c);
            }
        }

        int count = toShuffle.Count;
        // The per-swap cap shrinks as the count grows so the whole shuffle stays near maxMoveTime:
        // 4 s over 10 cards allows 0.4 s per swap. With no cards the division gives infinity, but
        // the loop below never runs.
        float moveTime = maxMoveTime / count;
        // a very simple algorithm - iterate over each card, and swap it with another, randomly chosen card
        // will sometimes swap a with b, and then b with a, which is probably fine
        for (int i = 0; i < count; i++) {
            // The integer Range excludes its upper bound, so r runs from i to count - 1; when r
            // equals i the card stays and no frame is spent.
            int r = Random.Range(i, count);
            if (i == r) {
                continue;
            }
            Card A = toShuffle[i];
            Card B = toShuffle[r];
            // Yielding the started coroutine waits for the swap to end; moveRoutine is kept so
            // EndShuffle() can stop it.
            yield return moveRoutine = StartCoroutine(Move(A, B, moveTime));
            yield return null;
        }

       EndShuffle(auto);
    }

    private void EndShuffle(bool auto) {
        rectSelect.interactable = true;
        cardGroup.interactable = true;
        shuffleText.SetActive(false);

        shuffleRoutine = null;
    }

    /// <summary>
    /// The parameter hides the field of the same name and carries the per-swap cap from
    /// ShuffleRoutine.
    /// </summary>
    private IEnumerator Move(Card A, Card B, float maxMoveTime) {
        if (A == B) {
            moveRoutine = null;
            yield break;
        }

        cardA = A;
        cardB = B;

        transformA = cardA.transform;
        transformB = cardB.transform;

        layoutA = cardA.GetComponent<LayoutElement>();
        layoutB = cardB.GetComponent<LayoutElement>();

        // Indices are read before anything is moved in the hierarchy, since EndMove swaps the
        // cards into these slots.
        indexA = transformA.GetSiblingIndex();
        indexB = transformB.GetSiblingIndex();

        cardA.StartMove();
        cardB.StartMove();

        // Freed from the layout group so their positions can be set by hand; the spacers take
        // their old slots so the other cards do not close up.
        layoutA.ignoreLayout = true;
        layoutB.ignoreLayout = true;

        spacerA.SetActive(true);
        spacerA.transform.SetSiblingIndex(indexA);
        // Each card goes to the end of the children, so it draws above the rest while flying.
        transformA.SetAsLastSibling();

        spacerB.SetActive(true);
        spacerB.transform.SetSiblingIndex(indexB);
        transformB.SetAsLastSibling();

        Vector3 aPos = transformA.position;
        Vector3 bPos = transformB.position;
        float d = (aPos - bPos).magnitude;
        // Duration scales with distance: 300 units apart at 600 per second takes 0.5 s, unless the
        // cap is lower. When the cards share a position the time is zero and the loop is skipped.
        float moveTime = d / moveSpeed;
        if (moveTime > maxMoveTime) {
            moveTime = maxMoveTime;
        }
        float t = 0f;
        while (t < moveTime) {
            float p = t / moveTime;
            A.transform.position = Vector3.Lerp(aPos, bPos, p);
            B.transform.position = Vector3.Lerp(bPos, aPos, p);

            yield return null;
            t += Time.deltaTime;
        }

        // Reached only when the loop finishes; an interrupted swap is completed by EndShuffle()
        // calling EndMove directly.
        EndMove();
    }

    /// <summary>
    /// Puts A at B's recorded index and B at A's, hides each spacer and sends it back to the end,
    /// then clears the swap fields, setting both indices to -1.
    /// </summary>
    private void EndMove() {
        layoutA.ignoreLayout = false;
        transformA.SetSiblingIndex(indexB);
        spacerB.SetActive(false);
        spacerB.transform.SetAsLastSibling();

        layoutB.ignoreLayout = false;
        transformB.SetSiblingIndex(indexA);
        spacerA.SetActive(false);
        spacerA.transform.SetAsLastSibling();

        cardA.EndMove();
        cardB.EndMove();

        cardA = null;
        cardB = null;
        transformA = null;
        transformB = null;
        layoutA = null;
        layoutB = null;
        indexA = -1;
        indexB = -1;
        moveRoutine = null;
    }

    /// <summary>
    /// Stops the running move, completes its swap and ends the shuffle; OnDisable calls it so
    /// leaving the screen never leaves cards outside the layout.
    /// </summary>
    public void EndShuffle() {
        if (shuffleRoutine != null) {
            if (moveRoutine != null) {
                StopCoroutine(moveRoutine);
                EndMove();
            }
            StopCoroutine(shuffleRoutine);
            EndShuffle(true);
        }
    }

    private void OnDisable() {
        EndShuffle();
    }

    /// <summary>
    /// Zero outside a lesson; otherwise it counts the ticked active cards of the current instance.
    /// </summary>
    new public static int tickedCards {
        get {
            return lessonInProgress ? instance.activeCards.Where(c => c.isTicked).Count() : 0;
        }
    }

    new public static bool canQuiz {
        get {
            return lessonInProgress;
        }
    }

    /// <summary>
    /// Picks num random cards from those not in the pile by shuffling a filtered copy and taking
    /// its first num entries.
    /// </summary>
    public List<Card> GetNonPileCards(int num) {
        List<Card> r = new List<Card>();
        List<Card> s = activeCards.Where(c => !pile.pile.Contains(c)).ToList();
        Util.Shuffle(s);
        for (int i = 0; i < num; i++) {
            r.Add(s[i]);
        }
        return r;
    }

    public void CardClicked(Card card) {
        // Holding Control toggles selection and leaves the flipped card alone.
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) {
            if (selectedCards.Contains(card)) {
                RemoveFromSelection(card);
            } else {
                AddToSelection(card);
            }
        } else if (card == flipped) {
            card.UnFlip();
            flipped = null;
            audio.Clear();
        } else {
            // At most one card is face up: the previous one is turned back before the new one
            // flips.
            if (flipped != null) {
                flipped.UnFlip();
            }
            audio.SetTarget(card.word, SettingsController.autoPlay);
            flipped = card;
            card.Flip();
        }
    }

    public void ClearSelection() {
        if (selectedCards.Count > 0) {
            // Each card is deselected before the list is emptied, so its own selected state
            // matches the list.
            foreach (Card c in selectedCards) {
                c.DeselectCard();
            }
            selectedCards.Clear();
        }
    }

    public void RemoveFromSelection(Card card) {
        if (selectedCards.Contains(card)) {
            card.DeselectCard();
            selectedCards.Remove(card);
        }
    }

    public void AddToSelection(Card card) {
        if (!selectedCards.Contains(card)) {
            card.SelectCard();
            selectedCards.Add(card);
        }
    }

    /// <summary>
    /// Accepts no cards and only clears Reorderable.dropped.
    /// </summary>
    protected override void Drop(IEnumerable<Card> cards) {
        Reorderable.dropped = false;
    }

    public void ReturnCardToGrid(Card c) {
        c.interactable = true;
        // Re-parenting appends the card at the end of the grid; false keeps its local layout
        // values rather than its world position.
        c.transform.SetParent(cardParent, false);
    }

    public void StartQuiz() {
        Controller.GoToQuiz();
    }

    public void StartTest() {
        Controller.GoToTest();
    }

    public void EndLesson() {
        int level = Controller.currentLesson.lessonLevel;
        // Level -1 is review, which has no level-complete check; the check runs before the user's
        // lesson is ended.
        if (level != -1 &&
            DataManager.WordsAtLevel(level).All(w => Controller.currentUser.HasLearnedWord(w.id))) {
            levelComplete.Open(level);
        }
        Controller.currentUser.EndLesson();
        lessonInProgress = false;
        ResetLesson();
        Controller.GoToDashboard();
    }

    public void IntroGuide() {
        WebLink.OpenAddressNewTab(introGuideAddress);
    }

    private void ResetLesson() {
        // The selection is cleared before the cards are destroyed, so DeselectCard runs on live
        // cards.
        ClearSelection();
        foreach (Card c in activeCards) {
            Destroy(c.gameObject);
        }
        wordList.Clear();
        activeCards.Clear();
        flipped = null;
        quiz.ResetQuiz();
        sentence.ResetSentences();
        popup.Refresh();
        testFlash.enabled = false;
        quizFlash.enabled = false;

        pile.Clear();
    }

    private void Update() {
        if (!quizFlash.enabled) {
            // The quiz prompt turns on once timeToQuiz seconds have passed since Open and is not
            // checked again while it stays on.
            if (Time.time - startTime >= timeToQuiz) {
                quizFlash.enabled = true;
            }
        }

        if (!popup.hasBeenOpened) {
            // if ticked cards, or 3 mins has passed, and not played sentences yet
            if (Time.time - startTime >= timeToPopup || activeCards.All(c => c.isTicked)) {
                popup.Open();
                testFlash.enabled = true;
            }
        }
    }
}
