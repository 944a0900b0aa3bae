/*
 * Shows the current user's seen and learned word counts against the total word count, as text and
 * as two bar fills.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
    [SerializeField] private Text learningText;
    [SerializeField] private Text learnedText;
    [SerializeField] private Text totalTextA;
    [SerializeField] private Text totalTextB;

    [SerializeField] private Image learningBar;
    [SerializeField] private Image learnedBar;

    public void Refresh()
    {
        int learning = Controller.currentUser.WordsSeen();
        int learned = Controller.currentUser.WordsLearned();
        int mastered = Controller.currentUser.WordsMemorised();
        int total = DataManager.TotalWords();

        learningText.text = learning.ToString();
        learnedText.text = learned.ToString();
        totalTextA.text = total.ToString();
        totalTextB.text = total.ToString();

        // Fills are fractions from 0 to 1; for example, 30 of 120 words gives 0.25.
        learningBar.fillAmount = (float)learning / total;
        learnedBar.fillAmount = (float)learned / total;
    }
}
