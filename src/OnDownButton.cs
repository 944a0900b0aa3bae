using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A button whose onClick fires when the pointer goes down instead of on the click; firing on the
/// press is what lets the hosting page open a new tab from it (LessonScreen.IntroGuide).
/// </summary>
public class OnDownButton : Button {
	public override void OnPointerDown(PointerEventData eventData) {
		base.OnPointerDown(eventData);
		if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) {
			onClick.Invoke();
		}
	}

	/// <summary>
	/// The click that follows the press does nothing, so onClick fires once.
	/// </summary>
	public override void OnPointerClick(PointerEventData eventData) {
	}
}
