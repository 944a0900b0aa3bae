using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Rectangle selection on the card grid (the object this sits on, whose children are the cards).
/// A left-button drag over the grid draws a box from the press point to the pointer and selects
/// the cards the box covers. A press clears the selection first unless Ctrl is held; with Ctrl the
/// cards selected before the press stay selected.
/// </summary>
public class RectSelect : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {
	[SerializeField] private LessonScreen lesson;
	[SerializeField] private RectTransform box;

	/// <summary>
	/// Switched off by LessonScreen while the cards shuffle.
	/// </summary>
	public bool interactable = true;

	const PointerEventData.InputButton mouse = PointerEventData.InputButton.Left;
	bool selecting;
	Vector2 start;
	List<Card> kept = new List<Card>();

	void Awake() {
		box.gameObject.SetActive(false);
	}

	public void OnPointerDown(PointerEventData eventData) {
		if (eventData.button != mouse || !interactable) { return; }
		if (!Input.GetKey(KeyCode.LeftControl) && !Input.GetKey(KeyCode.RightControl)) {
			lesson.ClearSelection();
		}
	}

	public void OnBeginDrag(PointerEventData eventData) {
		if (eventData.button != mouse || !interactable) { return; }
		selecting = true;
		start = eventData.pressPosition;
		kept = new List<Card>(LessonScreen.selectedCards);
		box.gameObject.SetActive(true);
		OnDrag(eventData);
	}

	public void OnDrag(PointerEventData eventData) {
		if (eventData.button != mouse || !selecting || !interactable) { return; }
		Vector2 end = eventData.position;
		Vector2 min = new Vector2(Mathf.Min(start.x, end.x), Mathf.Min(start.y, end.y));
		Vector2 max = new Vector2(Mathf.Max(start.x, end.x), Mathf.Max(start.y, end.y));
		box.position = (min + max) / 2f;
		box.sizeDelta = max - min;

		foreach (Card card in transform.Cast<Transform>().Select(t => t.GetComponent<Card>()).Where(c => c != null)) {
			// The card's rectangle in the same space as the pointer: its position plus its rect
			// around the pivot.
			Rect r = card.GetComponent<RectTransform>().rect;
			Vector2 p = card.transform.position;
			bool covered = p.x + r.xMin <= max.x && p.x + r.xMax >= min.x && p.y + r.yMin <= max.y && p.y + r.yMax >= min.y;
			if (covered) {
				lesson.AddToSelection(card);
			} else if (!kept.Contains(card)) {
				lesson.RemoveFromSelection(card);
			}
		}
	}

	public void OnEndDrag(PointerEventData eventData) {
		if (eventData.button != mouse || !selecting) { return; }
		selecting = false;
		box.gameObject.SetActive(false);
	}
}
