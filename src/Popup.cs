using UnityEngine;
using UnityEngine.UI;

public class Popup : MonoBehaviour {
	[SerializeField] private bool clickToDismiss = true;
	
	// Update is called once per frame
	void Update () {
	
		if(clickToDismiss) {
			// Up-events are true only on the release frame, so one press dismisses once.
			if(Input.GetMouseButtonUp(0) || Input.GetKeyUp(KeyCode.Return)) {
				Dismiss();
			}
		}
	}

	// Disable the game object
	public void Dismiss() {
		// Close the pop up
		gameObject.SetActive(false);
	}
}
