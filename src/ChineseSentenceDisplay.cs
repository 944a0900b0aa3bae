/*
 * Renders a sentence's Chinese chunks as one line of space-separated words in a UI Text. Init
 * builds three parallel arrays with one slot per chunk. HideIndex and HighlightIndex set flags in
 * those arrays, and every public call rebuilds the whole string through RefreshText, so the Text
 * always matches the current flags. HideIndex and HighlightIndex index arrays that exist only
 * after Init, because Clear sets them to null.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class ChineseSentenceDisplay : MonoBehaviour
{
    [SerializeField] private Text text;
    [SerializeField] private Color normal;
    [SerializeField] private Color highlight;

    /// <summary>
    /// Index i in these arrays is chunk i. A null displayText entry means the chunk has no Chinese
    /// text, and RefreshText skips it, so hiding or highlighting that index changes nothing on
    /// screen.
    /// </summary>
    private string[] displayText;
    private bool[] hidden;
    private bool[] highlighted;

    /// <summary>
    /// Uses only the RGB part of the highlight color, with alpha dropped; for example, pure red
    /// gives "&lt;color=#FF0000&gt;".
    /// </summary>
    private string highlightOpen {
        get {
            return "<color=#" + ColorUtility.ToHtmlStringRGB(highlight) + ">";
        }
    }

    private string highlightClose {
        get {
            return "</color>";
        }
    }

    public void Init(Sentence sentence) {
        // Clear runs first so that a shorter sentence never keeps flags from the previous one.
        Clear();
        displayText = new string[sentence.chunks.Count()];
        hidden = new bool[sentence.chunks.Count()];
        highlighted = new bool[sentence.chunks.Count()];
        var i = 0;
        foreach (Chunk c in sentence.chunks) {
            if (c.chinese != null) {
                displayText[i] = c.chinese;
            }
            else {
                displayText[i] = null;
            }
            i++;
        }
        RefreshText();
    }

    public void HideIndex(int index) {
        hidden[index] = true;
        RefreshText();
    }

    public void HighlightIndex(int index) {
        highlighted[index] = true;
        RefreshText();
    }

    public void Clear() {
        if(displayText != null) {
            displayText = null;
            highlighted = null;
            hidden = null;
        }
        RefreshText();
    }

    /// <summary>
    /// Each shown chunk adds a trailing space, so non-empty output ends with a space. A hidden
    /// chunk becomes "____ ", and if it is also highlighted the blank sits inside the color tags.
    /// With no arrays, the Text is set to an empty string.
    /// </summary>
    private void RefreshText() {
        text.color = normal;
        var t = string.Empty;
        if (displayText != null) {
            for (int i = 0; i < displayText.Length; i++) {
                if (displayText[i] != null) {
                    if (highlighted[i]) {
                        t += highlightOpen;
                    }
                    if (hidden[i]) {
                        t += "____ ";
                    }
                    else {
                        t += displayText[i] + " ";
                    }

                    if (highlighted[i]) {
                        t += highlightClose;
                    }
                }
                
            }
        }
        text.text = t;
    }
}
