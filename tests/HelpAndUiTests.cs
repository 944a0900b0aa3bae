using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

public class HelpAndUiTests : AppTest
{
	static readonly string[] Sections = { "Dash", "Learn", "Quiz", "Sent" };
	static readonly Color Light = Color.white, Dark = Color.black, Red = Color.red, Green = Color.green;

	/// <summary>Makes T on an inactive object, sets the fields a scene would hold, then activates it.</summary>
	static T Make<T>(params object[] fields) where T : Component
	{
		var go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T component = go.AddComponent<T>();
		for (int i = 0; i < fields.Length; i += 2) {
			SceneHelper.SetField(component, (string)fields[i], fields[i + 1]);
		}
		go.SetActive(true);
		return component;
	}

	static Sprite[] Sprites(int count)
	{
		var sprites = new Sprite[count];
		for (int i = 0; i < count; i++) {
			sprites[i] = (Sprite)Activator.CreateInstance(typeof(Sprite), true);
		}
		return sprites;
	}

	static void AddPages(HorizontalScrollSnap snap, int count)
	{
		for (int i = 0; i < count; i++) {
			snap.AddChild(new GameObject("page"));
		}
	}

	static float Fill(Component dot) => Field<Transform>(dot, "fillTransform").localScale.x;

	static Image Graphic(Component owner, string name) => (Image)Field<Graphic>(owner, name);

	/// <summary>The help screen as its scene holds it: four section dots and twelve pages a slide set, sections at 3, 6 and 9, the scroll snaps reporting pages.</summary>
	static MobileHelpScreen SetUpHelp()
	{
		MobileHelpScreen help = Get<MobileHelpScreen>();
		foreach (string set in new[] { "full", "intro" }) {
			AddPages(Field<HorizontalScrollSnap>(help, set + "ScrollSnap"), 12);
			for (int i = 0; i < Sections.Length; i++) {
				SceneHelper.SetField(help, set + Sections[i] + "Dot", Make<MobileHelpDot>("fillSpeed", 10f));
				if (i > 0) {
					SceneHelper.SetField(help, set + Sections[i] + "Index", 3 * i);
				}
			}
		}
		Field<HorizontalScrollSnap>(help, "fullScrollSnap").OnSelectionPageChangedEvent.AddListener(help.FullIndexChanged);
		Field<HorizontalScrollSnap>(help, "introScrollSnap").OnSelectionPageChangedEvent.AddListener(help.IntroIndexChanged);
		SceneHelper.SetField(help, "dashCol", Red);
		SceneHelper.SetField(help, "quizCol", Green);
		return help;
	}

	/// <summary>Signing in opens the intro slides under the loading overlay; a section opens its page and dot; the index shows the guide.</summary>
	[Fact]
	public void HelpScreenOpensSectionsWithTheirDots()
	{
		StartMain();
		MobileHelpScreen help = SetUpHelp();
		SignIn("learner", "learner123");
		Assert.True(help.gameObject.activeSelf);
		Assert.True(Field<GameObject>(help, "loadingObj").activeSelf);
		Assert.False(Field<GameObject>(help, "backButton").activeSelf);
		Assert.True(Field<GameObject>(help, "introSlidesObject").activeSelf);
		Text header = Field<Text>(help, "headerText");
		Assert.Equal("Dashboard", header.text);
		Assert.Equal(1f, Fill(Field<MobileHelpDot>(help, "introDashDot")));

		Run("call MobileHelpScreen.OpenFullQuiz");
		Assert.True(Field<GameObject>(help, "fullSlidesObject").activeSelf);
		Assert.False(Field<GameObject>(help, "introSlidesObject").activeSelf);
		Assert.Equal(6, Field<HorizontalScrollSnap>(help, "fullScrollSnap").CurrentPage);
		Assert.Equal("Quick Quiz", header.text);
		Assert.Equal(Green, Field<Image>(help, "headerImage").color);
		Assert.Equal(1f, Fill(Field<MobileHelpDot>(help, "fullQuizDot")));
		Assert.Equal(0f, Fill(Field<MobileHelpDot>(help, "fullDashDot")));

		Run("call MobileHelpScreen.OpenIndex");
		Assert.True(Field<GameObject>(help, "indexObject").activeSelf);
		Assert.False(Field<GameObject>(help, "fullSlidesObject").activeSelf);
		Assert.True(Field<GameObject>(help, "backButton").activeSelf);
		Assert.False(Field<GameObject>(help, "loadingObj").activeSelf);
		Assert.Equal("Intro Guide", header.text);
		Assert.Equal(Red, Field<Image>(help, "headerImage").color);
		Assert.Empty(errors);
	}

	/// <summary>Each page belongs to exactly one section: its dot alone opens and the header names it.</summary>
	[Theory]
	[InlineData(2, 0, "Dashboard")]
	[InlineData(5, 1, "Learn")]
	[InlineData(6, 2, "Quick Quiz")]
	[InlineData(11, 3, "Smart Sentences")]
	public void PageSelectsItsSection(int page, int section, string title)
	{
		StartMain();
		MobileHelpScreen help = SetUpHelp();
		help.gameObject.SetActive(true);
		help.FullIndexChanged(page);
		Player.RunUntilIdle();
		for (int i = 0; i < Sections.Length; i++) {
			Assert.Equal(i == section ? 1f : 0f, Fill(Field<MobileHelpDot>(help, "full" + Sections[i] + "Dot")));
		}
		Assert.Equal(title, Field<Text>(help, "headerText").text);
	}

	/// <summary>The intro screen opens one slide set; its slides step forward and back (not before the first) and close after the last.</summary>
	[Fact]
	public void InfoSlidesStepAndCloseAfterTheLast()
	{
		var sets = new InfoSlides[4];
		Sprite[] slides = Sprites(3);
		for (int i = 0; i < sets.Length; i++) {
			sets[i] = Make<InfoSlides>("slides", slides);
		}
		IntroScreen intro = Make<IntroScreen>("dashboard", sets[0], "learn", sets[1], "quiz", sets[2], "test", sets[3]);
		intro.Open();
		intro.OpenQuiz();
		InfoSlides quiz = sets[2];
		Assert.True(quiz.gameObject.activeSelf);
		Assert.False(sets[1].gameObject.activeSelf);
		Image image = Field<Image>(quiz, "image");
		Button prev = Field<Button>(quiz, "prev");
		quiz.Prev();
		Assert.Same(slides[0], image.sprite);
		Assert.False(prev.interactable);
		quiz.Next();
		quiz.Next();
		Assert.Same(slides[2], image.sprite);
		Assert.True(prev.interactable);
		quiz.Next();
		Assert.False(quiz.gameObject.activeSelf);
		Assert.Empty(errors);
	}

	/// <summary>The slideshow shows each slide in turn for 1/playRate seconds, wrapping, by cross-fading its two images.</summary>
	[Fact]
	public void SlideshowCyclesTheSlides()
	{
		Sprite[] slides = Sprites(3);
		Slideshow show = Make<Slideshow>("slides", slides, "playRate", 2f);
		Image image1 = Field<Image>(show, "image1"), image2 = Field<Image>(show, "image2");
		var shown = new List<int>();
		var times = new List<float>();
		for (int i = 0; i < 80; i++) {
			Player.Frame();
			Sprite visible = image2.color.a > 0.5f ? image2.sprite : image1.sprite;
			int index = Array.IndexOf(slides, visible);
			if (shown.Count == 0 || shown[shown.Count - 1] != index) {
				shown.Add(index);
				times.Add(Time.time);
			}
		}
		Assert.True(shown.Count >= 6);
		for (int i = 1; i < shown.Count; i++) {
			Assert.Equal((shown[i - 1] + 1) % 3, shown[i]);
			if (i > 1) {
				Assert.InRange(times[i] - times[i - 1], 0.49f, 0.56f);
			}
		}
	}

	/// <summary>The help screen's tutorial opens its address in a new tab.</summary>
	[Fact]
	public void TutorialOpensInANewTab()
	{
		HelpScreen help = Make<HelpScreen>("address", "https://example.org/tutorial");
		TextWriter console = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		try {
			help.OpenTutorial();
		} finally {
			Console.SetOut(console);
		}
		Assert.Contains("OpenAddressNewTab: https://example.org/tutorial", output.ToString());
	}

	/// <summary>The stack layout sizes children from bottomScale to topScale and places them by alignment.</summary>
	[Theory]
	[InlineData(TextAnchor.MiddleLeft, 180, 90, 0, 60, 50, 40)]
	[InlineData(TextAnchor.UpperRight, 0, 60, 120, 120, 60, 0)]
	[InlineData(TextAnchor.LowerCenter, 90, 75, 60, 0, 40, 80)]
	public void StackLayoutPlacesChildren(TextAnchor alignment, float l0, float l1, float l2, float t0, float t1, float t2)
	{
		var stack = new GameObject("stack").AddComponent<StackLayoutGroup>();
		((RectTransform)stack.transform).sizeDelta = new Vector2(300, 200);
		stack.childAlignment = alignment;
		var children = new RectTransform[3];
		for (int i = 0; i < 3; i++) {
			children[i] = (RectTransform)new GameObject("child").transform;
			children[i].SetParent(stack.transform, false);
		}
		Player.Frame();
		float[] lefts = { l0, l1, l2 }, tops = { t0, t1, t2 };
		for (int i = 0; i < 3; i++) {
			Assert.Equal(120 + 30 * i, children[i].sizeDelta.x, 3);
			Assert.Equal(80 + 20 * i, children[i].sizeDelta.y, 3);
			Assert.Equal(lefts[i], children[i].offsetMin.x, 3);
			Assert.Equal(tops[i], -children[i].offsetMax.y, 3);
		}
	}

	/// <summary>The overflow layout fills a row, shares the spare width by flexible size, and wraps onto the next row.</summary>
	[Fact]
	public void OverflowLayoutWrapsChildren()
	{
		var grid = new GameObject("grid").AddComponent<OverflowLayoutGroup>();
		((RectTransform)grid.transform).sizeDelta = new Vector2(250, 300);
		grid.fixedDimension = 50;
		grid.spacing = new Vector2(10, 10);
		var children = new RectTransform[3];
		for (int i = 0; i < 3; i++) {
			var element = new GameObject("card").AddComponent<LayoutElement>();
			element.preferredWidth = 100;
			element.flexibleWidth = i == 1 ? 1 : 0;
			children[i] = (RectTransform)element.transform;
			children[i].SetParent(grid.transform, false);
		}
		Player.Frame();
		float[] lefts = { 0, 110, 0 }, widths = { 100, 140, 100 }, tops = { 0, 0, 60 };
		for (int i = 0; i < 3; i++) {
			Assert.Equal(lefts[i], children[i].offsetMin.x, 3);
			Assert.Equal(widths[i], children[i].sizeDelta.x, 3);
			Assert.Equal(tops[i], -children[i].offsetMax.y, 3);
			Assert.Equal(50f, children[i].sizeDelta.y, 3);
		}
	}

	/// <summary>A multi-graphic toggle paints label, icon, background and trim by on state, highlight and disabled.</summary>
	[Fact]
	public void MultiGraphicToggleTintsByState()
	{
		var toggle = Make<MultiGraphicToggle>("light", Light, "dark", Dark, "color", Red, "mid", Green);
		Image label = Graphic(toggle, "label"), icon = Graphic(toggle, "icon"), background = Graphic(toggle, "background"), trim = Graphic(toggle, "trim");
		Assert.Equal((Dark, Dark, Light, Red), (label.color, icon.color, background.color, trim.color));
		toggle.isOn = true;
		Assert.Equal((Light, Light, Red, Red), (label.color, icon.color, background.color, trim.color));
		toggle.isOn = false;
		PointerSimulator.Enter(toggle.gameObject);
		Assert.Equal((Light, Red), (label.color, background.color));
		toggle.interactable = false;
		Assert.Equal((Dark, Dark, Light, Green), (label.color, icon.color, background.color, trim.color));
	}

	/// <summary>An invert toggle swaps its two colours between its graphic groups by on state; highlight inverts; disabled uses its own.</summary>
	[Fact]
	public void InvertGraphicToggleSwapsColours()
	{
		Image a = new GameObject("a").AddComponent<Image>(), b = new GameObject("b").AddComponent<Image>();
		var toggle = Make<InvertGraphicToggle>("graphicsA", new Graphic[] { a }, "graphicsB", new Graphic[] { b },
			"colorA", Red, "colorB", Green, "disabledA", Dark, "disabledB", Light);
		Assert.Equal((Green, Red), (a.color, b.color));
		toggle.isOn = true;
		Assert.Equal((Red, Green), (a.color, b.color));
		PointerSimulator.Enter(toggle.gameObject);
		Assert.Equal((Green, Red), (a.color, b.color));
		toggle.interactable = false;
		Assert.Equal((Dark, Light), (a.color, b.color));
	}

	/// <summary>A multi-graphic button tints its target graphic and each secondary graphic from their own colour blocks.</summary>
	[Fact]
	public void MultiGraphicButtonTintsEveryGraphic()
	{
		Image second = new GameObject("second").AddComponent<Image>();
		var block = new ColorBlock { normalColor = Red, highlightedColor = Green, pressedColor = Dark, disabledColor = Light };
		var colours = new List<MultiGraphicButton.GraphicColor> { new MultiGraphicButton.GraphicColor { graphic = second, colorBlock = block } };
		var go = new GameObject("button");
		go.SetActive(false);
		Image target = go.AddComponent<Image>();
		var button = go.AddComponent<MultiGraphicButton>();
		SceneHelper.SetField(button, "secondaryColors", colours);
		button.colors = new ColorBlock { normalColor = Light, highlightedColor = Red, pressedColor = Green, disabledColor = Dark };
		go.SetActive(true);
		Assert.Equal((Light, Red), (target.color, second.color));
		PointerSimulator.Enter(go);
		Assert.Equal((Red, Green), (target.color, second.color));
		PointerSimulator.Down(go);
		Assert.Equal((Green, Dark), (target.color, second.color));
		PointerSimulator.Up(go);
		button.interactable = false;
		Assert.Equal((Dark, Light), (target.color, second.color));
	}

	/// <summary>Signing in shows the wait screen and locks input until the sign-in is done.</summary>
	[Fact]
	public void WaitScreenShowsWhileSigningIn()
	{
		StartMain();
		Run("type WPLogin.username learner", "type WPLogin.password learner123");
		WaitScreen wait = Get<WaitScreen>();
		GameObject screen = Field<GameObject>(wait, "waitObject");
		CanvasGroup group = Field<CanvasGroup>(wait, "group");
		GameObject main = Field<GameObject>(Get<Controller>(), "mainScreen");
		WaitScreen.Clear();
		Get<WPLogin>().Login();
		bool shown = false;
		for (int i = 0; i < 600 && !main.activeSelf; i++) {
			Player.Frame();
			shown |= screen.activeSelf && !group.interactable;
		}
		Player.RunUntilIdle();
		Assert.True(shown);
		Assert.False(screen.activeSelf);
		Assert.True(group.interactable);
		Assert.True(main.activeSelf);
		Assert.Empty(errors);
	}

	/// <summary>While the first course-data load waits for the API, the wait screen's lock keeps the tabs from switching.</summary>
	[Fact]
	public void TabsLockedWhileTheFirstLoadWaits()
	{
		server.Stop();
		StartMain();
		Toggle quiz = Field<Toggle>(Get<Controller>(), "quizToggleMob");
		Run("click Controller/mobileTabs/quizToggleMob");
		Assert.False(quiz.isOn);
		ApiServer again = ApiServer.Start(server.Port);
		try {
			Run("call APIInterface.RetryConnection", "click Controller/mobileTabs/quizToggleMob");
			Assert.True(quiz.isOn);
		} finally {
			again.Stop();
		}
	}

	/// <summary>Waits are counted by name; input unlocks only when every wait is removed; only a screened wait shows the screen.</summary>
	[Fact]
	public void WaitsAreCountedByName()
	{
		StartMain();
		WaitScreen wait = Get<WaitScreen>();
		GameObject screen = Field<GameObject>(wait, "waitObject");
		CanvasGroup group = Field<CanvasGroup>(wait, "group");
		WaitScreen.Clear();
		WaitScreen.AddWait("a");
		WaitScreen.AddWait("a");
		Assert.False(group.interactable);
		Assert.False(screen.activeSelf);
		WaitScreen.AddWaitWithScreen("b");
		Assert.True(screen.activeSelf);
		WaitScreen.RemoveWait("a");
		WaitScreen.RemoveWait("b");
		WaitScreen.RemoveWait("unknown");
		Assert.False(group.interactable);
		WaitScreen.RemoveWait("a");
		Assert.True(group.interactable);
		Assert.False(screen.activeSelf);
	}
}
