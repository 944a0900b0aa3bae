// Stand-in for UI Extensions' UnityEngine.UI.Extensions.HorizontalScrollSnap (pages are the children of its transform).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
	public class HorizontalScrollSnap : MonoBehaviour, IDragHandler, IEndDragHandler
	{
		public class SelectionPageChangedEvent : UnityEvent<int> { }

		public SelectionPageChangedEvent OnSelectionPageChangedEvent = new SelectionPageChangedEvent();

		public int CurrentPage { get; private set; }

		/// <summary>Lays the page out after the pages before it, one page's width further on.</summary>
		public void AddChild(GameObject page)
		{
			int index = transform.childCount;
			page.transform.SetParent(transform, false);
			page.transform.localPosition = new Vector3(index * ((RectTransform)page.transform).rect.width, 0, 0);
		}

		public void RemoveAllChildren(out GameObject[] childrenRemoved)
		{
			childrenRemoved = new GameObject[transform.childCount];
			for (int i = 0; i < childrenRemoved.Length; i++)
			{
				childrenRemoved[i] = transform.GetChild(i).gameObject;
			}
			foreach (var child in childrenRemoved)
			{
				child.transform.SetParent(null);
			}
			CurrentPage = 0;
		}

		/// <summary>Snaps to the page and reports it; a page that does not exist is ignored.</summary>
		public void GoToScreen(int screenIndex)
		{
			if (screenIndex < 0 || screenIndex >= transform.childCount)
			{
				return;
			}
			CurrentPage = screenIndex;
			OnSelectionPageChangedEvent.Invoke(screenIndex);
		}

		// Makes the snap the drag's receiver; the pages do not follow the pointer, the drag's end turns them.
		public void OnDrag(PointerEventData eventData) { }

		/// <summary>A swipe turns one page: toward the left to the next page, toward the right to the one before.</summary>
		public void OnEndDrag(PointerEventData eventData)
		{
			float dx = eventData.position.x - eventData.pressPosition.x;
			if (dx != 0)
			{
				GoToScreen(CurrentPage + (dx < 0 ? 1 : -1));
			}
		}
	}
}
