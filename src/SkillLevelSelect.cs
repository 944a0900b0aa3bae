using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The first-run choice between starting as a beginner and taking the placement test. Both
/// buttons are locked once one is pressed, so the choice is made once.
/// </summary>
public class SkillLevelSelect : MonoBehaviour {
	[SerializeField] private Controller controller;
	[SerializeField] private Button beginnerButton;
	[SerializeField] private Button experiencedButton;

	public void Init() {
		SetInteractable(true);
	}

	public void Beginner() {
		SetInteractable(false);
		controller.NewUser();
	}

	public void Experienced() {
		SetInteractable(false);
		controller.ExperiencedUser();
	}

	private void SetInteractable(bool value) {
		beginnerButton.interactable = value;
		experiencedButton.interactable = value;
	}
}
