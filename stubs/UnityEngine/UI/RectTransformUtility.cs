// Stand-in for Unity's UnityEngine.RectTransformUtility (engine not available here).
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		// Screen and world coordinates coincide here (no camera), so the test is against the rect
		// placed at the transform's world position.
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
		{
			if (rect == null) return false;
			Rect local = rect.rect;
			Vector2 p = screenPoint - (Vector2)rect.position;
			return p.x >= local.xMin && p.x <= local.xMax && p.y >= local.yMin && p.y <= local.yMax;
		}
	}
}
