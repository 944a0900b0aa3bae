// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour (engine not available here).
namespace UnityEngine.EventSystems
{
	// The engine's lifecycle calls these by name, so the overrides in UI classes run.
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }

		public virtual bool IsActive() { return isActiveAndEnabled; }
	}
}
