// Stand-in for UI Extensions' UnityEngine.UI.Extensions.HorizontalScrollSnap (pages are the children of its transform).
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
	public class HorizontalScrollSnap : MonoBehaviour
	{
		public class SelectionPageChangedEvent : UnityEvent<int> { }

		public SelectionPageChangedEvent OnSelectionPageChangedEvent = new SelectionPageChangedEvent();

		public int CurrentPage { get; private set; }

		public void AddChild(GameObject page)
		{
			page.transform.SetParent(transform, false);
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
	}
}
