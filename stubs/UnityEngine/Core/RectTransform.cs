// Stand-in for Unity's UnityEngine.RectTransform (engine not available here).
namespace UnityEngine
{
	public partial class RectTransform : Transform
	{
		// A root's parent rectangle is the screen, with (0, 0) at its bottom left.
		internal static readonly Vector2 screenSize = new Vector2(1920, 1080);

		private Vector2 anchoredPositionValue;

		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

		// The pivot's offset from the anchor reference point.
		public Vector2 anchoredPosition { get { return anchoredPositionValue; } set { anchoredPositionValue = value; } }

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Mul(sizeDelta, pivot); }
			set
			{
				Vector2 shift = value - offsetMin;
				sizeDelta -= shift;
				anchoredPosition += Mul(shift, Vector2.one - pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Mul(sizeDelta, Vector2.one - pivot); }
			set
			{
				Vector2 shift = value - offsetMax;
				sizeDelta += shift;
				anchoredPosition += Mul(shift, pivot);
			}
		}

		// Local rectangle around the pivot: the anchors' share of the parent's size plus sizeDelta.
		public Rect rect
		{
			get
			{
				Vector2 size = Mul(ParentRect().size, anchorMax - anchorMin) + sizeDelta;
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}

		// Relative to the parent's pivot: the anchor reference point plus anchoredPosition.
		public override Vector3 localPosition
		{
			get
			{
				Vector2 p = AnchorReference() + anchoredPositionValue;
				return new Vector3(p.x, p.y, localPositionValue.z);
			}
			set
			{
				anchoredPositionValue = (Vector2)value - AnchorReference();
				localPositionValue = new Vector3(0, 0, value.z);
			}
		}

		private Rect ParentRect() => parentT is RectTransform p ? p.rect : new Rect(Vector2.zero, screenSize);

		private Vector2 AnchorReference()
		{
			Rect r = ParentRect();
			Vector2 anchor = anchorMin + Mul(anchorMax - anchorMin, pivot);
			return r.min + Mul(r.size, anchor);
		}

		private static Vector2 Mul(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
	}
}
