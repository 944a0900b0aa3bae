/*
 * Shows a count and a total as labels and fills a bar by their ratio; for example, 3 of 10 gives
 * 0.3.
 */
using UnityEngine;
using UnityEngine.UI;

public class Progress : MonoBehaviour
{
    [SerializeField] private Image barImage;
    [SerializeField] private Text countLabel;
    [SerializeField] private Text totalLabel;

    public void UpdateProgress(int count, int total) {
        countLabel.text = count.ToString();
        totalLabel.text = total.ToString();

        var r = (float)count / total;

        barImage.fillAmount = r;
    }
}
