using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

	static float Fill(Component dot) => Field<Transform>(dot, "fillTransform").localScale.x;

	static Image Graphic(Component owner, string name) => (Image)Field<Graphic>(owner, name);

	/// <summary>The fill of each of a slide set's section dots, in section order.</summary>
	static float[] Fills(MobileHelpScreen help, string set) => Sections.Select(s => Fill(Field<MobileHelpDot>(help, set + s + "Dot"))).ToArray();

	/// <summary>Signing in opens the intro slides at the dashboard under the loading overlay; a section opens its page and dot; the index shows the guide; close hides it.</summary>
	[Fact]
	public void HelpScreenOpensSectionsWithTheirDots()
	{
		StartMain();
		SignIn("learner", "learner123");
		MobileHelpScreen help = Get<MobileHelpScreen>();
		Text header = Field<Text>(help, "headerText");
		Image image = Field<Image>(help, "headerImage");
		Assert.True(Field<GameObject>(help, "loadingObj").activeInHierarchy);
		Assert.False(Field<GameObject>(help, "backButton").activeSelf);
		Assert.Equal("Dashboard", header.text);
		Assert.Equal(new[] { 1f, 0f, 0f, 0f }, Fills(help, "intro"));
		Color dashboard = image.color;

		Run("call MobileHelpScreen.OpenFullQuiz");
		Assert.False(Field<GameObject>(help, "introSlidesObject").activeSelf);
		Assert.Equal("Quick Quiz", header.text);
		Assert.NotEqual(dashboard, image.color);
		Assert.Equal(new[] { 0f, 0f, 1f, 0f }, Fills(help, "full"));

		Run("call MobileHelpScreen.OpenIndex");
		Assert.True(Field<GameObject>(help, "indexObject").activeInHierarchy);
		Assert.Equal("Intro Guide", header.text);
		Run("call MobileHelpScreen.Close");
		Assert.False(help.gameObject.activeSelf);
		Assert.Empty(errors);
	}

	/// <summary>A swipe to the left turns the intro one page on, so from the last dashboard page it shows Learn and moves the filled dot; one to the right turns back.</summary>
	[Fact]
	public void SwipeTurnsToTheNextSection()
	{
		StartMain();
		SignIn("learner", "learner123");
		MobileHelpScreen help = Get<MobileHelpScreen>();
		const string page = "Controller/MobileHelpScreen/introSlidesObject/scrollSnap/page";
		Run("drag " + page + "[2] " + page);
		Assert.Equal("Dashboard", Field<Text>(help, "headerText").text);
		Run("drag " + page + "[2] " + page);
		Assert.Equal("Learn", Field<Text>(help, "headerText").text);
		Assert.Equal(new[] { 0f, 1f, 0f, 0f }, Fills(help, "intro"));
		Run("drag " + page + " " + page + "[2]");
		Assert.Equal("Dashboard", Field<Text>(help, "headerText").text);
		Assert.Empty(errors);
	}

	/// <summary>The intro screen opens the learn slides at the first (back not interactable); next steps through them and closes them after the last.</summary>
	[Fact]
	public void InfoSlidesStepAndCloseAfterTheLast()
	{
		StartMain();
		Run("call IntroScreen.OpenLearn");
		InfoSlides learn = Field<InfoSlides>(Get<IntroScreen>(), "learn");
		Sprite[] slides = Field<Sprite[]>(learn, "slides");
		Image image = Field<Image>(learn, "image");
		Button prev = Field<Button>(learn, "prev");
		Assert.True(learn.gameObject.activeInHierarchy);
		Assert.Same(slides[0], image.sprite);
		Assert.False(prev.interactable);
		for (int i = 1; i < slides.Length; i++) {
			Run("click Controller/IntroScreen/learn/next");
			Assert.Same(slides[i], image.sprite);
		}
		Assert.True(prev.interactable);
		Run("click Controller/IntroScreen/learn/next");
		Assert.False(learn.gameObject.activeSelf);
		Assert.Empty(errors);
	}

	/// <summary>The loading overlay's slideshow shows each slide in turn for 1/playRate seconds of game time, wrapping, by cross-fading its two images.</summary>
	[Fact]
	public void SlideshowCyclesTheSlides()
	{
		StartMain();
		SignIn("learner", "learner123");
		Slideshow show = Get<Slideshow>();
		Sprite[] slides = Field<Sprite[]>(show, "slides");
		float seconds = 1 / Field<float>(show, "playRate");
		Image image1 = Field<Image>(show, "image1"), image2 = Field<Image>(show, "image2");
		var shown = new List<int>();
		var times = new List<float>();
		for (int i = 0; i < 2 * slides.Length * seconds / Time.deltaTime; i++) {
			Player.Frame();
			Sprite visible = image2.color.a > 0.5f ? image2.sprite : image1.sprite;
			int index = Array.IndexOf(slides, visible);
			if (shown.Count == 0 || shown[shown.Count - 1] != index) {
				shown.Add(index);
				times.Add(Time.time);
			}
		}
		Assert.True(shown.Count >= 2 * slides.Length - 1);
		for (int i = 1; i < shown.Count; i++) {
			Assert.Equal((shown[i - 1] + 1) % slides.Length, shown[i]);
			if (i > 1) {
				Assert.InRange(times[i] - times[i - 1], seconds - 0.01f, seconds + Time.deltaTime + 0.01f);
			}
		}
	}

	/// <summary>The help screen's tutorial opens the tutorial page of the site's address in a new tab.</summary>
	[Fact]
	public void TutorialOpensInANewTab()
	{
		Environment.SetEnvironmentVariable("SITE_ADDRESS", "http://site.test/");
		TextWriter console = Console.Out;
		var output = new StringWriter();
		try {
			StartMain();
			Console.SetOut(output);
			Run("call HelpScreen.OpenTutorial");
		} finally {
			Console.SetOut(console);
			Environment.SetEnvironmentVariable("SITE_ADDRESS", null);
		}
		Assert.Contains("OpenAddressNewTab: http://site.test/tutorial", output.ToString());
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
		WaitScreen.AddWaitWithScreen("c");
		WaitScreen.AddWaitWithScreen("c");
		WaitScreen.RemoveWait("c");
		WaitScreen.RemoveWait("c");
		Assert.False(screen.activeSelf);
	}
}
