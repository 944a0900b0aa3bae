using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks whether to skip ahead to a level the user has not reached; confirming saves the new level
/// and refreshes the dashboard once the server has answered.
/// </summary>
public class ConfirmSkip : MonoBehaviour {
	[SerializeField] private Text message;
	[SerializeField] private Dashboard dashboard;

	private int level;

	public void Open(int level) {
		this.level = level;
		gameObject.SetActive(true);
		message.text = "Skip to HSK Level " + level + "?";
	}

	public void Confirm() {
		Controller.currentUser.SkipToLevel(level, () => {
			gameObject.SetActive(false);
			dashboard.Open(true);
		});
	}

	public void Cancel() {
		gameObject.SetActive(false);
	}
}
