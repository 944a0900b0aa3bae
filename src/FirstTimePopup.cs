using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown to a trial user during the first lesson's sentence test, with the number of questions
/// left.
/// </summary>
public class FirstTimePopup : MonoBehaviour {
	[SerializeField] private Text questionsLeftText;

	public void Open(int questionsLeft) {
		gameObject.SetActive(true);
		questionsLeftText.text = questionsLeft.ToString();
	}

	public void Close() {
		gameObject.SetActive(false);
	}
}
