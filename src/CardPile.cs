/*
 * Holds the cards chosen for a quiz as children of pileParent, making each added card
 * non-interactable and showing the count in a label that hides when the pile is empty. Dragging on
 * the pile sends its top card back to the grid and forwards the drag events to that card, so the
 * user pulls the card out and drags it like any other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CardPile : CardCatcher, IBeginDragHandler, IDragHandler, IEndDragHandler {
	[SerializeField] private GameObject countObject;
	[SerializeField] private Text countText;
	[SerializeField] private Button goToQuiz;
	[SerializeField] private Transform pileParent;
	[SerializeField] private LessonScreen lesson;

	/// <summary>
	/// Rebuilt from the children on every access, so order is sibling order and the last child is
	/// the most recently added.
	/// </summary>
	public IEnumerable<Card> pile { get { return pileParent.Cast<Transform>().Select(t => t.GetComponent<Card>()).Where(c => c != null); } }

	public void AddToQuiz() {
		List<Card> newCards = LessonScreen.selectedCards;
		if(newCards != null) {
			foreach (Card card in newCards) {
				AddToPile(card);
			}
			lesson.ClearSelection();
		}
	}

	protected override void Drop(IEnumerable<Card> cards) {
		foreach (Card card in cards) {
			AddToPile(card);
		}
	}

	public void AddToPile(Card card) {
		// A card already in the pile is not added again, but the label is still refreshed.
		if (!pile.Contains(card)) {
			card.interactable = false;
			card.transform.SetParent(pileParent, false);
		}
		UpdateLabel();
	}
	public void Clear() {
		// ToList takes a fixed list first, so the loop does not read the live child query while
		// cards are returned.
		foreach (Card card in pile.ToList()) {
			lesson.ReturnCardToGrid(card);
		}
		UpdateLabel();
	}

	void UpdateLabel() {
		countObject.SetActive(pile.Count() > 0);
		countText.text = pile.Count().ToString();
	}

	const PointerEventData.InputButton mouse = PointerEventData.InputButton.Left;
	bool dragging;
	Card dragged;

	public void OnBeginDrag(PointerEventData eventData) {
		// Only the left button drags; other buttons return before touching state.
		if(eventData.button != mouse) { return; }
		if (pile.Count() > 0) {
			dragged = pile.Last();
			lesson.ReturnCardToGrid(dragged);
			dragged.OnBeginDrag(eventData);
			dragging = true;
			UpdateLabel();
		}
	}

	public void OnDrag(PointerEventData eventData) {
		if (eventData.button != mouse) { return; }
		if (dragging) {
			dragged.OnDrag(eventData);
		}
	}

	public void OnEndDrag(PointerEventData eventData) {
		if (eventData.button != mouse) { return; }
		if (dragging) {
			dragged.OnEndDrag(eventData);
			dragging = false;
			dragged = null;
		}
	}
}
