using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A selectable that can be dragged with the left button and dropped among its parent's children
/// to reorder them, unless a drop handler catches it by setting dropped.
/// </summary>
public abstract class Reorderable : Selectable, IBeginDragHandler, IDragHandler, IEndDragHandler {
	public static Reorderable draggedObj;
	/// <summary>
	/// Cleared when a drag begins; a drop handler that keeps the dragged object sets it, so the end
	/// of the drag leaves the object where the handler put it.
	/// </summary>
	public static bool dropped;

	const PointerEventData.InputButton mouse = PointerEventData.InputButton.Left;
	Transform home;

	protected abstract void OnBeginDrag();
	protected abstract void OnDrag();
	protected abstract void OnEndDrag();

	public void OnBeginDrag(PointerEventData eventData) {
		if (eventData.button != mouse || !IsInteractable()) { return; }
		draggedObj = this;
		dropped = false;
		// The object is lifted to the top of the hierarchy, last, so it draws above everything while
		// it follows the pointer and its old parent closes the gap.
		home = transform.parent;
		Transform top = transform;
		while (top.parent != null) {
			top = top.parent;
		}
		transform.SetParent(top, true);
		transform.SetAsLastSibling();
		OnBeginDrag();
	}

	public void OnDrag(PointerEventData eventData) {
		if (eventData.button != mouse || draggedObj != this) { return; }
		transform.position = eventData.position;
		OnDrag();
	}

	public void OnEndDrag(PointerEventData eventData) {
		if (eventData.button != mouse || draggedObj != this) { return; }
		if (!dropped) {
			int index = IndexUnder(eventData.position);
			transform.SetParent(home, false);
			transform.SetSiblingIndex(index);
		}
		OnEndDrag();
		draggedObj = null;
	}

	/// <summary>
	/// The place among home's active children nearest the pointer: before that child, or after it
	/// when the pointer is to its right. With no active child the object goes last.
	/// </summary>
	int IndexUnder(Vector2 point) {
		Transform nearest = null;
		float best = float.MaxValue;
		foreach (Transform child in home) {
			float d = ((Vector2)child.position - point).magnitude;
			if (child.gameObject.activeSelf && d < best) {
				nearest = child;
				best = d;
			}
		}
		if (nearest == null) {
			return home.childCount;
		}
		return nearest.GetSiblingIndex() + (point.x > nearest.position.x ? 1 : 0);
	}
}
