/*
 * Runs a short multiple-choice quiz over the lesson's cards. StartQuiz makes question objects from
 * the card pile, topped up to five cards, with two of three question types per card, and shuffles
 * them. NextCard picks a random correct slot, fills the three buttons through GetOptions, and ends
 * the quiz once every question is answered. Answer, reached from the buttons or the arrow keys,
 * records the result, colors the buttons and waits for Continue. The question index is always
 * derived from the sizes of the correct and incorrect lists, so each answer must go into exactly
 * one of them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each question type supplies the prompt, the revealed translation, three option strings and an
/// on-correct hook. UpdateButtons reads slots 0 to 2 of GetOptions, with the answer expected at
/// correctAnswer.
/// </summary>
public abstract class QuizQuestion {
    public abstract WordStats.Category category { get; }
    public abstract string Display(bool intro);
    public abstract string Translation(bool intro);
    public abstract string[] GetOptions(int correctAnswer, bool intro);
    public abstract void Correct();

    public QuizQuestion(Card card) {
        this.card = card;
    }

    public Card card { get; protected set; }
}

public class QuickQuiz : MonoBehaviour
{
    // Permnenent References
    #region Permanent References
    [SerializeField] private GameObject preQuizObject;
    [SerializeField] private GameObject quizObject;
    [SerializeField] private GameObject postQuizObject;

    [SerializeField] private GameObject resultsDisplay;
    [SerializeField] private GameObject controlsDisplay;

    // Pre Quiz
    [SerializeField] private Button startQuiz;

    // Quiz
    [SerializeField] private Button buttonA;
    [SerializeField] private Button buttonB;
    [SerializeField] private Button buttonC;
    [SerializeField] private Button continueButton;

    // Post Quiz
    [SerializeField] private Button endQuizButton;

    [SerializeField] private Text textA;
    [SerializeField] private Text textB;
    [SerializeField] private Text textC;
    
    [SerializeField] private Duplicator upcoming;
    [SerializeField] private Duplicator known;
    [SerializeField] private Duplicator unknown;

    [SerializeField] private Text upcomingChineseA;
    [SerializeField] private Text upcomingChineseB;
    [SerializeField] private Text upcomingTranslation;
    [SerializeField] private Text knownChinese;
    [SerializeField] private Text unknownChinese;

    [SerializeField] private Text resultsTextA;
    [SerializeField] private Text resultsTextB;

    [SerializeField] private Progress progress;

    private bool _f = false;
    /// <summary>
    /// Setting flipped swaps the prompt view: unflipped shows only upcomingChineseA, and flipped
    /// shows upcomingChineseB with the translation.
    /// </summary>
    private bool flipped
    {
        get { return _f; }
        set
        {
            _f = value;
            upcomingChineseA.gameObject.SetActive(!flipped);
            upcomingChineseB.gameObject.SetActive(flipped);
            upcomingTranslation.gameObject.SetActive(flipped);
        }
    }

    [SerializeField] private Color flippedCol;
    [SerializeField] private Color unflippedCol;

    [SerializeField] private Color fadeColor;
    [SerializeField] private Color correctColor;
    [SerializeField] private Color incorrectColor;

    #endregion
    
    [SerializeField] private CardPile cardPile;
    [SerializeField] private LessonScreen lesson;
    [SerializeField] private AudioManager audio;

    [SerializeField] private bool disableContinueButton;

    /// <summary>
    /// quiz keeps its shuffled order. The two answer lists together count the questions answered so
    /// far, and NextCard recomputes currQuestion from that count.
    /// </summary>
    private List<QuizQuestion> quiz = new List<QuizQuestion>();
    private List<QuizQuestion> correctAnswers = new List<QuizQuestion>();
    private List<QuizQuestion> incorrectQuestions = new List<QuizQuestion>();

    // The index of the current question
    private int currQuestion;    
    /// <summary>
    /// Static, so it is shared by all instances, and only this class sets it.
    /// </summary>
    public static bool quizRunning { get; private set; }

    // If the question is an intro question i.e. should it show the chinese character first or the english word
    private bool intro;
    
    /// <summary>
    /// Returns null once every question is answered; UpdateText relies on this to hide the prompt
    /// at the end.
    /// </summary>
    private QuizQuestion curr
    {
        get
        {
            if(currQuestion >= quiz.Count) {
                return null;
            }
            return quiz[currQuestion];
        }
    }

    private int numKnown { get { return correctAnswers.Count; } }
    private int numUnknown { get { return incorrectQuestions.Count; } }
    private int total { get { return quiz.Count; } }

    // The index (0-2) of the correct answer button for the current question card
    private int correctAnswer;

    // After a user aswers the question, the quiz is "paused" until the user continues
    private bool questionWaiting;
    
    public void Open(bool open) {
        // Resets to the start screen only when no quiz is running, so opening mid-quiz keeps the
        // quiz on screen.
        if (open && !quizRunning) {
            preQuizObject.SetActive(true);
            quizObject.SetActive(false);
            progress.gameObject.SetActive(false);
            postQuizObject.SetActive(false);
        }
    }

    public void StartQuiz() {
        quizRunning = true;

        endQuizButton.gameObject.SetActive(false);
        
        preQuizObject.SetActive(false);
        quizObject.SetActive(true);
        progress.gameObject.SetActive(true);
        resultsDisplay.SetActive(false);
        controlsDisplay.SetActive(true);
        postQuizObject.SetActive(false);

        Controller.currentLesson.Quiz();
        // Level 0 lessons use intro mode, which changes what each question displays and reveals.
        intro = Controller.currentLesson.lessonLevel == 0;

        quiz = new List<QuizQuestion>();
        // Copies the pile's cards into a new list before cardPile.Clear runs below.
        var cards = new List<Card>(cardPile.pile);
        if(cards.Count < 5) {
            // Edge case for icantspell/cantpush lessons < 5
            cards.AddRange(lesson.GetNonPileCards(5 - cards.Count));
        }

        foreach (var c in cards) {
            c.StartQuiz();
            // Each card gets two of the three question types; leftOut picks the type left out, so 5
            // cards give 10 questions.
            var leftOut = Random.Range(0, 3);
            // Particle words always leave out the translation question, so they get pinyin and
            // tone.
            if (c.word.particle) {
                leftOut = 2;
            }
            if (leftOut != 0) {
                quiz.Add(new QuestionPinyin(c));
            }
            if (leftOut != 1) {
                quiz.Add(new QuestionTone(c));
            }
            if (leftOut != 2) {
                quiz.Add(new QuestionTranslation(c));
            }
        }
        cardPile.Clear();

        quiz.Shuffle();

        // Both lists start empty, so NextCard begins at index 0.
        incorrectQuestions = new List<QuizQuestion>();
        correctAnswers = new List<QuizQuestion>();

        NextCard();
    }

    public void ResetQuiz() {
        quizRunning = false;

        preQuizObject.SetActive(false);
        quizObject.SetActive(false);
        progress.gameObject.SetActive(false);
        postQuizObject.SetActive(true);

        unknown.Init(0);
        known.Init(0);

        unknownChinese.gameObject.SetActive(false);
        knownChinese.gameObject.SetActive(false);

        quiz = new List<QuizQuestion>();
        incorrectQuestions = new List<QuizQuestion>();
        correctAnswers = new List<QuizQuestion>();
    }

    private void NextCard() {
        flipped = false;

        audio.Clear();

        if (disableContinueButton) {
            continueButton.interactable = false;
        }
        else {
            continueButton.gameObject.SetActive(false);
        }

        // The index is the number answered; for example, 3 correct and 2 incorrect gives index 5,
        // shown as 6 of total.
        currQuestion = incorrectQuestions.Count + correctAnswers.Count;
        progress.UpdateProgress(currQuestion + 1, total);

        // Runs before the end check, so the last answered word and counts refresh; at the end curr
        // is null and the prompt is hidden.
        UpdateText();
        UpdateDuplicators();

        if (currQuestion >= total) {
            // End the quiz
            EndQuiz();

            return;
        }

        questionWaiting = true;
        // Chosen before UpdateButtons because GetOptions places the answer at this index.
        correctAnswer = Random.Range(0, 3);

        UpdateButtons();


        buttonA.interactable = true;
        buttonB.interactable = true;
        buttonC.interactable = true;

        quizObject.SetActive(false);
        quizObject.SetActive(true);
    }

    private void UpdateButtons() {
        var options = curr.GetOptions(correctAnswer, intro);
        textA.text = options[0];
        textB.text = options[1];
        textC.text = options[2];
    }
    
    private void UpdateText() {
        
        if (curr != null) {
            upcomingChineseA.gameObject.SetActive(true);
            upcomingChineseB.gameObject.SetActive(false);
            upcomingChineseA.text = curr.Display(intro);
            upcomingChineseB.text = curr.Display(intro);
            upcomingTranslation.text = curr.Translation(intro);
        }
        else {
            upcomingChineseA.gameObject.SetActive(false);
            upcomingChineseB.gameObject.SetActive(false);
            upcomingTranslation.gameObject.SetActive(false);
        }
        if (correctAnswers.Count > 0) {
            // Shows the most recently answered word in each list.
            knownChinese.text = correctAnswers[correctAnswers.Count - 1].card.word.chinese;
            knownChinese.gameObject.SetActive(true);
        }
        else {
            knownChinese.gameObject.SetActive(false);
        }
        if (incorrectQuestions.Count > 0) {
            unknownChinese.text = incorrectQuestions[incorrectQuestions.Count - 1].card.word.chinese;
            unknownChinese.gameObject.SetActive(true);
        }
        else {
            unknownChinese.gameObject.SetActive(false);
        }
    }
    
    // Updates the blocks showing correct/incorrect/upcoming words
    private void UpdateDuplicators() {
        unknown.Init(numUnknown);
        known.Init(numKnown);
        // Shows at most three blocks for questions after the current one; for example, total 10
        // with 4 answered gives min(5, 3) = 3, and the last question gives 0.
        upcoming.Init(Mathf.Min(total - (numUnknown + numKnown + 1), 3));
    }

    public void EndQuiz() {
        quizRunning = false;

        preQuizObject.SetActive(false);
        quizObject.SetActive(false);
        progress.gameObject.SetActive(false);
        postQuizObject.SetActive(true);

        unknown.Init(0);
        known.Init(0);

        unknownChinese.gameObject.SetActive(false);
        knownChinese.gameObject.SetActive(false);

        // With 10 questions, 10 right gives "Congratulations!", 8 right (0.8) gives "Nice Job!",
        // and 4 right (0.4) adds the practice hint.
        var score = (float)numKnown / total;

        var text = string.Empty;
        if(score == 1) {
            text += "Congratulations! ";
        }else if (score >= 0.75f) {
            text += "Nice Job! ";
        }
        text += "You answered " + numKnown + " out of " + total + " questions correctly.";

        if (score <= 0.4f) {
            text += "\nYou can improve your score by practicing the words more in the <color=#FFC31A>Learn Screen</color>";
        }

        resultsTextA.text = text;

        if (LessonScreen.tickedCards > 0) {
            resultsTextB.text = "We have ticked off the words that you are doing well at in the <color=#FFC31A>Learn Screen</color> so you can see your progress";
        }
        else {
            resultsTextB.text = string.Empty;
        }

        // Distinct is needed because each card backs two questions. Unticked cards move to the
        // front of their parent's child order.
        var cards = quiz.Select(q => q.card).Distinct();
        // Check if words are ticked off?
        foreach (var c in cards) {
            c.QuizOver();
            if (!c.isTicked) {
                c.transform.SetAsFirstSibling();
            }
        }

        quiz.Clear();
    }

    // Back to lessons button should be same as QuickQuiz exit and cancel button
    public void BackToLearn() {
        Controller.GoToLearn();
    }

    public void CancelQuiz() {
        quizRunning = false;
        preQuizObject.SetActive(true);
        quizObject.SetActive(false);
        progress.gameObject.SetActive(false);
        postQuizObject.SetActive(false);
    }

    private void Update() {
        if (quizRunning) {
            // While a question waits, Left, Up or Down, and Right answer A, B and C. After
            // answering, any arrow continues.
            if (questionWaiting) {
                // See if user clicks on button

                if (Input.GetKeyUp(KeyCode.LeftArrow)) {
                    Answer(0);
                }else if(Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.DownArrow)) {
                    Answer(1);
                }
                else if (Input.GetKeyUp(KeyCode.RightArrow)) {
                    Answer(2);
                }
            }
            else {
                if (Input.GetKeyUp(KeyCode.LeftArrow) || Input.GetKeyUp(KeyCode.RightArrow) || Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.DownArrow)) {
                    Continue();
                }
            }
        }
    }

    public void Answer(int answer) {
        controlsDisplay.SetActive(false);
        resultsDisplay.SetActive(true);

        questionWaiting = false;
        // curr still points at the answered question after the list Add below, because
        // currQuestion changes only in NextCard.
        flipped = true;

        if (disableContinueButton) {
            continueButton.interactable = true;
        }
        else {
            continueButton.gameObject.SetActive(true);
        }
        
        Controller.currentUser.QuestionAnswered(curr.card.word, curr.category, answer == correctAnswer);
        
        audio.SetTarget(curr.card.word, SettingsController.autoPlay);

        if (answer == correctAnswer) {
            correctAnswers.Add(curr);
            

            curr.Correct();
            SoundEffects.Correct();
        }
        else {
            incorrectQuestions.Add(curr);
            SoundEffects.Incorrect();
        }

        // ColorBlock is a struct, so the copies are edited and then assigned back. Only
        // disabledColor is set because the buttons are disabled at the end. All three fade first,
        // then the correct button is colored, then a wrong pick is colored.
        var blockA = buttonA.colors;
        var blockB = buttonB.colors;
        var blockC = buttonC.colors;

        blockA.disabledColor = fadeColor;
        blockB.disabledColor = fadeColor;
        blockC.disabledColor = fadeColor;

        switch (correctAnswer) {
            case 0:
                blockA.disabledColor = correctColor;
                break;
            case 1:
                blockB.disabledColor = correctColor;
                break;
            case 2:
                blockC.disabledColor = correctColor;
                break;
        }

        if(answer != correctAnswer) {
            switch (answer) {
                case 0:
                    blockA.disabledColor = incorrectColor;
                    break;
                case 1:
                    blockB.disabledColor = incorrectColor;
                    break;
                case 2:
                    blockC.disabledColor = incorrectColor;
                    break;
            }
        }

        buttonA.colors = blockA;
        buttonB.colors = blockB;
        buttonC.colors = blockC;

        // Disable answer buttons
        buttonA.interactable = false;
        buttonB.interactable = false;
        buttonC.interactable = false;
    }


    // Called by button 
    public void Continue() {
        NextCard();
    }

}
