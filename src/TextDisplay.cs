/*
 * Shows a text value with an optional underline; Init resets both to the normal colour with the
 * underline hidden.
 */
using UnityEngine;
using UnityEngine.UI;



public class TextDisplay : MonoBehaviour {

    [SerializeField]
    private Text text;

    [SerializeField]
    private Image underline;

    [SerializeField]
    private Color normal, highlighted;

    public void Init(string value){
        
        text.text = value;
        text.color = normal;
        underline.color = normal;
        underline.gameObject.SetActive(false);
    }
    
    public void Underline(bool on){
        underline.gameObject.SetActive(on);
    }

    public void Highlight(bool on){
        text.color = on ? highlighted : normal;
        underline.color = on ? highlighted : normal;
    }

    public void Hide(bool on){
        // The argument is applied directly as the text object's active state.
        text.gameObject.SetActive(on);
    }
}
