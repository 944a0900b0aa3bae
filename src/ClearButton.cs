/*
 * Shows this object only while the given text is non-empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClearButton : MonoBehaviour
{
	public void OnTextChange(string value)
    {
        gameObject.SetActive(!string.IsNullOrEmpty(value));
    }
}
