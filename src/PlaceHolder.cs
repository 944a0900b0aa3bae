/*
 * Keeps this object visible only while the entered text is null or empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlaceHolder : MonoBehaviour
{

    public void OnTextEnter(string text)
    {
        gameObject.SetActive(string.IsNullOrEmpty(text));
    }
}
