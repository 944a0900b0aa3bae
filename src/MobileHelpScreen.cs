/*
 * Runs a help screen with an index page and two slide decks, full and intro, each split into
 * dashboard, learn, quiz and sentence sections. The Open methods activate one deck, jump its
 * HorizontalScrollSnap to a section's first slide and light that section's dot. The IndexChanged
 * callbacks then work out the section of the current slide, set all four dots and recolor and
 * retitle the header. Section starts come from the serialized index fields, and the dashboard
 * section begins at slide 0.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class MobileHelpScreen : MonoBehaviour
{
	[SerializeField] private GameObject indexObject;
	[SerializeField] private GameObject fullSlidesObject;
	[SerializeField] private GameObject introSlidesObject;
	[SerializeField] private GameObject backButton;
	[SerializeField] private GameObject loadingObj;

	[Space, SerializeField] private Image headerImage;
	[SerializeField] private Text headerText;
	[SerializeField] private Color dashCol, learnCol, quizCol, sentCol;

	[Space, Header("Full Slides"), SerializeField] private HorizontalScrollSnap fullScrollSnap;
	[SerializeField] private MobileHelpDot fullDashDot, fullLearnDot, fullQuizDot, fullSentDot;
	/// <summary>
	/// Slide where each section of the full deck begins; they are expected in rising order learn
	/// &lt; quiz &lt; sent, because FullIndexChanged tests them as consecutive ranges.
	/// </summary>
	[SerializeField] private int fullLearnIndex, fullQuizIndex, fullSentIndex;

	[Space, Header("Intro Slides"), SerializeField] private HorizontalScrollSnap introScrollSnap;
	[SerializeField] private MobileHelpDot introDashDot, introLearnDot, introQuizDot, introSentDot;
	[SerializeField] private int introLearnIndex, introQuizIndex, introSentIndex;

	[SerializeField] private Shake introShake;

	/// <summary>
	/// Shows the loading indicator over the intro deck at its first slide, with the back button
	/// hidden.
	/// </summary>
	public void OpenLoad()
	{
		gameObject.SetActive(true);
		indexObject.SetActive(false);
		fullSlidesObject.SetActive(false);
		introSlidesObject.SetActive(false);
		backButton.SetActive(false);
		loadingObj.SetActive(true);
		OpenIntroDash();
	}

	public void OpenIndex()
	{
		gameObject.SetActive(true);
		indexObject.SetActive(true);
		fullSlidesObject.SetActive(false);
		introSlidesObject.SetActive(false);
		backButton.SetActive(true);
		loadingObj.SetActive(false);
		headerImage.color = dashCol;
		headerText.text = "Intro Guide";
	}

	/// <summary>
	/// Hides the screen and both decks; the back button and loading object keep whatever state they
	/// had.
	/// </summary>
	public void Close()
	{
		gameObject.SetActive(false);
		indexObject.SetActive(false);
		fullSlidesObject.SetActive(false);
		introSlidesObject.SetActive(false);
	}

	private void OpenFullSlides()
	{
		gameObject.SetActive(true);

		indexObject.SetActive(false);
		fullSlidesObject.SetActive(true);
		introSlidesObject.SetActive(false);
	}

	private void OpenIntroSlides()
	{
		gameObject.SetActive(true);

		indexObject.SetActive(false);
		fullSlidesObject.SetActive(false);
		introSlidesObject.SetActive(true);
	}

	// Slides Open Methods

	public void OpenFullDash()
	{
		OpenFullSlides();
		fullScrollSnap.GoToScreen(0);
		// Lights the target section's dot at once; the other dots change only through
		// FullIndexChanged.
		fullDashDot.SetOpen(true);
	}

	public void OpenFullLearn()
	{
		OpenFullSlides();
		fullScrollSnap.GoToScreen(fullLearnIndex);
		fullLearnDot.SetOpen(true);
	}

	public void OpenFullQuiz()
	{
		OpenFullSlides();
		fullScrollSnap.GoToScreen(fullQuizIndex);
		fullQuizDot.SetOpen(true);
	}

	public void OpenFullSent()
	{
		OpenFullSlides();
		fullScrollSnap.GoToScreen(fullSentIndex);
		fullSentDot.SetOpen(true);
	}

	public void OpenIntroDash()
	{
		OpenIntroSlides();
		introScrollSnap.GoToScreen(0);
		introDashDot.SetOpen(true);
	}

	public void OpenIntroLearn()
	{
		OpenIntroSlides();
		introScrollSnap.GoToScreen(introLearnIndex);
		introLearnDot.SetOpen(true);
	}

	public void OpenIntroQuiz()
	{
		OpenIntroSlides();
		introScrollSnap.GoToScreen(introQuizIndex);
		introQuizDot.SetOpen(true);
	}

	public void OpenIntroSent()
	{
		OpenIntroSlides();
		introScrollSnap.GoToScreen(introSentIndex);
		introSentDot.SetOpen(true);
	}

	// Slide Scroll Callbacks

	public void FullIndexChanged(int index)
	{
		// Each section owns the range from its own start up to the next section's start. With
		// learn 3, quiz 6 and sent 9, slide 4 gives learn, and slide 9 or above gives sent.
		bool dash = index < fullLearnIndex;
		bool learn = index >= fullLearnIndex && index < fullQuizIndex;
		bool quiz = index >= fullQuizIndex && index < fullSentIndex;
		bool sent = index >= fullSentIndex;
		fullDashDot.SetOpen(dash);
		fullLearnDot.SetOpen(learn);
		fullQuizDot.SetOpen(quiz);
		fullSentDot.SetOpen(sent);

		// If the starts are out of order, more than one flag can be true, and the first match in
		// this chain sets the header.
		if (dash)
		{
			headerImage.color = dashCol;
			headerText.text = "Dashboard";
		}
		else if (learn)
		{
			headerImage.color = learnCol;
			headerText.text = "Learn";
		}
		else if (quiz)
		{
			headerImage.color = quizCol;
			headerText.text = "Quick Quiz";
		}
		else if (sent)
		{
			headerImage.color = sentCol;
			headerText.text = "Smart Sentences";
		}
	}

	public void IntroIndexChanged(int index)
	{
		// Any scroll stops the intro shake before the section is worked out.
		introShake.StopShaking();

		bool dash = index < introLearnIndex;
		bool learn = index >= introLearnIndex && index < introQuizIndex;
		bool quiz = index >= introQuizIndex && index < introSentIndex;
		bool sent = index >= introSentIndex;
		introDashDot.SetOpen(dash);
		introLearnDot.SetOpen(learn);
		introQuizDot.SetOpen(quiz);
		introSentDot.SetOpen(sent);

		if (dash)
		{
			headerImage.color = dashCol;
			headerText.text = "Dashboard";
		}
		else if (learn)
		{
			headerImage.color = learnCol;
			headerText.text = "Learn";
		}
		else if (quiz)
		{
			headerImage.color = quizCol;
			headerText.text = "Quick Quiz";
		}
		else if (sent)
		{
			headerImage.color = sentCol;
			headerText.text = "Smart Sentences";
		}
	}
}
