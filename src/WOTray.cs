/*
 * A drop slot in the answer row. It records itself on the dragged word and colours its underline
 * by the result; targetId is the word id expected in this slot.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WOTray : MonoBehaviour, IDropHandler
{
    [SerializeField]
    private Transform _wordParent;

    public Transform wordParent
    {
        get { return _wordParent; }
    }

    public int targetId { get; private set; }

    public void Init(int targetId)
    {
        this.targetId = targetId;
    }

    /// <summary>
    /// Unity's input module sends the drop before the end-drag event, so WOWord.OnEndDrag already
    /// sees this tray.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        if (WOWord.currentlyDragged != null)
        {
            WOWord.currentlyDragged.SetDropped(this);
        }
    }

    [SerializeField]
    private Color correctCol;

    [SerializeField]
    private Color incorrectCol;

    [SerializeField]
    private Graphic underline;

    public void DisplayResult(bool correct)
    {
        underline.color = correct ? correctCol : incorrectCol;
    }
}
