/*
 * Passes the input field's text to AudioStreamer.TestKey, but only when it is non-empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioConnectionTest : MonoBehaviour {

    [SerializeField]
    InputField inputField;

    public void Check()
    {
        if (!string.IsNullOrEmpty(inputField.text))
        {
            AudioStreamer.TestKey(inputField.text);
        }
    }
}
