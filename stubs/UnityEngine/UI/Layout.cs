// Stand-in for Unity's UnityEngine.UI LayoutGroup, LayoutElement, LayoutUtility, and UnityEngine.RectOffset and TextAnchor (engine not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	[Serializable]
	public class RectOffset
	{
		public int left, right, top, bottom;

		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }

		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}
}

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		[SerializeField] private bool m_IgnoreLayout;
		[SerializeField] private float m_MinWidth = -1, m_MinHeight = -1;
		[SerializeField] private float m_PreferredWidth = -1, m_PreferredHeight = -1;
		[SerializeField] private float m_FlexibleWidth = -1, m_FlexibleHeight = -1;

		// Sizes below 0 are unset.
		public bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
		public float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
		public float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
		public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
		public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
		public float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
		public float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; } }
	}

	// A child's sizes come from its enabled LayoutElement where set, else from a LayoutGroup on it,
	// else (nothing measures text or sprites here) its preferred size is its current rect size.
	public static class LayoutUtility
	{
		public static float GetMinSize(RectTransform rect, int axis)
		{
			LayoutElement element = Element(rect);
			float size = element == null ? -1 : axis == 0 ? element.minWidth : element.minHeight;
			if (size >= 0) return size;
			LayoutGroup group = Group(rect);
			return group != null ? (axis == 0 ? group.minWidth : group.minHeight) : 0;
		}

		public static float GetPreferredSize(RectTransform rect, int axis)
		{
			LayoutElement element = Element(rect);
			float size = element == null ? -1 : axis == 0 ? element.preferredWidth : element.preferredHeight;
			if (size < 0)
			{
				LayoutGroup group = Group(rect);
				size = group != null ? (axis == 0 ? group.preferredWidth : group.preferredHeight) : rect.rect.size[axis];
			}
			return Mathf.Max(GetMinSize(rect, axis), size);
		}

		public static float GetFlexibleSize(RectTransform rect, int axis)
		{
			LayoutElement element = Element(rect);
			float size = element == null ? -1 : axis == 0 ? element.flexibleWidth : element.flexibleHeight;
			if (size >= 0) return size;
			LayoutGroup group = Group(rect);
			return group != null ? Mathf.Max(0, axis == 0 ? group.flexibleWidth : group.flexibleHeight) : 0;
		}

		internal static LayoutElement Element(RectTransform rect)
		{
			LayoutElement element = rect.GetComponent<LayoutElement>();
			return element != null && element.enabled ? element : null;
		}

		private static LayoutGroup Group(RectTransform rect)
		{
			LayoutGroup group = rect.GetComponent<LayoutGroup>();
			return group != null && group.enabled ? group : null;
		}
	}

	// Every frame, after LateUpdate, each active group measures (children's groups first) and then
	// places its children (outer groups first), horizontally and then vertically.
	public abstract class LayoutGroup : UIBehaviour
	{
		[SerializeField] protected RectOffset m_Padding = new RectOffset();
		[SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

		private readonly List<RectTransform> m_RectChildren = new List<RectTransform>();
		private Vector2 m_TotalMinSize, m_TotalPreferredSize, m_TotalFlexibleSize;

		private static readonly List<LayoutGroup> s_Active = new List<LayoutGroup>();

		static LayoutGroup() { PlayerLoopHooks.LateFrame += LayoutPass; }

		protected LayoutGroup() { }

		public RectOffset padding { get { return m_Padding; } set { SetProperty(ref m_Padding, value); } }
		public TextAnchor childAlignment { get { return m_ChildAlignment; } set { SetProperty(ref m_ChildAlignment, value); } }

		protected RectTransform rectTransform { get { return transform as RectTransform; } }
		protected List<RectTransform> rectChildren { get { return m_RectChildren; } }

		public virtual float minWidth { get { return m_TotalMinSize.x; } }
		public virtual float preferredWidth { get { return m_TotalPreferredSize.x; } }
		public virtual float flexibleWidth { get { return m_TotalFlexibleSize.x; } }
		public virtual float minHeight { get { return m_TotalMinSize.y; } }
		public virtual float preferredHeight { get { return m_TotalPreferredSize.y; } }
		public virtual float flexibleHeight { get { return m_TotalFlexibleSize.y; } }

		// Collects the active children that do not ignore layout, in sibling order.
		public virtual void CalculateLayoutInputHorizontal()
		{
			m_RectChildren.Clear();
			for (int i = 0; i < rectTransform.childCount; i++)
			{
				RectTransform child = rectTransform.GetChild(i) as RectTransform;
				if (child == null || !child.gameObject.activeInHierarchy) continue;
				LayoutElement element = LayoutUtility.Element(child);
				if (element != null && element.ignoreLayout) continue;
				m_RectChildren.Add(child);
			}
		}

		public abstract void CalculateLayoutInputVertical();
		public abstract void SetLayoutHorizontal();
		public abstract void SetLayoutVertical();

		protected override void OnEnable() { s_Active.Add(this); }
		protected override void OnDisable() { s_Active.Remove(this); }

		protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
		{
			m_TotalMinSize[axis] = totalMin;
			m_TotalPreferredSize[axis] = totalPreferred;
			m_TotalFlexibleSize[axis] = totalFlexible;
		}

		// Where a block of the given size starts along the axis, after padding, per childAlignment.
		protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
		{
			float required = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
			float surplus = rectTransform.rect.size[axis] - required;
			float alignment = axis == 0 ? ((int)childAlignment % 3) * 0.5f : ((int)childAlignment / 3) * 0.5f;
			return (axis == 0 ? padding.left : padding.top) + surplus * alignment;
		}

		// Anchors the child to the parent's left (x) or top (y) edge and places it pos from that
		// edge with the given size; y runs downwards from the top.
		protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
		{
			if (rect == null) return;
			float edge = axis == 0 ? 0f : 1f;
			Vector2 anchorMin = rect.anchorMin, anchorMax = rect.anchorMax, sizeDelta = rect.sizeDelta, anchored = rect.anchoredPosition;
			anchorMin[axis] = edge;
			anchorMax[axis] = edge;
			sizeDelta[axis] = size;
			anchored[axis] = axis == 0 ? pos + size * rect.pivot.x : -pos - size * (1f - rect.pivot.y);
			rect.anchorMin = anchorMin;
			rect.anchorMax = anchorMax;
			rect.sizeDelta = sizeDelta;
			rect.anchoredPosition = anchored;
		}

		/// <summary>
		/// Always assigns and marks nothing dirty, because layout runs every frame here; Unity's
		/// version returns early when the value is unchanged and otherwise marks the layout for
		/// rebuild.
		/// </summary>
		protected void SetProperty<T>(ref T currentValue, T newValue)
		{
			currentValue = newValue;
		}

		private static void LayoutPass()
		{
			s_Active.RemoveAll(g => g == null || !g.isActiveAndEnabled);
			if (s_Active.Count == 0) return;
			List<LayoutGroup> outerFirst = s_Active.OrderBy(Depth).ToList();
			var innerFirst = new List<LayoutGroup>(outerFirst);
			innerFirst.Reverse();
			Run(innerFirst, g => g.CalculateLayoutInputHorizontal());
			Run(outerFirst, g => g.SetLayoutHorizontal());
			Run(innerFirst, g => g.CalculateLayoutInputVertical());
			Run(outerFirst, g => g.SetLayoutVertical());
		}

		private static void Run(List<LayoutGroup> groups, Action<LayoutGroup> step)
		{
			foreach (LayoutGroup group in groups)
			{
				try { step(group); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		private static int Depth(LayoutGroup group)
		{
			int depth = 0;
			for (Transform t = group.transform.parent; t != null; t = t.parent) depth++;
			return depth;
		}
	}
}
