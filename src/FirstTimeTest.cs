/*
 * Runs a placement quiz that goes through levels of three-choice questions and picks a starting
 * level from the number of mistakes. StartQuiz opens level 0, and each question puts the right
 * answer in a random slot. Answer scores the pick, colours the buttons and stores the next step in
 * onContinue, which Continue runs when the continue button or an arrow key is used. At the end of
 * each level, the wrong-answer count is checked against failThreshold and partialThreshold to
 * decide whether to open the next level or stop. Two partial-or-worse levels in a row end one
 * level back. EndQuiz shows the result, and CloseFTTest passes it to the controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirstTimeTest : MonoBehaviour
{
    /// <summary>
    /// One question with its right answer and two wrong ones, set in the Inspector.
    /// </summary>
    [System.Serializable]
    class FTQuestion
    {
        [SerializeField, TextArea(3, 10)]
        private string _question;
        [SerializeField]
        private string _correctAnswer;
        [SerializeField]
        private string _incorrectAnswerA;
        [SerializeField]
        private string _incorrectAnswerB;
        
        public string question => _question;
        public string correctAnswer => _correctAnswer;
        public string incorrectAnswerA => _incorrectAnswerA;
        public string incorrectAnswerB => _incorrectAnswerB;
    }

    /// <summary>
    /// Wraps one level's questions so levels can be nested in a serialized array; the indexer takes
    /// the question number.
    /// </summary>
    [System.Serializable]
    class FTQuestionArray
    {
        [SerializeField]
        private FTQuestion[] questions;
        public FTQuestion this[int index] => questions[index];
        public int Length => questions.Length;
    }

    /// <summary>
    /// One entry per level; the index is the level number used by OpenLevel and EndQuiz.
    /// </summary>
    [SerializeField]
    private FTQuestionArray[] questions;
    [SerializeField]
    private GameObject preQuizObject;
    [SerializeField]
    private GameObject quizObject;
    [SerializeField]
    private GameObject postQuizObject;

    [SerializeField]
    private Button buttonA;
    [SerializeField]
    private Button buttonB;
    [SerializeField]
    private Button buttonC;
    [SerializeField]
    private Button dontKnowButton;
    [SerializeField]
    private Button continueButton;

    [SerializeField]
    private Text textA;
    [SerializeField]
    private Text textB;
    [SerializeField]
    private Text textC;

    [SerializeField]
    private Text questionText;
    [SerializeField]
    private Text answerText;

    [SerializeField]
    private Color flippedCol;
    [SerializeField]
    private Color unflippedCol;

    [SerializeField]
    private Color fadeColor;
    [SerializeField]
    private Color correctColor;
    [SerializeField]
    private Color incorrectColor;

    [SerializeField]
    private GameObject resultsObj;
    [SerializeField]
    private GameObject maxedOutObj;
    [SerializeField]
    private Text resultsLevelText;

    /// <summary>
    /// A level fails once its wrong answers reach failThreshold, and is partial when they reach
    /// partialThreshold but not failThreshold.
    /// </summary>
    [SerializeField]
    private int failThreshold = 4;
    [SerializeField]
    private int partialThreshold = 2;

    [SerializeField]
    private Controller controller;

    private bool _f = false;
    /// <summary>
    /// Becomes true once an answer is given; setting it shows or hides the correct-answer text.
    /// </summary>
    private bool flipped
    {
        get => _f;
        set
        {
            _f = value;
            answerText.gameObject.SetActive(flipped);
        }
    }

    private int currLevel;
    private int currQuestion;
    /// <summary>
    /// Slot 0, 1 or 2 (A, B or C) that holds the right answer for the current question.
    /// </summary>
    private int correctAnswer;

    private int questionsThisLevel => questions[currLevel].Length;

    /// <summary>
    /// Level shown in the results and passed to the controller; it is one more than the index given
    /// to EndQuiz.
    /// </summary>
    private int chosenLevel;

    private bool quizRunning;
    private bool questionWaiting;
    /// <summary>
    /// Set when the previous level ended as partial; a second partial or a fail then ends the quiz
    /// one level lower.
    /// </summary>
    private bool lastPartial = false;

    private int correctThisLevel;

    public void Open()
    {
        preQuizObject.SetActive(true);
        quizObject.SetActive(false);
        postQuizObject.SetActive(false);
    }

    /// <summary>
    /// Next step chosen by Answer and run by Continue; StartQuiz resets it to do nothing.
    /// </summary>
    System.Action onContinue;
    public void StartQuiz()
    {
        preQuizObject.SetActive(false);
        quizObject.SetActive(true);
        postQuizObject.SetActive(false);

        lastPartial = false;

        quizRunning = true;

        onContinue = () => { };

        OpenLevel(0);
    }

    private void OpenLevel(int level)
    {
        // Past the last level the quiz ends: a partial final level places the user on that level,
        // and a clean pass gives the maxed-out result.
        if (level < questions.Length)
        {
            correctThisLevel = 0;
            currLevel = level;
            OpenQuestion(0);
        }
        else if (lastPartial)
        {
            Debug.Log("Partial on final level, put them there");
            EndQuiz(level - 1);
        }
        else
        {
            Debug.Log("User passed all, advise them as such");
            EndQuiz(level);
        }
    }

    private void OpenQuestion(int question)
    {
        currQuestion = question;

        flipped = false;

        continueButton.gameObject.SetActive(false);
        dontKnowButton.gameObject.SetActive(true);

        // Random.Range with ints excludes the upper bound, so this is 0, 1 or 2.
        correctAnswer = Random.Range(0, 3);
        UpdateText();
        UpdateButtons();

        buttonA.interactable = true;
        buttonB.interactable = true;
        buttonC.interactable = true;

        // Switching the quiz object off and on makes its components run their disable and enable
        // handling again for the new question.
        quizObject.SetActive(false);
        quizObject.SetActive(true);

        questionWaiting = true;
    }

    private void UpdateText()
    {
        FTQuestion q = questions[currLevel][currQuestion];

        questionText.text = q.question;
        answerText.text = q.correctAnswer;
    }

    private void UpdateButtons()
    {
        string[] answers = new string[3];

        // Randomly picks which wrong answer fills the first wrong slot; the other wrong answer
        // gets the second. With correctAnswer 1 and toggle true, A goes to slot 0 and B to slot 2.
        bool toggle = Random.Range(0, 2) == 0;

        for (int i = 0; i < 3; i++)
        {
            FTQuestion q = questions[currLevel][currQuestion];
            if (i == correctAnswer)
            {
                answers[i] = q.correctAnswer;
            }
            else
            {
                answers[i] = toggle ? q.incorrectAnswerA : q.incorrectAnswerB;
                toggle = !toggle;
            }
        }

        textA.text = answers[0];
        textB.text = answers[1];
        textC.text = answers[2];
    }


    private void Update()
    {
            if (quizRunning)
            {
                if (questionWaiting)
                {
                    // Keys act on release: left picks A, up or down picks B, right picks C; after
                    // answering, any of these keys continues.
                    if (Input.GetKeyUp(KeyCode.LeftArrow))
                    {
                        Answer(0);
                    }
                    else if (Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.DownArrow))
                    {
                        Answer(1);
                    }
                    else if (Input.GetKeyUp(KeyCode.RightArrow))
                    {
                        Answer(2);
                    }
                }
                else
                {
                    if (Input.GetKeyUp(KeyCode.LeftArrow) ||
                    Input.GetKeyUp(KeyCode.UpArrow) ||
                    Input.GetKeyUp(KeyCode.DownArrow) ||
                    Input.GetKeyUp(KeyCode.RightArrow))
                    {
                        Continue();
                    }
                }
            }
    }

    public void Answer(int answer)
    {
        questionWaiting = false;

        if (answer == correctAnswer)
        {
            correctThisLevel++;
            SoundEffects.Correct();
        }
        else
        {
            SoundEffects.Incorrect();
        }

        UpdateAnswer(answer);
        
        // After the last question of a level, the level is scored and the next step is decided.
        int nextQuestion = currQuestion + 1;

        if (nextQuestion < questionsThisLevel)
        {
            onContinue = () => OpenQuestion(nextQuestion);
        }
        else
        {
            // For example, 10 questions with 7 right gives 3 wrong; with thresholds 4 and 2 that
            // counts as partial, not fail.
            int incorrectThisLevel = questionsThisLevel - correctThisLevel;

            bool fail = incorrectThisLevel >= failThreshold;
            bool partial = !fail && incorrectThisLevel >= partialThreshold;

            if (lastPartial)
            {
                if (fail || partial)
                {
                    // These lambdas read currLevel when Continue runs; it has not changed by then,
                    // so it is still the level just finished.
                    onContinue = () => EndQuiz(currLevel - 1);
                }
                else
                {
                    lastPartial = false;
                    onContinue = () => OpenLevel(currLevel + 1);
                }
            }
            else
            {
                if (fail)
                {
                    onContinue = () => EndQuiz(currLevel);
                }
                else if (partial)
                {
                    lastPartial = true;
                    onContinue = () => OpenLevel(currLevel + 1);
                }
                else
                {
                    lastPartial = false;
                    onContinue = () => OpenLevel(currLevel + 1);
                }
            }
        }

    }

    /// <summary>
    /// Each button's disabled colour is set, then the buttons are made non-interactable so that
    /// colour is the one shown.
    /// </summary>
    private void UpdateAnswer(int answer)
    {
        flipped = true;

        dontKnowButton.gameObject.SetActive(false);
        continueButton.gameObject.SetActive(true);

        // ColorBlock is a struct, so these are copies that only take effect when they are assigned
        // back below.
        ColorBlock colA = buttonA.colors;
        ColorBlock colB = buttonB.colors;
        ColorBlock colC = buttonC.colors;

        colA.disabledColor = fadeColor;
        colB.disabledColor = fadeColor;
        colC.disabledColor = fadeColor;

        // The right slot is marked first; a wrong pick then gets the incorrect colour, and the
        // remaining slot stays faded.
        switch (correctAnswer)
        {
            case 0:
                colA.disabledColor = correctColor;
                break;
            case 1:
                colB.disabledColor = correctColor;
                break;
            case 2:
                colC.disabledColor = correctColor;
                break;
        }

        if (answer != correctAnswer)
        {
            switch (answer)
            {
                case 0:
                    colA.disabledColor = incorrectColor;
                    break;
                case 1:
                    colB.disabledColor = incorrectColor;
                    break;
                case 2:
                    colC.disabledColor = incorrectColor;
                    break;
            }
        }

        buttonA.colors = colA;
        buttonB.colors = colB;
        buttonC.colors = colC;

        buttonA.interactable = false;
        buttonB.interactable = false;
        buttonC.interactable = false;

    }

    public void EndQuiz(int chosenLevel)
    {
        quizRunning = false;

        preQuizObject.SetActive(false);
        quizObject.SetActive(false);
        postQuizObject.SetActive(true);

        // Index i is shown as level i + 1; an index past the last level shows the maxed-out object
        // and stores the level count instead.
        if (chosenLevel < questions.Length)
        {
            this.chosenLevel = chosenLevel + 1;
            resultsLevelText.text = "HSK Level " + this.chosenLevel;

            resultsObj.SetActive(true);
            maxedOutObj.SetActive(false);
        }
        else
        {
            this.chosenLevel = questions.Length;

            resultsObj.SetActive(false);
            maxedOutObj.SetActive(true);
        }
    }

    /// <summary>
    /// Hands the controller the value stored by the most recent EndQuiz.
    /// </summary>
    public void CloseFTTest()
    {
        controller.FirstTimeTestFinished(chosenLevel);
    }

    public void Continue()
    {
        onContinue();
    }
}
