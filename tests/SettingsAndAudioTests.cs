using System;
using System.Reflection;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsAndAudioTests : AppTest
{
	static Word MakeWord(string pinyin, string chinese)
		=> new Word(JSON.Parse("{\"id\": 900, \"pinyin\": \"" + pinyin + "\", \"chinese\": \"" + chinese + "\", \"english\": \"x\"}"));

	static AudioManager NewAudioManager() => new GameObject("audio").AddComponent<AudioManager>();

	static AudioSource Source(Component owner) => Field<AudioSource>(owner, "source");

	/// <summary>Asks the streamer for a word's clip as AudioManager does and runs frames until it answers.</summary>
	static AudioClip Fetch(Word word)
	{
		AudioClip result = null;
		bool done = false;
		AudioStreamer.GetClipForWord(word, clip => { result = clip; done = true; });
		for (int i = 0; i < 20 && !done; i++) {
			Player.Frame();
		}
		Assert.True(done);
		return result;
	}

	/// <summary>Settings changed as the settings window's controls would are stored on the server and heard in the audio.</summary>
	[Fact]
	public void SettingsAreSavedToTheServerAndAppliedToAudio()
	{
		StartMain();
		SignIn("learner", "learner123");
		AudioManager audio = NewAudioManager();
		Run("call SettingsController.Mute true", "call SettingsController.Volume 0.5", "call SettingsController.AutoPlay false");

		var user = ServerUser(2);
		Assert.Equal(1, (int)user["mute"]);
		Assert.Equal(50, (int)user["volume"]);
		Assert.Equal(0, (int)user["autoplay"]);
		Assert.False(Field<Slider>(Get<SettingsController>(), "volumeSlider").interactable);
		AudioSource effects = Source(Get<SoundEffects>());
		Assert.True(effects.mute);
		Assert.Equal(0.35f, effects.volume, 3);
		Assert.True(Source(audio).mute);
		Assert.Equal(0.5f, Source(audio).volume, 3);

		audio.SetTarget(MakeWord("wǒ", "我"), SettingsController.autoPlay);
		Player.RunUntilIdle();
		Assert.False(audio.isPlaying);
		Assert.True(Field<CanvasGroup>(audio, "group").interactable);
		Assert.Empty(errors);
	}

	/// <summary>Before a user is set the defaults apply; signing in shows and applies the stored settings; each change sends them all.</summary>
	[Fact]
	public void StoredSettingsAreShownAtSignInAndSentWhole()
	{
		typeof(SettingsController).GetField("user", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		StartMain();
		AudioSource effects = Source(Get<SoundEffects>());
		Assert.False(effects.mute);
		Assert.Equal(0.7f, effects.volume, 3);

		SignIn("tester", "tester123");
		SettingsController settings = Get<SettingsController>();
		Assert.True(Field<Toggle>(settings, "muteToggle").isOn);
		Assert.False(Field<Toggle>(settings, "playAutomaticallyToggle").isOn);
		Slider slider = Field<Slider>(settings, "volumeSlider");
		Assert.Equal(0.5f, slider.value, 3);
		Assert.False(slider.interactable);
		Assert.True(effects.mute);
		Assert.Equal(0.35f, effects.volume, 3);

		Run("call SettingsController.Mute false");
		var user = ServerUser(16);
		Assert.Equal(0, (int)user["mute"]);
		Assert.Equal(50, (int)user["volume"]);
		Assert.Equal(0, (int)user["autoplay"]);
		Assert.True(slider.interactable);
		Assert.False(effects.mute);
		Assert.Empty(errors);
	}

	/// <summary>The settings toggle opens the settings; a click inside the window leaves them open, a click outside closes them.</summary>
	[Fact]
	public void ClickOutsideClosesSettings()
	{
		StartMain();
		SignIn("learner", "learner123");
		SettingsController settings = Get<SettingsController>();
		Toggle open = Field<Toggle>(settings, "settingsOpenToggle");
		Run("click " + Player.PathOf(open.gameObject));
		Assert.True(open.isOn);
		Run("click " + Player.PathOf(Field<Toggle>(settings, "muteToggle").gameObject));
		Assert.True(settings.gameObject.activeInHierarchy);
		Run("click Controller/mainScreen/Dashboard");
		Assert.False(open.isOn);
		Assert.False(settings.gameObject.activeInHierarchy);
		Assert.Empty(errors);
	}

	/// <summary>A word's clip comes from the bucket by pinyin, else from text-to-speech of its characters, and plays for its length.</summary>
	[Theory]
	[InlineData("Xiǎo Míng", "小明", 0.5f)]
	[InlineData("zzz", "我们好", 1f)]
	public void WordAudioComesFromBucketOrSpeechAndPlaysToTheEnd(string pinyin, string chinese, float length)
	{
		StartMain();
		AudioManager audio = NewAudioManager();
		audio.SetTarget(MakeWord(pinyin, chinese), true);
		for (int i = 0; i < 10 && !audio.isPlaying; i++) {
			Player.Frame();
		}
		Assert.True(audio.isPlaying);
		Assert.Equal(length, Source(audio).clip.length, 2);
		Assert.Same(Field<Sprite>(audio, "stopSprite"), Field<Image>(audio, "playImage").sprite);

		float start = Time.time;
		while (audio.isPlaying && Time.time - start < 5) {
			Player.Frame();
		}
		Assert.InRange(Time.time - start, length - 0.11f, length + 0.11f);
		Player.Frame();
		Assert.Equal(0f, Field<Slider>(audio, "slider").value);
		Assert.Same(Field<Sprite>(audio, "playSprite"), Field<Image>(audio, "playImage").sprite);
		Assert.All(errors, e => Assert.StartsWith("3", e));
	}

	/// <summary>The cache holds cacheLimit clips, answers a hit at once, and evicts (destroys) the least recently used.</summary>
	[Fact]
	public void CacheKeepsTheMostRecentClips()
	{
		StartMain();
		SceneHelper.Set<AudioStreamer>("cacheLimit", 2);
		AudioClip a = Fetch(MakeWord("wǒ", "我"));
		AudioClip b = Fetch(MakeWord("nǐ", "你"));
		AudioClip hit = null;
		AudioStreamer.GetClipForWord(MakeWord("wǒ", "另"), clip => hit = clip);
		Assert.Same(a, hit);

		Fetch(MakeWord("tā", "他"));
		Player.Frame();
		Assert.True(b == null);
		Assert.False(a == null);
		Assert.Same(a, Fetch(MakeWord("wǒ", "我")));
		AudioClip again = Fetch(MakeWord("nǐ", "你"));
		Assert.False(again == null);
		Assert.NotSame(b, again);
		Assert.Empty(errors);
	}

	/// <summary>A clip that arrives after a newer target's is not installed over it.</summary>
	[Fact]
	public void LateClipDoesNotReplaceTheNewerTarget()
	{
		StartMain();
		AudioClip ni = Fetch(MakeWord("nǐ", "你"));
		AudioManager audio = NewAudioManager();
		audio.SetTarget(MakeWord("wǒ", "我"), true);
		audio.SetTarget(MakeWord("nǐ", "你"), true);
		Player.RunUntilIdle();
		Assert.Same(ni, Source(audio).clip);
		Assert.Empty(errors);
	}

	/// <summary>When neither the bucket nor text-to-speech answers, the player stays unready and reports the failure.</summary>
	[Fact]
	public void NoClipLeavesThePlayerUnready()
	{
		StartMain();
		SceneHelper.Set<AudioStreamer>("ttsAddress", "http://127.0.0.1:" + server.Port + "/bucket/none?hl=zh");
		AudioManager audio = NewAudioManager();
		audio.SetTarget(MakeWord("zzz", "我们"), true);
		Player.RunUntilIdle();
		audio.Toggle();
		Player.Frame();
		Assert.False(audio.isPlaying);
		Assert.False(Field<CanvasGroup>(audio, "group").interactable);
		Assert.Contains(errors, e => e.StartsWith("4"));
	}

	/// <summary>An answer from the bucket or text-to-speech that is not audio is reported once, and the fetch still answers.</summary>
	[Theory]
	[InlineData("bucketAddress", "/api?", "3c")]
	[InlineData("ttsAddress", "/api?hl=zh", "4c")]
	public void UndecodableAnswerIsReportedOnce(string field, string path, string step)
	{
		StartMain();
		SceneHelper.Set<AudioStreamer>(field, "http://127.0.0.1:" + server.Port + path);
		Fetch(MakeWord("zzz", "我们"));
		Assert.Single(errors, e => e.StartsWith(step));
	}
}
