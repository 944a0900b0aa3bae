/*
 * Edits a serialized InputField from on-screen key buttons. A key appends characters, backspace
 * deletes the last one, and a tone key applies a tone to the last letter through
 * PinyinComparer.AddTone. After each change a coroutine reactivates the field and puts the caret
 * back at the end, so typing continues where it left off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PinyinKeyboard : MonoBehaviour
{
	[SerializeField]
	private EventSystem events;

    [SerializeField]
    private InputField inputField;

    [SerializeField]
    private GameObject toneWarning;

    public void Backspace()
    {
        if (inputField != null)
        {
            string newText = inputField.text;

            if (newText.Length > 0)
            {
                newText = newText.Substring(0, newText.Length - 1);
            }

            inputField.text = newText;

            ReactivateInputField();
        }
    }

    public void KeyPressed(string value)
    {
        if (inputField != null)
        {
            string newText = inputField.text;
            newText += value;

            inputField.text = newText;

            ReactivateInputField();
        }
    }

    /// <summary>
    /// Only the last character gets a tone, and empty text does nothing. An invalid result shows
    /// toneWarning, and the field is rewritten only when AddTone returned a different character.
    /// </summary>
    public void TonePressed(int value)
    {
        if (inputField != null)
        {
            string text = inputField.text;
            if (string.IsNullOrEmpty(text)) return;

            bool invalid;
            char last = text[text.Length - 1];

            char result = PinyinComparer.AddTone(last, value, out invalid);

            if (invalid)
            {
                toneWarning.SetActive(true);
            }

            if (result != last)
            {
                text = text.Substring(0, text.Length - 1) + result;

                inputField.text = text;

                ReactivateInputField();
            }
        }
    }

    private void ReactivateInputField()
    {
        if (inputField != null)
        {
            StartCoroutine(ActivateInputFieldWithoutSelection(inputField));
        }
    }

    private IEnumerator ActivateInputFieldWithoutSelection(InputField inputField)
    {
        inputField.ActivateInputField();
        // Waits for the activation to take effect this frame. Then, if the field is still the
        // selected object, it moves the caret to the end without selecting text.
        yield return new WaitForEndOfFrame();
        if (EventSystem.current.currentSelectedGameObject == inputField.gameObject)
        {
            // move the text caret back to end
            inputField.MoveTextEnd(false);
        }
    }
}
