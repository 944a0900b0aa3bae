/*
 * Shows a sentence's pinyin as one rich-text line, where single chunks can be blanked or
 * highlighted. Init stores each chunk's pinyin in parallel arrays alongside hidden and highlighted
 * flags. HideIndex, HighlightIndex and Clear change those arrays, and every change rebuilds the
 * whole string.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PinyinSentenceDisplay : MonoBehaviour
{

	[SerializeField]
	private Text text;
	[SerializeField]
	private Color normal;
	[SerializeField]
	private Color highlight;

	private string[] displayText;
	private bool[] hidden;
	private bool[] highlighted;

	private string highlightOpen
	{
		get {
			// Builds a rich-text colour tag from the highlight colour's RGB hex.
			return "<color=#" + ColorUtility.ToHtmlStringRGB(highlight) + ">";
		}
	}

	private string highlightClose
	{
		get {
			return "</color>";
		}
	}

	public void Init (Sentence sentence)
	{
		Clear ();
		displayText = new string[sentence.chunks.Count ()];
		hidden = new bool[sentence.chunks.Count ()];
		highlighted = new bool[sentence.chunks.Count ()];
		int i = 0;
		foreach (Chunk c in sentence.chunks) {
			// Chunks with no pinyin stay null and are skipped when the text is built.
			if (c.pinyin != null) {
				displayText [i] = c.pinyin;
			} else {
				displayText [i] = null;
			}
			i++;
		}
		RefreshText ();
	}

	public void HideIndex (int index)
	{
		// Requires Init first. After Clear the arrays are null, and an index outside the chunk
		// count throws.
		hidden [index] = true;
		RefreshText ();
	}

	public void HighlightIndex (int index)
	{
		highlighted [index] = true;
		RefreshText ();
	}

	public void Clear ()
	{
		if (displayText != null) {
			displayText = null;
			highlighted = null;
			hidden = null;
		}
		RefreshText ();
	}


	private void RefreshText ()
	{
		text.color = normal;
		string txt = string.Empty;
		if (displayText != null) {
			for (int i = 0; i < displayText.Length; i++) {
				if (displayText [i] != null) {
					// A hidden chunk can still be highlighted, which shows a coloured blank.
					if (highlighted [i]) {
						txt += highlightOpen;
					}
					if (hidden [i]) {
						// The blank keeps the chunk's place in the line. Each piece ends with a
						// space, so the text has a trailing space.
						txt += "____ ";
					} else {
						txt += displayText [i] + " ";
					}
					if (highlighted [i]) {
						txt += highlightClose;
					}
				}
			}
		}
		text.text = txt;
	}
}
