// Stand-in for Unity's UnityEngine.EventSystems.EventSystem (engine not available here).
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		internal static EventSystem s_Current;
		private GameObject m_Selected;

		// The scene's event system, made on first use when the scene has none.
		public static EventSystem current
		{
			get
			{
				if (s_Current == null)
				{
					s_Current = FindObjectOfType<EventSystem>();
					if (s_Current == null)
						s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
				}
				return s_Current;
			}
			set { s_Current = value; }
		}

		public GameObject currentSelectedGameObject { get { return m_Selected; } }

		public void SetSelectedGameObject(GameObject selected) { m_Selected = selected; }

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { m_Selected = selected; }
	}
}
