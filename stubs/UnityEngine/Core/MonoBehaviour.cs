// Stand-in for Unity's UnityEngine.MonoBehaviour (engine not available here).
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => CoroutineRunner.Start(this, routine);
		public void StopCoroutine(Coroutine routine) => CoroutineRunner.Stop(routine);
		public void StopCoroutine(IEnumerator routine) => CoroutineRunner.Stop(this, routine);
		public void StopAllCoroutines() => CoroutineRunner.StopAll(this);

		// Calls the named method (any visibility, no parameters) after time game seconds.
		public void Invoke(string methodName, float time) => World.AddInvoke(this, methodName, time);
		public void CancelInvoke() => World.CancelInvokes(this, null);
		public void CancelInvoke(string methodName) => World.CancelInvokes(this, methodName);
		public bool IsInvoking() => World.IsInvoking(this, null);
		public bool IsInvoking(string methodName) => World.IsInvoking(this, methodName);

		public static void print(object message) => Debug.Log(message);
	}
}
