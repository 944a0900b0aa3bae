using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets the scrollbar from how many rows of cards the lesson screen holds, so it only scrolls when
/// the rows overflow the visible area.
/// </summary>
public class ScrollController : MonoBehaviour
{
    [SerializeField] private LessonScreen lesson;
    [SerializeField] private Scrollbar bar;
    [SerializeField] private int cardsPerRow = 4;
    [SerializeField] private int maxRows = 5;
    

    /// <summary>
    /// Any value of 0 or more overrides the lesson's card count, so the bar can be tested with a
    /// fixed number.
    /// </summary>
    [SerializeField] private int dummy = -1;

    public void Update()
    {
        // Check number of cards
        var n = lesson.numCards;

        if(dummy > -1) {
            n = dummy;
        }

        // Calculate number of rows
        var i = n / cardsPerRow;
        // Rounds up so a partly filled row counts; 9 cards at 4 per row gives 3 rows.
        if (n % cardsPerRow > 0) i++;

        // Check if too many rows
        if (i > maxRows) {
            // Enable scroll bar
            bar.interactable = true;

            // Calculate number of steps
            bar.numberOfSteps = i - maxRows + 1;
        }
        else {
            // Disable scroll bar
            bar.interactable = false;
        }
    }
}
