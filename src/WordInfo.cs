/*
 * Fills a word detail panel from a Word: the characters as a header, italic pinyin with the
 * English, then nine optional sections. Each section is shown only when its source text is
 * non-empty. Clear hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class WordInfo : MonoBehaviour 
{
    [SerializeField] private GameObject functionObj;
    [SerializeField] private GameObject posObj;
    [SerializeField] private GameObject componentObj;
    [SerializeField] private GameObject compoundObj;
    [SerializeField] private GameObject synonymObj;
    [SerializeField] private GameObject antonymObj;
    [SerializeField] private GameObject similarObj;
    [SerializeField] private GameObject exampleObj;
    [SerializeField] private GameObject notesObj;

    [SerializeField] private Text word;
    [SerializeField] private Text details;
    [SerializeField] private Text function;
    [SerializeField] private Text pos;
    [SerializeField] private Text component;
    [SerializeField] private Text compound;
    [SerializeField] private Text synonym;
    [SerializeField] private Text antonym;
    [SerializeField] private Text similar;
    [SerializeField] private Text example;
    [SerializeField] private Text notes;

    public void Open(Word m) {
        gameObject.SetActive(true);
        word.text = m.chinese;

        // Uses the full english field, while the quiz questions use firstEnglish.
        details.text = "<i>" + m.pinyin + ";</i>  " + m.english;

        // data1 to data8 feed the sections in this order, and each row's visibility follows its
        // own field.
        function.text = m.data1;
        functionObj.SetActive(!string.IsNullOrEmpty(m.data1));

        pos.text = m.data2;
        posObj.SetActive(!string.IsNullOrEmpty(m.data2));

        component.text = m.data3;
        componentObj.SetActive(!string.IsNullOrEmpty(m.data3));

        compound.text = m.data4;
        compoundObj.SetActive(!string.IsNullOrEmpty(m.data4));

        synonym.text = m.data5;
        synonymObj.SetActive(!string.IsNullOrEmpty(m.data5));

        antonym.text = m.data6;
        antonymObj.SetActive(!string.IsNullOrEmpty(m.data6));

        similar.text = m.data7;
        similarObj.SetActive(!string.IsNullOrEmpty(m.data7));

        example.text = m.data8;
        exampleObj.SetActive(!string.IsNullOrEmpty(m.data8));

        // data9 gets a newline only when it has text; for example, "a" and "b" give "a\nb", and an
        // empty data9 gives data10 alone. Visibility is tested on the combined text, so either
        // field shows the notes.
        notes.text = (!string.IsNullOrEmpty(m.data9) ? m.data9 + "\n" : string.Empty) + m.data10;
        notesObj.SetActive(!string.IsNullOrEmpty(notes.text));
    }

    public void Clear() {
        gameObject.SetActive(false);
    }
}
