/*
 * Shows one word as a card whose front holds the Chinese text and whose back holds the pinyin and
 * English, and turns it over with a two-half horizontal squash animation. Every state setter for
 * selected, moving, dragged, flipped and flipping ends in CheckShadow, so the shadow fades in
 * while any of the flipped, moving, dragged or flipping states is active. The correct-answer
 * methods raise per-category counters, and Update polls isTicked to reveal the ready marker once.
 * Dragging a selected card marks the other selected cards as dragged too and puts them back beside
 * it if no catcher takes the drop. Init resets every flag, counter and text before use.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Card : Reorderable, IPointerClickHandler {
	[SerializeField] private RectTransform cardBody;
	[SerializeField] private Text displayText;
	[SerializeField] private Text backText;
	[SerializeField] private GameObject front;
	[SerializeField] private GameObject back;
	[SerializeField] private CanvasGroup readyMarker;
	[SerializeField] private Image shadow;

	[SerializeField] private GameObject[] trims;
	[SerializeField] private WordInfo info;
	[SerializeField] private CardPile pile;
	[SerializeField] private RectTransform infoButton;
	[SerializeField] private LessonScreen lesson;
	[SerializeField] private float tickEnterTime;
	[SerializeField] private float tickSwellSize;
	[SerializeField] private RectTransform infoRect;
	[SerializeField] private int infoSizeWeb;
	[SerializeField] private int infoSizeMob;
	/// <summary>
	/// Looks up the CanvasGroup on this object on every access, with no cached reference.
	/// </summary>
	private CanvasGroup canvas { get { return GetComponent<CanvasGroup>(); } }

	public Word word { get; private set; }

	bool shadowShown = true;
	/// <summary>
	/// Hides the base member: switching off also turns the card face up and stops raycast blocking,
	/// so a disabled card gets no pointer events.
	/// </summary>
	public new bool interactable {
		get { return base.interactable; }
		set {
			if (!value) {
				UnFlip();
			}
			canvas.interactable = value;
			canvas.blocksRaycasts = value;
			base.interactable = value;
			CheckShadow();
		}
	}

	/// <summary>
	/// Selection is shown only by switching the trim objects on or off.
	/// </summary>
	public bool isSelected {
		get { return _s; }
		private set { _s = value;
			foreach (GameObject trim in trims) {
				trim.SetActive(value);
			}
			CheckShadow();
		}
	}
	bool _s;

	/// <summary>
	/// While dragged the card stops blocking raycasts, so a drop target under the pointer can
	/// receive the pointer events instead of the card.
	/// </summary>
	private bool isBeingDragged {
		get { return _d; }
		set { if (value) { UnFlip(); }
			canvas.interactable = !value;
			canvas.blocksRaycasts = !value;
			_d = value;
			CheckShadow();
		}
	}
	bool _d;

	private bool isFlipped {
		get { return _f;
		}
		set { _f = value;
			CheckShadow();
		}
	}
	bool _f;

	private bool isMoving {
		get { return _m; }
		set { if (value) { UnFlip(); }
			_m = value;
			CheckShadow();
		}
	}
	bool _m;

	/// <summary>
	/// For example, flipped true with the rest false gives true, and CheckShadow fades the shadow
	/// alpha to 1.
	/// </summary>
	bool hasShadow { get { return isFlipped || isMoving || isBeingDragged || isFlipping; } }
	void CheckShadow() {
		// shadowShown caches the last shadow state, so a fade is started only when the state changes
		// rather than on every setter call.
		if (hasShadow != shadowShown) {
			// An inactive object cannot run coroutines, so the alpha is set at once instead of
			// faded.
			if (isActiveAndEnabled) {
				StartCoroutine(FixShadow(hasShadow ? 1 : 0, 0.15f));
			} else {
				shadow.color = new Color(1, 1, 1, hasShadow ? 1 : 0);
			}
			shadowShown = hasShadow;
		}
	}

	int timesQuizzed;
	int timesPinyinCorrect;
	int timesToneCorrect;
	int timesTranslationCorrect;

	void Clear() {
		UnFlip();
	}
	/// <summary>
	/// Fades from the current alpha to the target over the given time; the last assignment lands
	/// exactly on the target, which frame-sized steps can overshoot or miss.
	/// </summary>
	IEnumerator FixShadow(float alpha, float time) {
		float start = shadow.color.a;
		float t = 0;
		while (t < time) {
			float p = t / time;
			shadow.color = new Color(1, 1, 1, Mathf.Lerp(start, alpha, p));
			yield return null;
			t += Time.deltaTime;
		}
		shadow.color = new Color(1, 1, 1, alpha);
	}
	/// <summary>
	/// Lesson level 0 puts the pinyin under the Chinese on the front and only English on the back;
	/// other levels move the pinyin to the back above the English. The flags are reset through
	/// their setters, so the shadow state follows.
	/// </summary>
	public void Init(Word word) {
		infoRect.sizeDelta = new Vector2(infoSizeMob, infoSizeMob);
		isSelected = false;
		isMoving = false;
		isBeingDragged = false;
		isFlipped = false;
		front.SetActive(true);
		back.SetActive(false);
		foreach (GameObject trim in trims) {
			trim.SetActive(false);
		}
		this.word = word;
		displayText.text = word.chinese;
		if(Controller.currentLesson.lessonLevel == 0) {
			displayText.text += "\n" + word.pinyin;
		}
		if (Controller.currentLesson.lessonLevel != 0) {
			backText.text = word.pinyin + '\n' + word.english;
		} else {
			backText.text = word.english;
		}

		timesQuizzed = 0;
		timesPinyinCorrect = 0;
		timesToneCorrect = 0;
		timesTranslationCorrect = 0;
		// Re-arms the one-time ready reveal for the new word.
		readyHidden = true;
		readyMarker.gameObject.SetActive(false);
	}

	public void Info() {
		info.Open(word);
	}

	/// <summary>
	/// Counts how many of the three categories have at least one correct answer, capping each at
	/// one; pinyin 3, tone 0, translation 1 gives 1 + 0 + 1 = 2, so ticked.
	/// </summary>
	public bool isTicked { get { return Mathf.Min(1, timesPinyinCorrect) + Mathf.Min(1, timesToneCorrect) + Mathf.Min(1, timesTranslationCorrect) >= 2; } }

	public void StartQuiz() {
		timesQuizzed++;
	}

	public void ToneCorrect() {
		timesToneCorrect++;
	}

	public void PinyinCorrect() {
		timesPinyinCorrect++;
	}

	public void TranslationCorrect() {
		timesTranslationCorrect++;
	}

	public void QuizOver() {

	}
	bool readyHidden = true;
	void Update() {
		// readyHidden makes the reveal start only once per Init, even though the check runs every
		// frame.
		if (isTicked && readyHidden) {
			readyHidden = false;
			StartCoroutine(RevealReady());
		}
	}
	/// <summary>
	/// Two phases, each half of tickEnterTime: fade in while growing from 0 to tickSwellSize, then
	/// shrink back to normal scale. With tickEnterTime 0.4, halfRate is 5 and each phase takes 0.2
	/// s.
	/// </summary>
	IEnumerator RevealReady() {
		readyMarker.gameObject.SetActive(true);
		float halfRate = 1f / (0.5f * tickEnterTime);
		float t = 0;
		while (t < 1) {
			readyMarker.alpha = t;
			readyMarker.transform.localScale = Vector3.one * tickSwellSize * t;
			yield return null;
			t += Time.deltaTime * halfRate;
		}
		readyMarker.alpha = 1;
		t = 0;
		while (t < 1) {
			readyMarker.transform.localScale = Vector3.one * Mathf.Lerp(tickSwellSize, 1, t);
			yield return null;
			t += Time.deltaTime * halfRate;
		}
		readyMarker.transform.localScale = Vector3.one;
	}

	public void StartMove() {
		isMoving = true;
	}
	public void EndMove() {
		isMoving = false;
	}
	public void SelectCard() {
		isSelected = true;
	}
	public void DeselectCard() {
		isSelected = false;
	}
	protected override void OnBeginDrag() {
		isBeingDragged = true;

		if (isSelected) {
			// A lazy query, evaluated again by each loop that reads it.
			IEnumerable<Card> others = LessonScreen.selectedCards.Where(c=> c != this);
			foreach(Card other in others) {
				other.transform.SetParent(transform.parent, false);
				other.transform.SetAsFirstSibling();
				other.isBeingDragged = true;
			}
		}
	}

	protected override void OnDrag() {

	}

	/// <summary>
	/// dropped comes from the base class and is set by CardCatcher.OnDrop; a drop clears the whole
	/// selection.
	/// </summary>
	protected override void OnEndDrag() {
		isBeingDragged = false;
		
		if (isSelected) {
			IEnumerable<Card> others = LessonScreen.selectedCards.Where(c=> c != this);
			foreach (Card other in others) {
				other.isBeingDragged = false;
			}
			if (!dropped) {
				int i = transform.GetSiblingIndex();
				// Each card is inserted at i + 1, pushing earlier ones down, so the last one
				// enumerated ends directly after this card.
				foreach (Card other in others) {
					other.transform.SetParent(transform.parent, false);
					other.transform.SetSiblingIndex(i + 1);
				}
			}
		}

		if(dropped) {
			lesson.ClearSelection();
		}
	}

	public void OnPointerClick(PointerEventData eventData) {
		// Ignoring clicks while dragging keeps the release at the end of a drag from counting as a
		// click.
		if (IsInteractable() && !isBeingDragged) {
			lesson.CardClicked(this);
		}
	}


	#region Flip
	[SerializeField] private float flipTime = 0.6f;
	Coroutine flipRoutine;

	bool isFlipping {
		get { return _fl; }
		set {
			_fl = value; CheckShadow();
		}
	}
	bool _fl;

	/// <summary>
	/// isFlipped changes at once, before the animation, so repeat calls return early.
	/// </summary>
	public void Flip() {
		if (isFlipped) { return; }
		isFlipped = true;
		StartCoroutine(StartFlip());
	}
	public void UnFlip() {
		if (!isFlipped) { return; }
		isFlipped = false;
		StartCoroutine(StartUnFlip());
	}

	/// <summary>
	/// Waits for any earlier flip animation, so a flip and an unflip run one after the other
	/// instead of fighting over the scale.
	/// </summary>
	IEnumerator StartFlip() {
		if (flipRoutine != null) {
			yield return flipRoutine;
		}
		flipRoutine = StartCoroutine(FlipRoutine());
	}
	IEnumerator StartUnFlip() {
		if (flipRoutine != null) {
			yield return flipRoutine;
		}
		flipRoutine = StartCoroutine(UnFlipRoutine());
	}
	/// <summary>
	/// Squashes the body to zero width over half of flipTime, swaps faces at zero width, then
	/// widens again; flipTime 0.6 gives 0.3 s per half. isFlipping is true only for the first half.
	/// </summary>
	IEnumerator FlipRoutine() {
		isFlipping = true;
		float t = 0;
		float half = flipTime * .5f;
		while (t < half) {
			float p = t / half;
			float scale = Mathf.Lerp(1, 0, p);
			cardBody.localScale = new Vector3(scale, 1, 1);
			yield return null;
			t += Time.deltaTime;
		}
		cardBody.localScale = new Vector3(0, 1, 1);
		back.SetActive(true);
		front.SetActive(false);
		isFlipping = false;
		t = 0;
		while (t < half) {
			float p = t / half;
			float scale = Mathf.Lerp(0, 1, p);
			cardBody.localScale = new Vector3(scale, 1, 1);
			yield return null;
			t += Time.deltaTime;
		}
		cardBody.localScale = Vector3.one;
	}
	/// <summary>
	/// Same as FlipRoutine with the faces swapped back to the front.
	/// </summary>
	IEnumerator UnFlipRoutine() {
		isFlipping = true;
		float t = 0;
		float half = flipTime * .5f;
		while (t < half) {
			float p = t / half;
			float scale = Mathf.Lerp(1, 0, p);
			cardBody.localScale = new Vector3(scale, 1, 1);
			yield return null;
			t += Time.deltaTime;
		}
		cardBody.localScale = new Vector3(0, 1, 1);
		back.SetActive(false);
		front.SetActive(true);
		isFlipping = false;
		t = 0;
		while (t < half) {
			float p = t / half;
			float scale = Mathf.Lerp(0, 1, p);
			cardBody.localScale = new Vector3(scale, 1, 1);
			yield return null;
			t += Time.deltaTime;
		}
		cardBody.localScale = Vector3.one;
	}
	#endregion
}
