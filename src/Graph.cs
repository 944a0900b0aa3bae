/*
 * Draws a line chart of two per-day series, revision word counts and words learnt, with one column
 * for each day label and the last column on the current session's day. Refresh fetches past
 * sessions through a callback, keeps those with lessons, then calls Redraw. Redraw gets the arrays
 * and labels from GetArrays, picks a y-axis step rounded up to tens, labels the axes, clears the
 * canvas and calls DrawGraph once for each series. DrawGraph works in canvas coordinates
 * normalised to 0–1. Redraw must not run before Refresh's callback, since GetArrays reads
 * previousSessions.
 */
using System.Collections.Generic;
using System.Linq;
using PrimitiveUI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Graph : MonoBehaviour
{
    private int numDays { get { return daysLabels.Length; } }
    private int numDivisions { get { return divisionLabels.Length; } }

    [SerializeField] private Text[] daysLabels;
    [SerializeField] private Text[] divisionLabels;

    [SerializeField] private PrimitiveCanvas canvas;

    [SerializeField] private Color learntPointCol;
    [SerializeField] private Color learnLineCol;
    [SerializeField] private Color sizePointCol;
    [SerializeField] private Color sizeLineCol;

    [SerializeField] private float learnPointRad;
    [SerializeField] private float learnLineWid;
    [SerializeField] private float sizePointRad;
    [SerializeField] private float sizeLineWid;

    private string[] weekdays = new string[] { "Sun", "Mon", "Tues", "Wed", "Thu", "Fri", "Sat" };
    private List<Session> previousSessions;

    public void Refresh()
    {
        DataManager.PreviousSessions(Controller.currentUser, sessions =>
        {
            // GetArrays sums over s.lessons without a null check, so sessions with null or empty
            // lessons are dropped here.
            previousSessions = sessions.Where(s => s.lessons != null && s.lessons.Count > 0).ToList();
            Redraw();
        });
    }

    private void Redraw()
    {
        // Get data
        string[] labels;
        int[] sizeValues, scoreValues;
        GetArrays(out sizeValues, out scoreValues, out labels);

        // Set day of week labels
        for (int i = 0; i < numDays; i++)
        {
            daysLabels[i].text = labels[i];
        }

        // Find the value of the largest division
        int maxValue = Mathf.Max(Mathf.Max(sizeValues), Mathf.Max(scoreValues), numDivisions * 10);

        // Determine value of each division
        float miniDivVal = (float)maxValue / numDivisions;
        // The numDivisions * 10 floor keeps divVal at least 10, so maxHeight is never zero.
        // Example with 5 divisions and a peak of 137: maxValue 137, miniDivVal 27.4, divVal 30,
        // axis labels 30 to 150, maxHeight 180.
        int divVal = Mathf.CeilToInt(miniDivVal / 10) * 10;

        // Find max height - one step above top division to prevent clipping
        int maxHeight = (numDivisions + 1) * divVal;

        // Set y-axis labels
        for (int i = 0; i < numDivisions; i++)
        {
            // Labels start at one step, not zero, and the top label sits one step below maxHeight.
            divisionLabels[i].text = (divVal * (i + 1)).ToString();
        }

        // The canvas is cleared once, so both series share it; scores are drawn second, on top of
        // sizes.
        canvas.Clear();

        // Draw graph for sizes then scores
        DrawGraph(sizeValues, maxHeight, sizePointRad, sizeLineWid, sizePointCol, sizeLineCol);
        DrawGraph(scoreValues, maxHeight, learnPointRad, learnLineWid, learntPointCol, learnLineCol);
    }

    /// <summary>
    /// Index numDays - 1 is the current session's day and index 0 is numDays - 1 days before it.
    /// With no current session, all three arrays are returned with their default zeros and null
    /// labels.
    /// </summary>
    private void GetArrays(out int[] sizes, out int[] words, out string[] labels)
    {
        sizes = new int[numDays];
        words = new int[numDays];
        labels = new string[numDays];

        Session current = null;
        int weekday = 0;

        current = Controller.currentSession;
        if (current == null) return;

        // This is the weekday of the first column. The extra + 7 and % 7 keep the result
        // non-negative, because C# % can return a negative value. Example: a Tuesday (2) with 7
        // days gives (2 - 6) % 7 = -4, then 3, so the labels run from Wed to Tues.
        weekday = ((((int)current.startTime.DayOfWeek - (numDays - 1)) % 7) + 7) % 7;

        for (int i = 0; i < numDays; i++)
        {
            // Each column's date is found by stepping back from the current session's start, and
            // sessions are matched to it by DayOfYear.
            var day = current.startTime.AddDays(i - (numDays - 1)).DayOfYear;
            // Find sum of size of previous sessions on this day, plus any new words
            int size = previousSessions
                .Where(s => s.startTime.DayOfYear == day)
                .Select(s => s.lessons.Select(l => l.revisionWordCount).Aggregate(0, (a, b) => a + b))
                .Aggregate(0, (a, b) => a + b);
            sizes[i] = size;

            int score = previousSessions
                .Where(s => s.startTime.DayOfYear == day)
                .Select(s => s.lessons.Select(l => l.wordsLearnt).Aggregate(0, (a, b) => a + b))
                .Aggregate(0, (a, b) => a + b);
            words[i] = score;

            labels[i] = weekdays[(weekday + i) % 7];

        }

        // The unseeded Aggregate throws on an empty sequence, so the Count > 0 check is needed
        // before adding the current session's totals to the last column.
        if (current.lessons != null && current.lessons.Count > 0)
        {
            sizes[numDays - 1] += current.lessons.Select(l => l.revisionWordCount).Aggregate((a, b) => a + b);
            words[numDays - 1] += current.lessons.Select(l => l.wordsLearnt).Aggregate((a, b) => a + b);
        }
    }

    /// <summary>
    /// All positions are fractions of the canvas, and horScale and verScale convert pixel sizes
    /// into those fractions.
    /// </summary>
    private void DrawGraph(int[] values, int max, float pointRad, float lineWid, Color pointCol, Color lineCol)
    {
        // Get point radius in local scale
        float horScale = 1f / canvas.rectTransform.rect.width;
        float verScale = 1f / canvas.rectTransform.rect.height;
        // The stroke width is lineWid pixels turned into a fraction of the canvas width, then
        // halved.
        StrokeStyle lineStyle = new StrokeStyle(lineCol, lineWid * horScale * 0.5f, StrokeScaleMode.Relative);

        // Find total widths
        float miniWidth = 1f / values.Length;

        // The x and y radii are scaled apart, so a point stays round on a canvas that isn't
        // square.
        Vector2 pointScale = new Vector2(horScale * pointRad, verScale * pointRad);

        // Convert amounts to canvas values
        var ratios = new float[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            // Example: a value of 90 with max 180 is drawn at half the canvas height.
            ratios[i] = (float)values[i] / max;
        }

        // Draw lines
        for (int i = 0; i < ratios.Length - 1; i++)
        {
            // Each value sits in the centre of its slot. With 7 values, miniWidth is about 0.143
            // and the first point is at about 0.071.
            var aPos = (i + 0.5f) * miniWidth;
            var bPos = aPos + miniWidth;
            var aAmt = ratios[i];
            var bAmt = ratios[i + 1];

            canvas.DrawLine(new Vector2(aPos, aAmt), new Vector2(bPos, bAmt), lineStyle);
        }

        // Draw points
        for (int i = 0; i < ratios.Length; i++)
        {
            canvas.DrawEllipse(new Vector2((i + 0.5f) * miniWidth, ratios[i]), pointScale, pointCol);
        }
    }
}
