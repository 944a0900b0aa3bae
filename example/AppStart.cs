// The start: does the host's part. It builds what Unity's scene file would hold (the core objects,
// the tab toggles, the serialized data the flow reads) with addresses from the environment; the
// engine's scene filling completes every other field.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public static class AppStart
{
	static string Setting(string name, string fallback)
	{
		string value = Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(value) ? fallback : value;
	}

	static string Api => Setting("API_ADDRESS", "http://127.0.0.1:8085/api");
	static string Bucket => Setting("AUDIO_BUCKET_ADDRESS", "http://127.0.0.1:8085/bucket/");
	static string Tts => Setting("TTS_ADDRESS", "http://127.0.0.1:8085/tts");
	// The web site that hosts the app; its pages are the links the app opens.
	static string Site => Setting("SITE_ADDRESS", "http://127.0.0.1:8085/site/");

	const string WordPrefix = "Pinyin/MP3/";
	const string SentencePrefix = "Sentences/MP3/";
	// A word's pinyin in the server's seed data (the bucket's keys), for the diagnostic scenes that fetch one fixed file.
	const string SampleKey = "nǐ";

	// Placement questions, one list a level: question, right answer, two wrong answers.
	static readonly string[][][] Placement = {
		new[] {
			new[] { "What does 你好 mean?", "hello", "thank you", "goodbye" },
			new[] { "What does 谢谢 mean?", "thank you", "sorry", "please" },
			new[] { "What does 大 mean?", "big", "small", "many" },
			new[] { "How do you say \"I\"?", "我", "你", "他" },
		},
		new[] {
			new[] { "What does 已经 mean?", "already", "still", "again" },
			new[] { "What does 因为 mean?", "because", "but", "although" },
			new[] { "What does 准备 mean?", "to prepare", "to ask", "to wait" },
			new[] { "How do you say \"beside\"?", "旁边", "后面", "里面" },
		},
	};

	/// <summary>
	/// Makes an object carrying T under parent; its fields are set while it is still inactive, so
	/// they are in place before its Awake. It then gets the active state asked for.
	/// </summary>
	static T Make<T>(string name, Transform parent, bool active, params object[] fields) where T : Component
	{
		var go = new GameObject(name);
		go.SetActive(false);
		if (parent != null) {
			go.transform.SetParent(parent, false);
		}
		T component = go.AddComponent<T>();
		for (int i = 0; i < fields.Length; i += 2) {
			SceneHelper.SetField(component, (string)fields[i], fields[i + 1]);
		}
		go.SetActive(active);
		return component;
	}

	static Transform Child(string name, Transform parent, bool active = true)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go.transform;
	}

	/// <summary>A button whose onClick the scene joins to a method, so a copy calls its own.</summary>
	static Button Button(string name, Transform parent, bool active, UnityAction call)
	{
		Button button = Make<Button>(name, parent, active);
		SceneHelper.Join(button.onClick, call);
		return button;
	}

	/// <summary>
	/// The core objects every scene has; returns the DataManager, a behaviour that is never
	/// deactivated.
	/// </summary>
	static DataManager BuildCore()
	{
		var dataManager = Make<DataManager>("DataManager", null, true);
		Make<APIInterface>("APIInterface", null, true, "address", Api);
		// The loading texts sit under waitObject, so they show only while something waits with a screen.
		var waitScreen = Make<WaitScreen>("WaitScreen", null, false, "tipSprites", Blanks(1));
		Transform waitObject = Child("waitObject", waitScreen.transform, false);
		SceneHelper.SetField(waitScreen, "waitObject", waitObject.gameObject);
		foreach (string text in new[] { "loadText", "amountText" }) {
			SceneHelper.SetField(waitScreen, text, Make<Text>(text, waitObject, true));
		}
		foreach (string image in new[] { "tipsImage", "loadImage" }) {
			SceneHelper.SetField(waitScreen, image, Make<Image>(image, waitObject, true));
		}
		waitScreen.gameObject.SetActive(true);
		Make<AudioStreamer>("AudioStreamer", null, true, "bucketAddress", Bucket, "wordPrefix", WordPrefix,
			"sentencePrefix", SentencePrefix, "ttsAddress", Tts + "?hl=zh-cn");
		Make<SoundEffects>("SoundEffects", null, true);
		return dataManager;
	}

	public static void BuildMain()
	{
		DataManager dataManager = BuildCore();
		var controller = Make<Controller>("Controller", null, false);
		Transform root = controller.transform;
		Transform main = Child("mainScreen", root);
		SceneHelper.SetField(controller, "mainScreen", main.gameObject);
		// The wait screen's lock covers the app's controls.
		SceneHelper.Set<WaitScreen>("group", controller.gameObject.AddComponent<CanvasGroup>());

		// The screens the tabs open, and the data each one's scene would hold.
		var dashboard = Make<Dashboard>("Dashboard", main, false);
		var graph = Make<Graph>("Graph", dashboard.transform, true, "learnPointRad", 6f, "learnLineWid", 3f, "sizePointRad", 4f, "sizeLineWid", 2f,
			"learntPointCol", new Color(0.1f, 0.5f, 0.9f), "learnLineCol", new Color(0.4f, 0.7f, 1f), "sizePointCol", new Color(1f, 0.76f, 0.1f), "sizeLineCol", new Color(1f, 0.88f, 0.5f));
		SceneHelper.SetField(graph, "daysLabels", Texts("day", 7, graph.transform));
		SceneHelper.SetField(graph, "divisionLabels", Texts("division", 4, graph.transform));
		// The dashboard's other widgets, shown with it.
		Levels(dashboard.transform);
		// The revision badge holds both its counts, so hiding the badge hides them.
		var revision = Make<Revision>("Revision", dashboard.transform, true);
		Transform badge = Child("notificationObject", revision.transform);
		SceneHelper.SetField(revision, "notificationObject", badge.gameObject);
		SceneHelper.SetField(revision, "revisionNotificationCounter", Make<Text>("revisionNotificationCounter", badge, true));
		SceneHelper.SetField(revision, "revisionWordsWaiting", Make<Text>("revisionWordsWaiting", badge, true));
		Make<ProgressBar>("ProgressBar", dashboard.transform, true);
		// The screens' shared player of word and sentence clips, always active like its source.
		Make<AudioManager>("AudioManager", main, true);
		var learn = Make<LearnScreen>("LearnScreen", main, false);
		Make<LessonSetup>("lessonSetup", learn.transform, false, "homePageLink", Site, "purchasePlansLink", Site + "plans");
		Lesson(learn.transform);
		var quiz = Make<QuickQuiz>("QuickQuiz", main, false);
		SceneHelper.SetField(quiz, "progress", Make<Progress>("progress", quiz.transform, false));
		// Its three rows of blocks, each copying its own block.
		foreach (string name in new[] { "upcoming", "known", "unknown" }) {
			var row = Make<Duplicator>(name, quiz.transform, true);
			SceneHelper.SetField(row, "template", Child("block", row.transform).gameObject);
			SceneHelper.SetField(quiz, name, row);
		}
		var test = Make<SentenceTest>("SentenceTest", main, false);
		// The question screens sit in the test's view, which the results replace.
		Transform t = Child("test", test.transform);
		SceneHelper.SetField(test, "test", t.gameObject);
		SceneHelper.SetField(test, "progress", Make<Progress>("progress", t, true));
		// The result rows sit in the results view, so hiding it hides them.
		Transform results = Child("results", test.transform, false);
		SceneHelper.SetField(test, "results", results.gameObject);
		SceneHelper.SetField(test, "resultsParent", Child("resultsParent", results));
		SceneHelper.SetField(test, "couponLink", Site + "coupon");
		SceneHelper.SetField(test, "resourcesLink", Site + "resources");
		SceneHelper.SetField(test, "basicQuestions", new TestQuestion[] {
			Question<BasicPinyinQuestion>(t), Question<BasicToneQuestion>(t), Question<BasicTranslationQuestion>(t) });
		SceneHelper.SetField(test, "singleWordQuestions", new TestQuestion[] {
			Question<MultiChoiceEnglishQuestion>(t), Question<MultichoiceChineseQuestion>(t), Question<TypePinyinQuestion>(t) });
		SceneHelper.SetField(test, "multiWordQuestions", new TestQuestion[] {
			Question<WrittenPinyinOrderQuestion>(t), Question<AudioPinyinOrderQuestion>(t) });
		// Always active, so the sentence load it runs goes on while the test screen is closed.
		SceneHelper.SetField(test, "dummy", dataManager);

		// The level-complete popup shows over the dashboard that the lesson's end opens; a click dismisses it.
		Make<LevelComplete>("LevelComplete", main, false).gameObject.AddComponent<Popup>();
		// The settings window, top right, holds the toggle that shows the settings; a click outside it switches the toggle off.
		var window = (RectTransform)Child("settingsWindow", root);
		window.anchoredPosition = new Vector2(400, 300);
		Toggle open = Make<Toggle>("settingsOpenToggle", window, true);
		SceneHelper.Join(open.onValueChanged, Make<SettingsController>("settingsController", window, false, "settingsOpenToggle", open).gameObject.SetActive);
		Make<SettingsWindow>("outsideClick", window, true, "toggle", open, "area", window);
		var survey = Make<PostTrialSurvey>("PostTrialSurvey", main, false);
		Transform s = survey.transform;
		var firstLesson = Make<SurveyFirstLesson>("SurveyFirstLesson", s, false, "m_questionKey", "first_lesson");
		// The first question rates the first lesson from 1 to 10.
		SceneHelper.SetField(firstLesson, "rating", Make<Slider>("rating", firstLesson.transform, true, "m_MinValue", 1f, "m_MaxValue", 10f, "m_WholeNumbers", true));
		SceneHelper.SetField(survey, "questions", new SurveyQuestion[] {
			firstLesson,
			Make<SurveySessionLength>("SurveySessionLength", s, false, "m_questionKey", "session_length"),
			Make<SurveyStudyFrequency>("SurveyStudyFrequency", s, false, "m_questionKey", "study_frequency"),
			Make<SurveyWhyLearnChinese>("SurveyWhyLearnChinese", s, false, "m_questionKey", "why_learn_chinese"),
			Make<SurveyImprovements>("SurveyImprovements", s, false, "m_questionKey", "improvements") });
		Make<FirstTimeTest>("FirstTimeTest", root, false, "questions", PlacementQuestions());
		Help(root);

		// The tabs: the mobile ones that Controller uses, and the web ones that it hides.
		Transform mobileTabs = Child("mobileTabs", root);
		var tabs = new Toggle[4];
		string[] tabNames = { "dashboardToggle", "learnToggleMob", "quizToggleMob", "testToggleMob" };
		for (int i = 0; i < tabs.Length; i++) {
			tabs[i] = Make<Toggle>(tabNames[i], mobileTabs, true);
			SceneHelper.SetField(controller, tabNames[i], tabs[i]);
		}
		Tab(tabs, 0, on => { dashboard.gameObject.SetActive(on); dashboard.Open(on); });
		Tab(tabs, 1, on => { learn.gameObject.SetActive(on); learn.Open(on); });
		Tab(tabs, 2, on => { quiz.gameObject.SetActive(on); quiz.Open(on); });
		Tab(tabs, 3, on => { test.gameObject.SetActive(on); test.Open(on); });
		Transform webTabs = Child("webTabs", root);
		foreach (string name in new[] { "learnToggleWeb", "quizToggleWeb", "testToggleWeb" }) {
			SceneHelper.SetField(controller, name, Make<Toggle>(name, webTabs, true));
		}
		SceneHelper.SetField(controller, "mobileTabs", mobileTabs.gameObject);
		SceneHelper.SetField(controller, "webTabs", webTabs.gameObject);
		controller.gameObject.SetActive(true);
	}

	/// <summary>
	/// The lesson screen as its scene holds it: the grid lays the cards out in rows, holds the
	/// shuffle's spacers and carries the rectangle selection; the card template has a CanvasGroup, a
	/// LayoutElement and its selection trim.
	/// </summary>
	static void Lesson(Transform learn)
	{
		var lesson = Make<LessonScreen>("lessonScreen", learn, false, "introGuideAddress", Site + "intro-guide");
		var grid = Make<OverflowLayoutGroup>("cardParent", lesson.transform, true);
		((RectTransform)grid.transform).sizeDelta = new Vector2(560, 400);
		SceneHelper.SetField(lesson, "cardParent", grid.transform);
		SceneHelper.SetField(lesson, "rectSelect", grid.gameObject.AddComponent<RectSelect>());
		foreach (string spacer in new[] { "spacerA", "spacerB" }) {
			SceneHelper.SetField(lesson, spacer, Child(spacer, grid.transform, false).gameObject);
		}
		Make<WordInfo>("wordInfo", lesson.transform, false);
		var card = Make<Card>("cardPrefab", lesson.transform, false);
		card.gameObject.AddComponent<CanvasGroup>();
		card.gameObject.AddComponent<LayoutElement>();
		SceneHelper.SetField(card, "trims", new[] { Child("trim", card.transform).gameObject });
		SceneHelper.SetField(card, "infoButton", (RectTransform)Button("infoButton", card.transform, true, card.Info).transform);
		SceneHelper.SetField(lesson, "cardPrefab", card);
		// The pile and the hints to go to the quiz and the test are shown with the screen.
		SceneHelper.SetField(lesson, "pile", Make<CardPile>("pile", lesson.transform, true));
		foreach (string flash in new[] { "quizFlash", "testFlash" }) {
			SceneHelper.SetField(lesson, flash, Make<FlashingShadow>(flash, lesson.transform, true));
		}
		// The go-to-sentences popup stays active; Open shows its body.
		var popup = Make<GoToSentencesPopup>("popup", lesson.transform, true);
		SceneHelper.SetField(popup, "body", Child("body", popup.transform, false).gameObject);
		SceneHelper.SetField(lesson, "popup", popup);
	}

	/// <summary>
	/// The level cards in the mobile layout: one page of the scroll snap a card, a nav dot a card,
	/// one ConfirmSkip to ask before a skip. The card template is LevelProgress.prefab: its buttons
	/// call its own SetDisplay, and they and the coming-soon sign start hidden until Init picks one.
	/// </summary>
	static void Levels(Transform dashboard)
	{
		Make<ConfirmSkip>("ConfirmSkip", dashboard, false);
		var levels = Make<LevelProgress>("LevelProgress", dashboard, false, "snapEnabled", true);
		var snap = Make<HorizontalScrollSnap>("horizontalScrollSnap", levels.transform, true);
		var card = Make<SetDisplay>("levelCard", levels.transform, false, "openOnSnap", true);
		SceneHelper.SetField(card, "comingSoonObject", Child("comingSoonObject", card.transform, false).gameObject);
		SceneHelper.SetField(card, "newLevelPopup", Child("newLevelPopup", card.transform, false).gameObject);
		SceneHelper.SetField(card, "beginButton", Button("beginButton", card.transform, false, card.BeginLevel));
		SceneHelper.SetField(card, "continueButton", Button("continueButton", card.transform, false, card.BeginLevel));
		SceneHelper.SetField(card, "skipButton", Button("skipButton", card.transform, false, card.SkipToLevel));
		var detailToggle = Make<Toggle>("detailToggle", card.transform, true);
		SceneHelper.Join(detailToggle.onValueChanged, card.ToggleDisplay);
		SceneHelper.SetField(card, "detailToggle", detailToggle);
		var dot = Make<NavDot>("navDot", levels.transform, false, "fillSpeed", 4f, "horizontalScrollSnap", snap);
		SceneHelper.SetField(dot, "fillTransform", Child("fill", dot.transform));
		SceneHelper.Join(dot.gameObject.AddComponent<Button>().onClick, dot.Open);
		SceneHelper.SetField(levels, "prefab", card);
		SceneHelper.SetField(levels, "parent", snap.transform);
		SceneHelper.SetField(levels, "horizontalScrollSnap", snap);
		SceneHelper.SetField(levels, "navDot", dot);
		SceneHelper.SetField(levels, "navParent", Child("navParent", levels.transform));
		levels.gameObject.SetActive(true);
	}

	/// <summary>
	/// The help screens as the scene holds them, with blank pages and slides for the missing art. The
	/// mobile one (that sign-in opens) has a slide set of pages side by side for each of its full and
	/// intro guides, two pages a section, with a dot a section; the intro screen has four sets of
	/// slides, each stepped by its own buttons; the loading overlay shows a slideshow. The filling
	/// makes the index page, the header and each dot's fill.
	/// </summary>
	static void Help(Transform root)
	{
		var help = Make<MobileHelpScreen>("MobileHelpScreen", root, false, "dashCol", new Color(0.2f, 0.5f, 0.8f),
			"learnCol", new Color(0.2f, 0.7f, 0.4f), "quizCol", new Color(0.9f, 0.5f, 0.1f), "sentCol", new Color(0.6f, 0.3f, 0.7f));
		Transform h = help.transform;
		SceneHelper.SetField(help, "backButton", Button("backButton", h, true, help.Close).gameObject);
		Transform loading = Child("loadingObj", h);
		SceneHelper.SetField(help, "loadingObj", loading.gameObject);
		Make<Slideshow>("Slideshow", loading, true, "slides", Blanks(3), "playRate", 1f);
		string[] sections = { "Dash", "Learn", "Quiz", "Sent" };
		foreach (string set in new[] { "full", "intro" }) {
			Transform slides = Child(set + "SlidesObject", h);
			SceneHelper.SetField(help, set + "SlidesObject", slides.gameObject);
			var snap = Make<HorizontalScrollSnap>("scrollSnap", slides, true);
			for (int i = 0; i < 2 * sections.Length; i++) {
				Child("page", snap.transform).localPosition = new Vector3(100 * i, 0, 0);
			}
			SceneHelper.Join(snap.OnSelectionPageChangedEvent, set == "full" ? (UnityAction<int>)help.FullIndexChanged : help.IntroIndexChanged);
			SceneHelper.SetField(help, set + "ScrollSnap", snap);
			for (int i = 0; i < sections.Length; i++) {
				SceneHelper.SetField(help, set + sections[i] + "Dot", Make<MobileHelpDot>(sections[i] + "Dot", slides, true, "fillSpeed", 4f));
				if (i > 0) {
					SceneHelper.SetField(help, set + sections[i] + "Index", 2 * i);
				}
			}
			// The hint to swipe the intro sways until its page first changes.
			if (set == "intro") {
				SceneHelper.SetField(help, "introShake", Make<Shake>("swipeHint", slides, true, "axis", new Vector3(-1, 0, 0), "speed", 1f, "magnitude", 20f));
			}
		}

		var intro = Make<IntroScreen>("IntroScreen", root, false);
		foreach (string name in new[] { "dashboard", "learn", "quiz", "test" }) {
			var slides = Make<InfoSlides>(name, intro.transform, false, "slides", Blanks(3));
			foreach (string step in new[] { "prev", "next" }) {
				SceneHelper.SetField(slides, step, Button(step, slides.transform, true, step == "prev" ? (UnityAction)slides.Prev : slides.Next));
			}
			SceneHelper.SetField(intro, name, slides);
		}
		intro.gameObject.SetActive(true);
		Make<HelpScreen>("HelpScreen", root, false, "address", Site + "tutorial");
	}

	/// <summary>
	/// A tab turned on turns the others off (a toggle group), then opens its screen; turned off, it
	/// closes it.
	/// </summary>
	static void Tab(Toggle[] tabs, int index, Action<bool> open)
	{
		tabs[index].onValueChanged.AddListener(on => {
			if (on) {
				foreach (Toggle other in tabs) {
					if (other != tabs[index]) {
						other.isOn = false;
					}
				}
			}
			open(on);
		});
	}

	/// <summary>
	/// Blank sprites in place of the missing art.
	/// </summary>
	static Sprite[] Blanks(int count)
	{
		var sprites = new Sprite[count];
		for (int i = 0; i < count; i++) {
			sprites[i] = (Sprite)Activator.CreateInstance(typeof(Sprite), true);
		}
		return sprites;
	}

	static Text[] Texts(string name, int count, Transform parent)
	{
		var texts = new Text[count];
		for (int i = 0; i < count; i++) {
			texts[i] = Make<Text>(name, parent, true);
		}
		return texts;
	}

	/// <summary>
	/// One question screen with its own sentence displays, one per script it shows.
	/// </summary>
	static TestQuestion Question<T>(Transform parent) where T : TestQuestion
	{
		var type = new[] { SentenceDisplay.SentenceType.chinese, SentenceDisplay.SentenceType.pinyin,
			SentenceDisplay.SentenceType.english, SentenceDisplay.SentenceType.pinyin };
		string[] names = { "chineseDisplay", "pinyinDisplayA", "englishDisplay", "pinyinDisplay" };
		T question = Make<T>(typeof(T).Name, parent, false);
		for (int i = 0; i < names.Length; i++) {
			SceneHelper.SetField(question, names[i], Make<SentenceDisplay>(names[i], question.transform, true, "type", type[i]));
		}
		// An ordering question has its own word ordering, whose word template calls back to it.
		if (typeof(T) == typeof(WrittenPinyinOrderQuestion) || typeof(T) == typeof(AudioPinyinOrderQuestion)) {
			var ordering = Make<WordOrdering>("wordOrdering", question.transform, false);
			// A dragged word floats in the question, above the rows it leaves.
			SceneHelper.SetField(ordering, "wordPrefab", Make<WOWord>("wordPrefab", ordering.transform, false, "ordering", ordering, "floatingParent", question.transform));
			ordering.gameObject.SetActive(true);
			SceneHelper.SetField(question, "wordOrdering", ordering);
		}
		return question;
	}

	/// <summary>
	/// FirstTimeTest's own serialized classes are private, so they are built by reflection.
	/// </summary>
	static Array PlacementQuestions()
	{
		Type questionType = typeof(FirstTimeTest).GetNestedType("FTQuestion", BindingFlags.NonPublic);
		Type levelType = typeof(FirstTimeTest).GetNestedType("FTQuestionArray", BindingFlags.NonPublic);
		Array levels = Array.CreateInstance(levelType, Placement.Length);
		for (int l = 0; l < Placement.Length; l++) {
			Array questions = Array.CreateInstance(questionType, Placement[l].Length);
			for (int q = 0; q < questions.Length; q++) {
				object question = Activator.CreateInstance(questionType, true);
				string[] text = Placement[l][q];
				SceneHelper.SetField(question, "_question", text[0]);
				SceneHelper.SetField(question, "_correctAnswer", text[1]);
				SceneHelper.SetField(question, "_incorrectAnswerA", text[2]);
				SceneHelper.SetField(question, "_incorrectAnswerB", text[3]);
				questions.SetValue(question, q);
			}
			object level = Activator.CreateInstance(levelType, true);
			SceneHelper.SetField(level, "questions", questions);
			levels.SetValue(level, l);
		}
		return levels;
	}

	public static void BuildDiagnostic(string typeName)
	{
		BuildCore();
		Type type = typeof(DataManager).Assembly.GetType(typeName);
		if (type == null || !typeof(MonoBehaviour).IsAssignableFrom(type)) {
			throw new ArgumentException("No behaviour named " + typeName);
		}
		var go = new GameObject(typeName);
		go.SetActive(false);
		Component behaviour = go.AddComponent(type);
		string sample = Bucket + WordPrefix + SampleKey;
		switch (typeName) {
			case "AudioListTest":
				SceneHelper.SetField(behaviour, "bucketAddress", Bucket);
				break;
			case "AudioAccentTest":
				SceneHelper.SetField(behaviour, "bucketAddress", Bucket + WordPrefix);
				SceneHelper.SetField(behaviour, "ttsAddress", Tts + "?key=none");
				break;
			case "AudioFromS3Test":
				SceneHelper.SetField(behaviour, "address", sample + ".mp3");
				break;
			case "AudioSourceTest":
				foreach (string source in new[] { "aws", "sg" }) {
					SceneHelper.SetField(behaviour, source + "mp3", sample + ".mp3");
					SceneHelper.SetField(behaviour, source + "ogg", sample + ".ogg");
					SceneHelper.SetField(behaviour, source + "wav", sample + ".wav");
				}
				break;
		}
		go.SetActive(true);
	}
}
