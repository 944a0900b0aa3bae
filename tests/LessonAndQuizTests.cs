// The learn screen's cards and the quick quiz, on a lesson started through the lesson setup.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LessonAndQuizTests : AppTest
{
	LessonScreen lesson;
	Transform grid;
	CardPile pile;
	QuickQuiz quiz;

	/// <summary>The page's uid and the app's static user, lesson and selection outlive Player.Reset; a fresh start has none.</summary>
	/// <summary>Signs in as the full user and starts a level 1 lesson of ten cards (or all its unlearned words) as the dashboard does.</summary>
	void OpenLesson(bool allWords = false)
	{
		StartMain();
		SignIn("learner", "learner123");
		Run("call Dashboard.StartLesson 1");
		if (allWords) {
			Run("call LessonSetup.CountUp");
		}
		Run("call LessonSetup.StartLesson");
		lesson = Get<LessonScreen>();
		grid = Field<Transform>(lesson, "cardParent");
		pile = Field<CardPile>(lesson, "pile");
		quiz = Get<QuickQuiz>();
		EndShuffle();
	}

	/// <summary>Runs frames until the running shuffle (a coroutine of frames, no timer) ends.</summary>
	void EndShuffle()
	{
		while (Field<Coroutine>(lesson, "shuffleRoutine") != null) {
			Player.Frame();
		}
	}

	List<Card> Cards() => grid.Cast<Transform>().Select(t => t.GetComponent<Card>()).Where(c => c != null).ToList();

	static string P(Component c) => Player.PathOf(c.gameObject);

	/// <summary>Clicks the card with Ctrl held, as `hold` keeps a key down through the next command.</summary>
	void CtrlClick(Card c) => Run("hold LeftControl", "click " + P(c));

	static bool Trimmed(Card c) => Field<GameObject[]>(c, "trims")[0].activeSelf;

	JsonNode ServerLesson() => ServerUser(2)["sessions"].AsArray().SelectMany(s => s["lessons"].AsArray()).Last();

	/// <summary>A click flips a card and plays its word's clip from the bucket; a second click closes it; info shows the word.</summary>
	[Fact]
	public void FlipPlaysWordAudioAndInfoShowsWord()
	{
		OpenLesson();
		List<Card> cards = Cards();
		Assert.Equal(10, cards.Count);
		Assert.Equal(10, ServerLesson()["lesson_size"].GetValue<int>());
		var audio = Field<AudioManager>(lesson, "audio");
		var source = Field<AudioSource>(audio, "source");
		Card a = cards.First(c => c.word.chinese.Length == 2), b = cards.First(c => c != a);

		Run("click " + P(a));
		Assert.Same(a, lesson.flipped);
		Assert.True(Field<GameObject>(a, "back").activeSelf);
		Assert.False(Field<GameObject>(a, "front").activeSelf);
		// A bucket clip is half a second; text-to-speech of two characters would be longer.
		Assert.Equal(0.5f, source.clip.length, 3);
		Assert.False(source.isPlaying);

		Run("click " + P(b));
		Assert.Same(b, lesson.flipped);
		Assert.True(Field<GameObject>(a, "front").activeSelf);
		Run("click " + P(b));
		Assert.Null(lesson.flipped);
		Assert.True(Field<GameObject>(b, "front").activeSelf);
		Assert.Null(Field<AudioClip>(audio, "_c"));

		Card le = cards.Single(c => c.word.chinese == "了");
		Run("click " + P(le) + "/infoButton");
		var info = Get<WordInfo>();
		Assert.True(info.gameObject.activeSelf);
		Assert.Equal("了", Field<Text>(info, "word").text);
		Assert.Equal("<i>le;</i>  (marks a completed action)", Field<Text>(info, "details").text);
		Assert.True(Field<GameObject>(info, "functionObj").activeSelf);
		Assert.True(Field<GameObject>(info, "posObj").activeSelf);
		Assert.False(Field<GameObject>(info, "componentObj").activeSelf);
		Assert.False(Field<GameObject>(info, "notesObj").activeSelf);
		Assert.Empty(errors);
	}

	/// <summary>The bucket lacks this word's clip, so flipping its card plays text-to-speech of its characters.</summary>
	[Fact]
	public void MissingClipPlaysSpeech()
	{
		OpenLesson(true);
		Card card = Cards().Single(c => c.word.pinyin == "fēijīchǎng");
		Run("click " + P(card));
		AudioSource source = Field<AudioSource>(Field<AudioManager>(lesson, "audio"), "source");
		Assert.Equal(1f, source.clip.length, 3);
		Assert.True(source.isPlaying);
		Assert.All(errors, e => Assert.StartsWith("3", e));
	}

	/// <summary>One `wait` of three minutes reaches the test hint and the go-to-sentences popup.</summary>
	[Fact]
	public void LongWaitReachesTheTestHint()
	{
		OpenLesson();
		Assert.False(Field<GoToSentencesPopup>(lesson, "popup").hasBeenOpened);
		Run("wait 180");
		Assert.True(Field<GoToSentencesPopup>(lesson, "popup").hasBeenOpened);
		Assert.True(Field<FlashingShadow>(lesson, "testFlash").enabled);
		Assert.Empty(errors);
	}

	/// <summary>Shuffle reorders every card, or only the selected ones, counts once on the server, and a second call while running is ignored.</summary>
	[Fact]
	public void ShuffleMovesAllOrOnlySelectedCards()
	{
		OpenLesson();
		Random.InitState(3);
		List<Card> before = Cards();
		lesson.Shuffle();
		lesson.Shuffle();
		EndShuffle();
		List<Card> after = Cards();
		Assert.NotEqual(before, after);
		Assert.Equal(before.OrderBy(c => c.word.id), after.OrderBy(c => c.word.id));
		Assert.Equal(1, ServerLesson()["num_shuffles"].GetValue<int>());
		Assert.True(Field<RectSelect>(lesson, "rectSelect").interactable);
		Assert.False(Field<GameObject>(lesson, "shuffleText").activeSelf);

		foreach (int i in new[] { 1, 4, 6, 9 }) {
			CtrlClick(after[i]);
		}
		Run("call LessonScreen.Shuffle");
		EndShuffle();
		List<Card> third = Cards();
		for (int i = 0; i < 10; i++) {
			if (!new[] { 1, 4, 6, 9 }.Contains(i)) {
				Assert.Same(after[i], third[i]);
			}
		}
		Assert.Equal(2, ServerLesson()["num_shuffles"].GetValue<int>());
		Assert.Empty(errors);
	}

	/// <summary>Leaving the learn tab mid-shuffle puts every card back in the layout and hides the spacers.</summary>
	[Fact]
	public void ShuffleStoppedByLeavingTheTabRestoresTheGrid()
	{
		OpenLesson();
		Random.InitState(3);
		lesson.Shuffle();
		for (int i = 0; i < 4; i++) {
			Player.Frame();
		}
		Assert.NotNull(Field<Coroutine>(lesson, "moveRoutine"));
		Run("call LessonScreen.StartQuiz");
		Assert.Equal(10, Cards().Count);
		Assert.All(Cards(), c => Assert.False(c.GetComponent<LayoutElement>().ignoreLayout));
		Assert.False(Field<GameObject>(lesson, "spacerA").activeSelf);
		Assert.False(Field<GameObject>(lesson, "spacerB").activeSelf);
		Assert.Null(Field<Coroutine>(lesson, "shuffleRoutine"));
		Assert.Empty(errors);
	}

	/// <summary>Ctrl-click toggles a card's selection without flipping; a rectangle drag selects the covered cards, keeping the old ones only with Ctrl; a plain press clears.</summary>
	[Fact]
	public void CtrlClickAndRectangleSelectCards()
	{
		OpenLesson();
		List<Card> cards = Cards();
		CtrlClick(cards[0]);
		CtrlClick(cards[1]);
		CtrlClick(cards[0]);
		Assert.Equal(new[] { cards[1] }, LessonScreen.selectedCards);
		Assert.True(Trimmed(cards[1]));
		Assert.False(Trimmed(cards[0]));
		Assert.Null(lesson.flipped);

		// Rows of five cards, 100 wide; the press is at the grid's centre, where rows 1 and 2 meet
		// under the third card, so a box to the fourth card of row 2 covers the third and fourth.
		Run("drag " + P(grid) + " " + P(cards[8]));
		Assert.Equal(new[] { cards[7], cards[8] }, LessonScreen.selectedCards.OrderBy(c => cards.IndexOf(c)));
		Assert.False(Trimmed(cards[1]));
		Assert.False(Field<RectTransform>(Field<RectSelect>(lesson, "rectSelect"), "box").gameObject.activeSelf);

		Run("hold LeftControl", "drag " + P(grid) + " " + P(cards[0]));
		Assert.Equal(new[] { 0, 1, 2, 5, 6, 7, 8 }, LessonScreen.selectedCards.Select(c => cards.IndexOf(c)).OrderBy(i => i));

		Run("click " + P(grid));
		Assert.Empty(LessonScreen.selectedCards);
		Assert.All(cards, c => Assert.False(Trimmed(c)));
		Assert.Empty(errors);
	}

	/// <summary>Cards dragged to the pile leave the grid (one of the cards Ctrl-clicked with `hold` brings them all); dragging the pile returns its last card; a card dropped on the grid moves before the card under the pointer.</summary>
	[Fact]
	public void DragToPileAndReorderOnGrid()
	{
		OpenLesson();
		List<Card> cards = Cards();
		var count = Field<Text>(pile, "countText");
		Run("drag " + P(cards[0]) + " " + P(pile));
		Assert.Equal(new[] { cards[0] }, pile.pile);
		Assert.False(cards[0].interactable);
		Assert.Equal("1", count.text);

		CtrlClick(cards[1]);
		CtrlClick(cards[2]);
		Assert.Equal(new[] { cards[1], cards[2] }, LessonScreen.selectedCards);
		Run("drag " + P(cards[2]) + " " + P(pile));
		Assert.Equal(new[] { cards[0], cards[1], cards[2] }, pile.pile);
		Assert.Empty(LessonScreen.selectedCards);
		Assert.Equal("3", count.text);
		Assert.Equal(7, Cards().Count);

		Run("drag " + P(pile) + " " + P(cards[5]));
		Assert.Equal(new[] { cards[0], cards[1] }, pile.pile);
		Assert.Equal("2", count.text);
		Assert.True(cards[2].interactable);
		List<Card> grid1 = Cards();
		Assert.Equal(grid1.IndexOf(cards[5]) - 1, grid1.IndexOf(cards[2]));

		Run("drag " + P(cards[3]) + " " + P(cards[8]));
		List<Card> grid2 = Cards();
		List<Card> expected = grid1.Where(c => c != cards[3]).ToList();
		expected.Insert(expected.IndexOf(cards[8]), cards[3]);
		Assert.Equal(expected, grid2);
		Assert.Null(Reorderable.draggedObj);
		Assert.Empty(errors);
	}

	/// <summary>The quiz hint flashes after timeToQuiz, the test hint and popup after timeToPopup; ending the lesson hides both.</summary>
	[Fact]
	public void HintsFlashAfterTheirTimes()
	{
		OpenLesson();
		var quizFlash = Field<FlashingShadow>(lesson, "quizFlash");
		var testFlash = Field<FlashingShadow>(lesson, "testFlash");
		float start = Field<float>(lesson, "startTime");
		void RunTo(float t) { while (Time.time - start < t) Player.Frame(); }

		RunTo(Field<float>(lesson, "timeToQuiz") - 0.1f);
		Assert.False(quizFlash.enabled);
		RunTo(Field<float>(lesson, "timeToQuiz") + 0.5f);
		Assert.True(quizFlash.enabled);
		var alphas = new List<float>();
		for (int i = 0; i < 30; i++) {
			Player.Frame();
			alphas.Add(Field<Image>(quizFlash, "shadow").color.a);
		}
		Assert.True(alphas.Max() > 0.9f && alphas.Min() < 0.1f);

		RunTo(Field<float>(lesson, "timeToPopup") - 0.1f);
		Assert.False(testFlash.enabled);
		var popup = Field<GoToSentencesPopup>(lesson, "popup");
		Assert.False(Field<GameObject>(popup, "body").activeInHierarchy);
		RunTo(Field<float>(lesson, "timeToPopup") + 0.1f);
		Assert.True(testFlash.enabled);
		Assert.True(popup.hasBeenOpened && Field<GameObject>(popup, "body").activeInHierarchy);

		Run("call LessonScreen.EndLesson");
		Assert.False(quizFlash.enabled || testFlash.enabled);
		Assert.Equal(0f, Field<Image>(quizFlash, "shadow").color.a);
		Assert.Empty(errors);
	}

	int CorrectAnswer => Field<int>(quiz, "correctAnswer");

	static readonly KeyCode[] answerKeys = { KeyCode.LeftArrow, KeyCode.UpArrow, KeyCode.RightArrow };

	/// <summary>Two questions a card for five cards, answered by arrow keys and buttons, stats sent, blocks and results shown.</summary>
	[Fact]
	public void QuizAnsweredByKeysAndButtons()
	{
		OpenLesson();
		Run("call LessonScreen.StartQuiz");
		Assert.True(Field<GameObject>(quiz, "preQuizObject").activeInHierarchy);
		Run("call QuickQuiz.StartQuiz");
		var questions = Field<List<QuizQuestion>>(quiz, "quiz");
		Assert.Equal(10, questions.Count);
		List<Card> quizCards = questions.Select(q => q.card).Distinct().ToList();
		Assert.Equal(5, quizCards.Count);
		Assert.All(quizCards, c => Assert.Equal(2, questions.Count(q => q.card == c)));
		Assert.Equal(1, ServerLesson()["num_quizzes"].GetValue<int>());
		Assert.Equal(3, Blocks("upcoming"));

		for (int i = 0; i < 10; i++) {
			if (i % 2 == 0) {
				Run("key " + answerKeys[CorrectAnswer]);
			} else {
				Run("call QuickQuiz.Answer " + CorrectAnswer);
			}
			Assert.True(Field<GameObject>(quiz, "resultsDisplay").activeSelf);
			Assert.False(Field<Button>(quiz, "buttonA").interactable);
			Run(i % 2 == 0 ? "key DownArrow" : "call QuickQuiz.Continue");
			if (i == 0) {
				Assert.Equal(1, Blocks("known"));
				Assert.Equal(0, Blocks("unknown"));
				Assert.Equal(3, Blocks("upcoming"));
			}
		}

		Assert.False(QuickQuiz.quizRunning);
		Assert.True(Field<GameObject>(quiz, "postQuizObject").activeSelf);
		Assert.Equal("Congratulations! You answered 10 out of 10 questions correctly.", Field<Text>(quiz, "resultsTextA").text);
		Assert.StartsWith("We have ticked off", Field<Text>(quiz, "resultsTextB").text);
		Assert.Equal(0, Blocks("known") + Blocks("upcoming"));
		Assert.All(quizCards, c => Assert.True(c.isTicked));
		foreach (Card c in quizCards) {
			JsonNode stats = ServerUser(2)["words"].AsArray().Single(w => w["m_id"].GetValue<int>() == c.word.id);
			string[] answers = new[] { "translation", "tone", "pinyin" }.Select(k => (string)stats[k]).Where(s => s != null).ToArray();
			Assert.Equal(2, answers.Count(s => s.StartsWith("1")));
		}
		Assert.Empty(errors);
	}

	int Blocks(string row)
	{
		var duplicator = Field<Duplicator>(quiz, row);
		return duplicator.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf);
	}

	/// <summary>The score picks the results text; cards not ticked move to the front of the grid.</summary>
	[Theory]
	[InlineData(10, "Congratulations! You answered 10 out of 10 questions correctly.")]
	[InlineData(8, "Nice Job! You answered 8 out of 10 questions correctly.")]
	[InlineData(5, "You answered 5 out of 10 questions correctly.")]
	[InlineData(0, "You answered 0 out of 10 questions correctly.\nYou can improve your score by practicing the words more in the <color=#FFC31A>Learn Screen</color>")]
	public void QuizResultsAndUntickedCardsFirst(int right, string text)
	{
		OpenLesson();
		Run("call LessonScreen.StartQuiz", "call QuickQuiz.StartQuiz");
		List<Card> quizCards = Field<List<QuizQuestion>>(quiz, "quiz").Select(q => q.card).Distinct().ToList();
		for (int i = 0; i < 10; i++) {
			quiz.Answer(i < right ? CorrectAnswer : (CorrectAnswer + 1) % 3);
			quiz.Continue();
		}
		Player.RunUntilIdle();
		Assert.Equal(text, Field<Text>(quiz, "resultsTextA").text);
		Assert.Equal(Cards().Any(c => c.isTicked), Field<Text>(quiz, "resultsTextB").text.Length > 0);
		List<Card> unticked = quizCards.Where(c => !c.isTicked).ToList();
		Assert.Equal(unticked.OrderBy(c => c.word.id), Cards().Take(unticked.Count).OrderBy(c => c.word.id));
		Assert.Empty(errors);
	}

	/// <summary>In a review that mixes levels, each card's pinyin and translation questions have three distinct options, the answer in its place, though its level has few words in the lesson.</summary>
	[Fact]
	public void MixedLevelReviewGivesThreeOptions()
	{
		ServerUser(2)["words"].AsArray().Add(new JsonObject { ["m_id"] = 43, ["status"] = 1, ["next_revision"] = "2020-01-01T00:00:00.000Z", ["revision_step"] = 0 });
		StartMain();
		SignIn("learner", "learner123");
		Run("call Revision.BeginRevision", "call LessonSetup.StartLesson");
		List<Card> cards = Field<List<Card>>(Get<LessonScreen>(), "activeCards");
		Assert.Contains(cards, c => c.word.id == 43);
		foreach (Card c in cards) {
			string[] pinyin = new QuestionPinyin(c).GetOptions(1, false), translation = new QuestionTranslation(c).GetOptions(2, false);
			Assert.Equal((3, 3), (pinyin.Distinct().Count(), translation.Distinct().Count()));
			Assert.Equal((c.word.pinyin, c.word.firstEnglish), (pinyin[1], translation[2]));
		}
		Assert.Empty(errors);
	}

	/// <summary>The quiz takes the pile's cards, topped up to five from the grid, and empties the pile.</summary>
	[Theory]
	[InlineData(2)]
	[InlineData(6)]
	public void QuizUsesPileCardsToppedUpToFive(int inPile)
	{
		OpenLesson();
		List<Card> chosen = Cards().Take(inPile).ToList();
		foreach (Card c in chosen) {
			CtrlClick(c);
		}
		Run("call CardPile.AddToQuiz");
		Assert.Equal(inPile.ToString(), Field<Text>(pile, "countText").text);
		Run("call LessonScreen.StartQuiz", "call QuickQuiz.StartQuiz");
		List<Card> quizCards = Field<List<QuizQuestion>>(quiz, "quiz").Select(q => q.card).Distinct().ToList();
		Assert.Equal(System.Math.Max(5, inPile), quizCards.Count);
		Assert.Subset(quizCards.ToHashSet(), chosen.ToHashSet());
		Assert.Empty(pile.pile);
		Assert.Equal(10, Cards().Count);
		Assert.Empty(errors);
	}
}
