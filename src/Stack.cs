/*
 * Draws a row of overlapping items that grow from bottomScale to topScale of this rect, moving
 * rightward. Only the last, largest item shows text. Refresh destroys the current items and builds
 * new ones, and Start builds initialNum items with initialText. A click anywhere on the stack
 * raises onClick.
 */
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class Stack : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private StackItem stackPrefab;

    private List<StackItem> items = new List<StackItem>();

    [SerializeField]
    private float topScale = 0.6f;
    [SerializeField]
    private float bottomScale = 0.4f;

    [SerializeField]
    private int initialNum = 4;
    [SerializeField]
    private string initialText = "Test";

    [SerializeField]
    UnityEvent _onClick = new UnityEvent();

    public UnityEvent onClick => _onClick;

    private float width => rectTransform.rect.width;
    private float height => rectTransform.rect.height;

    /// <summary>
    /// Item sizes scale linearly from the bottom size for the first item to the top size for the
    /// last.
    /// </summary>
    private float topHeight => height * topScale;
    private float topWidth => width * topScale;

    private float bottomHeight => height * bottomScale;
    private float bottomWidth => width * bottomScale;

    private Vector2 topDelta => new Vector2(topWidth, topHeight);
    private Vector2 bottomDelta => new Vector2(bottomWidth, bottomHeight);

    private RectTransform rectTransform => transform as RectTransform;

    private void Start()
    {
        rectTransform.sizeDelta = new Vector2(width, height);

        Refresh(initialNum, initialText);
    }

    public void Refresh(int numItems, string visibleText)
    {
        foreach (StackItem stackItem in items)
        {
            // Destroy takes effect at the end of the frame; the list is cleared now so it only
            // tracks the new items.
            Destroy(stackItem.gameObject);
        }

        items.Clear();

        float minMod = 0;
        // x offsets run from 0 to the width left over beside the top item.
        float maxMod = width - topWidth;

        // A single item fills the whole rect and shows the text, which also avoids dividing by
        // numItems - 1 = 0 below.
        if(numItems == 1)
        {
            StackItem newItem = Instantiate(stackPrefab);
            items.Add(newItem);

            newItem.transform.SetParent(transform, false);
            newItem.gameObject.SetActive(true);

            newItem.rectTransform.sizeDelta = new Vector2(width, height);
            newItem.text.text = visibleText;
        }
        else
        {
            // A count of zero or less leaves the stack empty.
            for (int i = 0; i < numItems; i++)
            {
                StackItem newItem = Instantiate(stackPrefab);
                items.Add(newItem);

                newItem.transform.SetParent(transform, false);
                newItem.gameObject.SetActive(true);

                if (i == numItems - 1)
                {
                    newItem.text.text = visibleText;
                }

                // With 4 items, mod is 0, 1/3, 2/3 and 1; for a 300×100 rect with scales 0.4 and
                // 0.6, sizes go from 120×40 to 180×60 and x from 0 to 120.
                float mod = i / (float)(numItems - 1);

                newItem.rectTransform.sizeDelta = Vector2.Lerp(bottomDelta, topDelta, mod);
                newItem.rectTransform.anchoredPosition = new Vector2(Mathf.Lerp(minMod, maxMod, mod), 0);
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        onClick.Invoke();
    }

}
