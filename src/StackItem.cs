/*
 * Exposes a stack entry's text and its RectTransform, which is looked up on each access.
 */
using UnityEngine;
using UnityEngine.UI;

public class StackItem : MonoBehaviour
{
    [SerializeField]
    public Text text;

    public RectTransform rectTransform => GetComponent<RectTransform>();
}
