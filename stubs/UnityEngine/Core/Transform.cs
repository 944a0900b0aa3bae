// Stand-in for Unity's UnityEngine.Transform (engine not available here).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPositionValue;

		public Vector3 localScale { get; set; } = Vector3.one;

		public virtual Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }

		// World position: the parent's position plus the local offset (rotation and scale are not modelled).
		public Vector3 position
		{
			get { return parentT is null ? localPosition : parentT.position + localPosition; }
			set { localPosition = parentT is null ? value : value - parentT.position; }
		}

		public Transform parent { get { return parentT; } set { SetParent(value); } }

		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentT)) return;
			Vector3 world = position;
			bool was = gameObject.activeInHierarchy;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			if (worldPositionStays) position = world;
			if (was != gameObject.activeInHierarchy) World.RefreshTree(gameObject);
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public int GetSiblingIndex() => parentT is null ? World.Roots().IndexOf(gameObject) : parentT.children.IndexOf(this);

		// Roots keep their creation order; sibling moves apply under a parent.
		public void SetSiblingIndex(int index)
		{
			if (parentT is null) return;
			List<Transform> list = parentT.children;
			list.Remove(this);
			list.Insert(index < 0 ? 0 : index > list.Count ? list.Count : index, this);
		}

		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		// Enumerates a snapshot of the children in sibling order.
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
	}
}
