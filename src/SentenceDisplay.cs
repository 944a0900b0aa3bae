/*
 * Renders one Sentence as a single line of text in Chinese, English or pinyin, with chunks ordered
 * by that language's index. Chunks can be replaced by a blank or wrapped in a rich-text colour
 * tag. Init and Clear reset the hidden and highlighted lists, and every change rebuilds the whole
 * string.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using System.Linq;
 
public class SentenceDisplay : MonoBehaviour {

    public enum SentenceType{
        chinese,
        english,
        pinyin
    }
    
    [SerializeField]
    private Text text;

    [SerializeField]
    private SentenceType type;

    [SerializeField]
    private Color normal, highlight;

    private List<Chunk> hidden;
    private List<Chunk> highlighted;

    private Sentence sentence;

    /// <summary>
    /// For a pure red highlight this yields "&lt;color=#FF0000&gt;", which needs rich text enabled
    /// on the Text component.
    /// </summary>
    private string highlightOpen{
        get{
            return "<color=#" + ColorUtility.ToHtmlStringRGB(highlight) + ">";
        }
    }

    private string highlightClose{
        get{
            return "</color>";
        }
    }

    public void Init(Sentence sentence){
        
        // Clearing first drops blanks and highlights left over from the previous sentence.
        Clear();
        
        this.sentence = sentence;
        
        RefreshText();
    }

    public void HideIndex(Chunk chunk){

        // The lists are only assigned in Clear, which Init also calls, so one of those must run
        // before this.
        hidden.Add(chunk);

        RefreshText();
    }

    public void HighlightIndex(Chunk chunk){

        highlighted.Add(chunk);

        RefreshText();
    }

    public void Clear(){
        if(sentence != null){
            sentence = null;
        }

        hidden = new List<Chunk>();
        highlighted = new List<Chunk>();

        RefreshText();
    }
        
    private void RefreshText(){

        text.color = normal;

        string newText = string.Empty;

        if(sentence != null){
            
            // Chinese and pinyin share chineseIndex ordering; English uses its own englishIndex,
            // since word order differs between the languages.
            IOrderedEnumerable<Chunk> chunks = null;

            switch(type){
                case SentenceType.chinese:
                case SentenceType.pinyin:
                    chunks = sentence.chunks.OrderBy(sc => sc.chineseIndex);
                    break;

                case SentenceType.english:
                    chunks = sentence.chunks.OrderBy(sc => sc.englishIndex);
                    break;
            }
        
            foreach(Chunk chunk in chunks){

                string chunkText = null;

                switch(type){
                    case SentenceType.chinese:
                        chunkText = chunk.chinese;
                        break;

                    case SentenceType.english:
                        chunkText = chunk.english;
                        break;

                    case SentenceType.pinyin:
                        chunkText = chunk.pinyin;
                        break;
                }

                // A null text skips the chunk entirely, highlight included; an empty string still
                // gets highlight tags, and a blank if hidden.
                if(chunkText != null){

                    if(highlighted.Contains(chunk))
                        newText += highlightOpen;

                    if(hidden.Contains(chunk)){
                        // A hidden chunk is blanked even when its text is empty, keeping the gap
                        // visible in the sentence.
                        newText += "____ ";
                    }else if(!string.IsNullOrEmpty(chunkText)){
                        newText += chunkText + " ";
                    }

                    if(highlighted.Contains(chunk))
                        newText += highlightClose;
                }
            }
        }

        text.text = newText;
    }
}
