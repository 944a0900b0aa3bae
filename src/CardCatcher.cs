/*
 * Base for drop targets: when a dragged Card is dropped here it sets Reorderable.dropped, which
 * the card's OnEndDrag reads, and hands the subclass either every selected card or just that one
 * card. Drops of anything else are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class CardCatcher : MonoBehaviour, IDropHandler {
	protected abstract void Drop(IEnumerable<Card> cards);
	public void OnDrop(PointerEventData eventData) {
		if(Reorderable.draggedObj != null && Reorderable.draggedObj is Card) {
			Reorderable.dropped = true;
			Card card = Reorderable.draggedObj as Card;
			if (card.isSelected) {
				Drop(LessonScreen.selectedCards);
			} else {
				Drop(Util.Enumerate(card));
			}
		} else {
			return;
		}
	}
}
