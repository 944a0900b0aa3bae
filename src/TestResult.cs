/*
 * Fills one result row for a word: its label, counts and a coloured percentage, or a not-tested
 * marker when there were no answers.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestResult : MonoBehaviour {

    [SerializeField]
    private Text word, timesTested, correct, incorrect, percentage, notTested;

    [SerializeField]
    private Color good, bad;

    public void Init(Word word, int numCorrect, int numIncorrect){
        
        string wordString = word.chinese + ": " + word.firstEnglish;

        // Caps the label at 25 characters: a 30-character label is cut to its first 22 plus "..."
        // to make 25.
        if(wordString.Length > 25)
            wordString = wordString.Substring(0, 22) + "...";

        this.word.text = wordString;

        // A zero total shows only the not-tested marker, which also avoids dividing by zero below.
        if(numCorrect + numIncorrect == 0){
            notTested.gameObject.SetActive(true);
            timesTested.gameObject.SetActive(false);
            correct.gameObject.SetActive(false);
            incorrect.gameObject.SetActive(false);
            percentage.gameObject.SetActive(false);
        }else{
            notTested.gameObject.SetActive(false);
            timesTested.gameObject.SetActive(true);
            correct.gameObject.SetActive(true);
            incorrect.gameObject.SetActive(true);
            percentage.gameObject.SetActive(true);

            timesTested.text = (numCorrect + numIncorrect).ToString();
            correct.text = numCorrect.ToString();
            incorrect.text = numIncorrect.ToString();

            float scorePerc = (float)numCorrect / (numCorrect + numIncorrect);

            // The cast truncates: 2 of 3 correct is 0.666…, shown as 66%.
            int percInt = (int)(scorePerc * 100);

            percentage.text = percInt.ToString() + "%";

            // The colour runs from bad at 0% to good at 100%, with 50% halfway between them.
            Color percColor = Color.Lerp (bad, good, scorePerc);

            percentage.color = percColor;
        }
    }
}
