/*
 * A draggable, clickable word tile for the ordering exercise. Dragging with the left button lifts
 * the tile onto floatingParent and lets it follow the pointer. On release, a tray under the
 * pointer registers itself through the static currentlyDragged, and OnEndDrag passes that tray, or
 * null, to WordOrdering. Clicks are also passed to WordOrdering, and DisplayResult recolours the
 * tile after grading.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WOWord : Selectable, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
    [SerializeField]
    private Text text;

    [SerializeField]
    private Transform floatingParent;

    [SerializeField]
    private CanvasGroup group;

    [SerializeField]
    private Image background;

    [SerializeField]
    private Image trim;

    /// <summary>
    /// Shared by all tiles and set only while a drag lasts, so that trays know which word was
    /// dropped on them.
    /// </summary>
    public static WOWord currentlyDragged { get; private set; }

    private WOTray dropTray;

    private bool isBeingDragged;

    [SerializeField]
    private WordOrdering ordering;

    public int wordId { get; private set; }

    public void Init(string text, int wordId)
    {
        this.text.text = text;
        this.wordId = wordId;

        dropTray = null;
        isBeingDragged = false;

        trim.gameObject.SetActive(false);

        interactable = true;
    }

    public void SetDropped(WOTray tray)
    {
        dropTray = tray;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left) return;
        
        // IsInteractable turns false once ConfirmAnswers switches interactable off, and from then
        // on no drag can start.
        if (IsInteractable())
        {
            isBeingDragged = true;
            // Reset so that a release outside any tray reports null and sends the word back to the
            // unordered area.
            dropTray = null;
            currentlyDragged = this;

            // Stops the tile from blocking raycasts, so the tray under the pointer receives OnDrop
            // instead of the tile itself.
            group.interactable = false;
            group.blocksRaycasts = false;

            transform.SetParent(floatingParent, false);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left) return;

        if (isBeingDragged)
        {
            transform.position = eventData.position;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left) return;

        if (isBeingDragged)
        {
            isBeingDragged = false;
            currentlyDragged = null;

            group.interactable = true;
            group.blocksRaycasts = true;

            ordering.WordDropped(this, dropTray);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left) return;

        ordering.WordClicked(this);
    }

    [SerializeField]
    private Color correctCol;

    [SerializeField]
    private Color incorrectCol;

    public void DisplayResult(bool correct)
    {
        background.color = correct ? correctCol : incorrectCol;
        trim.color = correct ? correctCol : incorrectCol;
        text.color = Color.white;
    }
}
