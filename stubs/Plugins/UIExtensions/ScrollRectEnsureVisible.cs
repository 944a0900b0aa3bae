// Stand-in for the UI Extensions plug-in's ScrollRectEnsureVisible, in UnityEngine.UI where SetDisplay looks for it (scrolls the item's parent so the item sits at this object's centre).

namespace UnityEngine.UI
{
	public class ScrollRectEnsureVisible : MonoBehaviour
	{
		public void CenterOnItem(RectTransform target)
		{
			var content = target.parent;
			if (content == null)
			{
				return;
			}
			content.position -= target.position - transform.position;
		}
	}
}
