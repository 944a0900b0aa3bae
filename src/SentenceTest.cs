/*
 * Runs a lesson's sentence test. PrepareSentences must run first: it picks up to three sentences
 * per current word, builds a three-round question order and starts loading those sentences. Open
 * then shows either the no-words panel or the start panel. StartTest waits for the load, then
 * NextQuestion shows one question component per slot. The question calls back into one of the
 * QuestionResults overloads, which tally per-word counts in testData and advance. At the end
 * ShowResults scores each word against the user's stats and lists result rows. currIndex,
 * testOrder and numberOfWords are shared by every step and must stay consistent.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SentenceTest : MonoBehaviour {

    /// <summary>
    /// True from the moment the load finishes until the last question or SkipToEnd; while it is
    /// true, Open leaves the running test alone.
    /// </summary>
    public bool testRunning{ get; private set; }

    [SerializeField]
    private GameObject noWords, preTest, test, results, startButton, loadingObject;

    [SerializeField]
    private CanvasGroup group;

    [SerializeField]
    private TestQuestion[] basicQuestions;

    [SerializeField]
    private TestQuestion[] singleWordQuestions;

    [SerializeField]
    private TestQuestion[] multiWordQuestions;

    [SerializeField]
    private Progress progress;

    [SerializeField]
    private TestResult resultPrefab;

    [SerializeField]
    private Transform resultsParent;

    [SerializeField]
    private MonoBehaviour dummy;

    [SerializeField]
    private LessonScreen lesson;

    [SerializeField]
    private PostTrialSurvey survey;

    [SerializeField]
    private FirstTimePopup firstTimePopup;

    [SerializeField]
    private GameObject firstTimeObj;

    [SerializeField]
    private GameObject trialFirstTimeObj;

    [SerializeField]
    private string resourcesLink;

    [SerializeField]
    private string couponLink;

    private int numberOfWords;
    private Word[] testOrder;
    /// <summary>
    /// Parallel to testOrder: each slot is a single-word question unless SetNextSingle has cleared
    /// it.
    /// </summary>
    private bool[] questionIsSingle;
    private int currIndex;
    /// <summary>
    /// Question indices in the single and multi pools overlap, so lastQuestionSingle records which
    /// pool lastQuestionType refers to.
    /// </summary>
    private int lastQuestionType = -1;
    private bool lastQuestionSingle;
    private bool intro;

    private Sentence currSentence;
    private TestQuestion currQuestion;

    private Coroutine loadRoutine;

    private List<TestResult> resultObjects = new List<TestResult>();

    private Dictionary<Word, TestData> testData = new Dictionary<Word, TestData>();

    private Dictionary<Word, List<SentenceData>> sentencesForWord = new Dictionary<Word, List<SentenceData>>();

    /// <summary>
    /// Per-word tally built from answers; ShowResults and ScoreWords read timesTested, timesCorrect
    /// and timesIncorrect.
    /// </summary>
    private class TestData{
        public Word word;
        public int timesTested, timesCorrect, timesIncorrect;
        public int lastSentence;
        public bool noTestableSentences;

        public TestData(Word word){
            this.word = word;
        }
    }

    public void PrepareSentences(){

        testData.Clear();
        sentencesForWord.Clear();

        List<Word> acceptableWords = new List<Word>();
        List<SentenceData> activeSentences = new List<SentenceData>();

        foreach(Word word in LessonScreen.currentWords){

            List<SentenceData> sentencesAvailable = DataManager.GetSentencesContainingWord(word, word.level);

            if(sentencesAvailable.Count > 0){
                
                List<SentenceData> chosenSentences = new List<SentenceData>();

                // First pass takes testable sentences that no earlier word has claimed, so words
                // tend to get distinct sentences.
                chosenSentences.AddRange(sentencesAvailable.Where(s => Controller.currentUser.IsSentenceTestable(s, word.level) && !activeSentences.Contains(s)).Take(3));


                if(chosenSentences.Count() < 3){
                    // Second pass tops up with near-testable sentences, still avoiding ones
                    // claimed by other words.
                    chosenSentences.AddRange(sentencesAvailable.Where(s => Controller.currentUser.IsSentenceNearTestable(s, word.level) && !activeSentences.Contains(s)).Take(3 - chosenSentences.Count));
                }
                

                if(chosenSentences.Count() < 3){
                    // Last pass allows testable sentences already used by other words, excluding
                    // only duplicates within this word's own list.
                    chosenSentences.AddRange(sentencesAvailable.Where(s => Controller.currentUser.IsSentenceTestable(s, word.level) && !chosenSentences.Contains(s)).Take(3 - chosenSentences.Count));
                }

                // Words with no chosen sentence get no entry in sentencesForWord and never appear
                // in the test.
                if(chosenSentences.Count > 0){
                    acceptableWords.Add(word);
                    sentencesForWord.Add(word, chosenSentences);
                    activeSentences.AddRange(chosenSentences.Where(s => !activeSentences.Contains(s)));
                }
            }
        }

        numberOfWords = acceptableWords.Count;

        if(acceptableWords.Count > 0){
            
            // Three rounds: with 4 words there are 12 slots, and round i fills indices 4i to 4i+3
            // from a fresh shuffle.
            int qNum = numberOfWords * 3;

            testOrder = new Word[qNum];
            questionIsSingle = new bool[qNum];

            for(int i = 0; i < 3; i++){

                Util.Shuffle(acceptableWords);

                for(int j = 0; j < numberOfWords; j++){
                    int index = j + (i * numberOfWords);
                    testOrder [index] = acceptableWords [j];
                    questionIsSingle [index] = true;
                }
            }

            // The routine runs on dummy, so it is tied to that object rather than this one; the
            // handle is kept so WaitForLoad can yield on it.
            loadRoutine = dummy.StartCoroutine(LoadRoutine());
        }

    }

    IEnumerator LoadRoutine(){

        // Distinct ids mean a sentence shared by several words is requested once.
        var sentencesToLoad = sentencesForWord.SelectMany(kv => kv.Value).Select(sd => sd.id).Distinct();

        bool finished = false;

        DataManager.LoadSentence(sentencesToLoad, _ => {
            finished = true;
        });

        yield return new WaitUntil(() => finished);
    }

    public void Open(bool open){

        if(open && !testRunning){
            Init();
        }
    }

    private void Init(){

        test.SetActive(false);
        results.SetActive(false);
        firstTimeObj.SetActive(false);
        trialFirstTimeObj.SetActive(false);

        // numberOfWords comes from the last PrepareSentences call, so Init reflects whatever that
        // call selected.
        if(numberOfWords == 0){
            
            noWords.SetActive(true);
            preTest.SetActive(false);

        }else{
            
            noWords.SetActive(false);
            preTest.SetActive(true);
            startButton.SetActive(true);

            loadingObject.SetActive(false);

            group.interactable = true;
        }
    }

    public void ResetSentences(){
        testRunning = false;
    }

    public void StartTest(){
        StartCoroutine(WaitForLoad());
    }

    IEnumerator WaitForLoad(){

        startButton.SetActive(false);
        loadingObject.SetActive(true);

        group.interactable = false;

        // Yielding a Coroutine waits for it to finish, so questions start only after the sentences
        // load.
        yield return loadRoutine;
        loadRoutine = null;

        preTest.SetActive(false);

        test.SetActive(true);
        results.SetActive(false);
        firstTimeObj.SetActive(false);
        trialFirstTimeObj.SetActive(false);
        

        testRunning = true;
        // Starts at -1 because NextQuestion increments before use, making the first question index
        // 0.
        currIndex = -1;

        intro = Controller.currentLesson.lessonLevel == 0;

        NextQuestion();
    }

    private void NextQuestion(){

        // Every question component is hidden so that only the chosen one is visible.
        foreach(TestQuestion question in basicQuestions){
            question.gameObject.SetActive(false);
        }

        foreach(TestQuestion question in singleWordQuestions){
            question.gameObject.SetActive(false);
        }

        foreach(TestQuestion question in multiWordQuestions){
            question.gameObject.SetActive(false);
        }

        currIndex++;

        if(currIndex < testOrder.Length){
            
            progress.UpdateProgress(currIndex + 1, testOrder.Length);

            Word currWord = testOrder [currIndex];

            // The round number picks the sentence: with 4 words, index 9 is round 2, the third
            // sentence; a word with two sentences wraps to its first (2 % 2 = 0).
            int sOffset = currIndex / numberOfWords;

            int sentID = sentencesForWord [currWord][sOffset % sentencesForWord [currWord].Count].id;

            currSentence = DataManager.GetSentence (sentID);
            // Recorded as tested when shown, before any answer is given.
            Controller.currentUser.SentenceTested(currSentence);

            bool isSingleWord = questionIsSingle [currIndex];

            // Requires at least one chunk of the sentence whose word is currWord, since First is
            // used.
            bool englishVersionAvailable = !string.IsNullOrEmpty(currSentence.chunks.Where(c => c.word == currWord).First().english);

            if(isSingleWord){
                
                int nextQuestionType = UnityEngine.Random.Range(0, singleWordQuestions.Length);

                // Avoids repeating a single-word type back to back: with 3 types, a last type of 2
                // and a draw of 2, the choice becomes 0.
                if(lastQuestionSingle && nextQuestionType == lastQuestionType){
                    nextQuestionType = (nextQuestionType + 1) % singleWordQuestions.Length;
                }

                // An English multiple-choice question needs the chunk's English, so without it the
                // choice shifts on by one, wrapping.
                if(singleWordQuestions[nextQuestionType] is MultiChoiceEnglishQuestion
                  && !englishVersionAvailable){
                    nextQuestionType = (nextQuestionType + 1) % singleWordQuestions.Length;
                }

                currQuestion = singleWordQuestions[nextQuestionType];
                lastQuestionType = nextQuestionType;
            }else{
                int nextQuestionType = UnityEngine.Random.Range(0, multiWordQuestions.Length);

                if(!lastQuestionSingle && nextQuestionType == lastQuestionType){
                    nextQuestionType = (nextQuestionType + 1) % multiWordQuestions.Length;
                }

                currQuestion = multiWordQuestions[nextQuestionType];
                lastQuestionType = nextQuestionType;
            }

            lastQuestionSingle = isSingleWord;

            currQuestion.gameObject.SetActive(true);
            currQuestion.Initialise(currSentence, currWord, intro);


            // On a trial user's first lesson, the popup appears at the third question with the
            // number left: 12 slots gives 10.
            if(Controller.verified && Controller.currentUser.isTrialUser && Controller.currentLesson.firstLesson && currIndex == 2){
                firstTimePopup.Open(testOrder.Length - 2);
            }

        }else{
            testRunning = false;
            ShowResults();
        }

    }
    
    /// <summary>
    /// Single-word answer: it tallies the word, reports it by question category and sentence, and
    /// then advances.
    /// </summary>
    public void QuestionResults(Word word, bool questionRight){

        if(!testData.ContainsKey(word))
            testData.Add(word, new TestData(word));
        
        testData[word].timesTested++;

        Controller.currentUser.QuestionAnswered(word, currQuestion.category, questionRight);

        if(questionRight){

            testData[word].timesCorrect++;
            Controller.currentUser.SentenceCorrect(currSentence);
            
            // A correct answer in round 1 (with 4 words, indices 4 to 7) turns the word's next
            // slot, which falls in round 2, into a multi-word question.
            if((currIndex / numberOfWords) == 1){

                SetNextSingle(word, false);

            }

        }else{

            testData[word].timesIncorrect++;
            Controller.currentUser.SentenceIncorrect(currSentence);
        }

        NextQuestion();
    }

    /// <summary>
    /// Multi-word answer: the sentence counts as incorrect when nothing was correct (empty inputs
    /// included), correct when nothing was incorrect, and partial otherwise.
    /// </summary>
    public void QuestionResults(IEnumerable<Word> correct, IEnumerable<Word> incorrect){

        if(correct.Count() == 0){
            Controller.currentUser.SentenceIncorrect(currSentence);
        }else if(incorrect.Count() == 0){
            Controller.currentUser.SentenceCorrect(currSentence);
        }else{
            Controller.currentUser.SentencePartial(currSentence);
        }

        foreach(var word in correct){

            if(!testData.ContainsKey(word))
                testData.Add(word, new TestData(word));

            testData[word].timesTested++;
            testData[word].timesCorrect++;

            Controller.currentUser.QuestionAnswered(word, currQuestion.category, true);

        }

        foreach(var word in incorrect){

            if(!testData.ContainsKey(word))
                testData.Add(word, new TestData(word));

            testData[word].timesTested++;
            testData[word].timesIncorrect++;

            Controller.currentUser.QuestionAnswered(word, currQuestion.category, false);
        }

        NextQuestion();
    }

    /// <summary>
    /// Changes only the first later slot for the word, searching from the slot after the current
    /// one.
    /// </summary>
    private void SetNextSingle(Word word, bool isSingle){

        for(int i = currIndex+1; i < testOrder.Length; i++){
            
            if(testOrder[i] == word){

                questionIsSingle[i] = isSingle;

                break;
            }

        }
    }

    /// <summary>
    /// Counts every remaining slot, the current one included, as correct, using the current
    /// question's category and sentence for each.
    /// </summary>
    public void SkipToEnd(){

        while(currIndex < testOrder.Length){
            
            Word word = testOrder [currIndex];

            if(!testData.ContainsKey(word))
                testData.Add(word, new TestData(word));
            
            testData[word].timesTested++;
            testData[word].timesCorrect++;

            Controller.currentUser.QuestionAnswered(word, currQuestion.category, true);

            Controller.currentUser.SentenceCorrect(currSentence);

            currIndex++;
        }

        testRunning = false;
        ShowResults();

    }

    public void ShowResults(){

        preTest.SetActive(false);
        test.SetActive(false);
        results.SetActive(true);
        firstTimeObj.SetActive(false);
        trialFirstTimeObj.SetActive(false);

        ScoreWords();
        
        // Rows from an earlier run are destroyed before one row is built per tested word, in
        // dictionary enumeration order.
        foreach(TestResult result in resultObjects){
            Destroy(result.gameObject);
        }

        resultObjects.Clear();
        
        foreach(KeyValuePair<Word, TestData> pair in testData){
            
            TestResult result = Instantiate(resultPrefab);
            result.transform.SetParent(resultsParent, false);
            result.gameObject.SetActive(true);

            result.Init(pair.Key, pair.Value.timesCorrect, pair.Value.timesIncorrect);

            resultObjects.Add(result);

        }
    }

    /// <summary>
    /// Only current words that have a tally are scored, so words skipped by PrepareSentences keep
    /// their stats.
    /// </summary>
    private void ScoreWords(){
        
        foreach(Word word in LessonScreen.currentWords){

            if(testData.ContainsKey(word)){
                TestData result = testData[word];

                WordStats.WordRank rank = Controller.currentUser.WordRank(word.id);

                if(rank == WordStats.WordRank.Learned){

                    // Two of three correct gives 0.666…, above 0.66, so score 1; one of three
                    // gives 0.333…, score 0.
                    float percentage = (float)result.timesCorrect / result.timesTested;
                    
                    int score;

                    if(percentage == 1f){
                        score = 2;
                        Debug.Log(word.chinese + ": Perfect");
                    }else if(percentage >= 0.66f){
                        score = 1;
                        Debug.Log(word.chinese + ": Good");
                    }else if(percentage >= 0.33f){
                        score = 0;
                        Debug.Log(word.chinese + ": Average");
                    }else{
                        score = -1;
                        Debug.Log(word.chinese + ": Poor");
                    }

                    Controller.currentUser.AdjustWordRepeatTimer(word, score);

                }else if(rank == WordStats.WordRank.Unlearned){
                    
                    // An unlearned word becomes Learned only when every answer to it was correct,
                    // and the lesson is told through WordLearnt.
                    if(result.timesIncorrect == 0){

                        Debug.Log(word.chinese + ": Learned");
                        Controller.currentUser.SetWordRank(word, WordStats.WordRank.Learned);

                        Controller.currentLesson.WordLearnt();
                    }else{
                        Debug.Log(word.chinese + ": Unlearned");
                    }
                    
                }else{

                    Debug.Log(word.chinese + ": Already Memorised");
                }

            }
        }
    }

    public void EndLesson(){

        // A first lesson swaps the results for one of two first-time panels instead of ending the
        // lesson here.
        if(Controller.currentLesson.firstLesson){
            results.SetActive(false);
            if(Controller.verified && Controller.currentUser.isTrialUser){
                trialFirstTimeObj.SetActive(true);
            }else{
                firstTimeObj.SetActive(true);
            }
			
        }else{
            lesson.EndLesson();
        }
    }

    /// <summary>
    /// Ends the lesson, opens the coupon link in a new tab, then returns to the dashboard.
    /// </summary>
    public void OpenCoupon(){

        lesson.EndLesson();

        WebLink.OpenAddressNewTab (couponLink);
        
        Controller.GoToDashboard ();

    }

    public void RejectCoupon(){
        
        lesson.EndLesson();

        // The survey is offered only to users who have not completed it.
        if(!Controller.currentUser.hasCompletedSurvey){
            survey.OpenSurvey();
        }
    }

    public void OpenResources(){
        WebLink.OpenAddress(resourcesLink);
    }

    public void BackToLearn(){
        Controller.GoToLearn();
    }
}
