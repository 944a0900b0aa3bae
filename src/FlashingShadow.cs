using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A hint that draws the eye: while enabled, the alpha of its shadow pulses between 0 and 1 once
/// every flashTime seconds; disabling it leaves the shadow hidden.
/// </summary>
public class FlashingShadow : MonoBehaviour {
	[SerializeField] private Image shadow;
	[SerializeField] private float flashTime = 1f;

	private float startTime;

	void OnEnable() {
		startTime = Time.time;
	}

	void Update() {
		// Starts hidden, is fully shown half way through each flash and hidden again at its end.
		float p = (Time.time - startTime) / flashTime;
		float s = Mathf.Sin(Mathf.PI * p);
		SetAlpha(s * s);
	}

	void OnDisable() {
		SetAlpha(0);
	}

	void SetAlpha(float alpha) {
		Color c = shadow.color;
		shadow.color = new Color(c.r, c.g, c.b, alpha);
	}
}
