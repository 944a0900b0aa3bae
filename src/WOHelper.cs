/*
 * Fills a serialized Text with the string passed to Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class WOHelper : MonoBehaviour
{
    [SerializeField]
	private Text text;

	public void Init(string text)
	{
		this.text.text = text;
	}
}
