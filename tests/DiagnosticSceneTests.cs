/*
 * Builds each diagnostic scene through AppStart.BuildDiagnostic, drives it with keys, clicks,
 * drags, typing and method calls, and reads its Text components by path, checking them against the
 * test server's seed data. Every test ends by asserting errors is empty, so anything recorded
 * there fails it even when the shown result is right.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class DiagnosticSceneTests : AppTest
{
	static string TextAt(string path) => Player.FindPath(path).GetComponent<Text>().text;

	/// <summary>The audio audit asks the start's bucket for every word and sentence and writes a CSV of each, with the clips the seed names as missing.</summary>
	[Fact]
	public void AudioAuditWritesCsvFromThisMachinesBucket()
	{
		// The comma and quote in this pinyin force a quoted CSV field with the quote doubled,
		// which the check below expects.
		server.State["words"].AsArray().Add(new JsonObject { ["id"] = 999, ["pinyin"] = "a,\"b", ["level"] = 0 });
		AppStart.BuildDiagnostic("AudioListTest");
		Player.RunUntilIdle();
		// Each refresh writes one line per word pinyin or sentence id, ending in found or missing,
		// under dataPath/MissingFiles.
		Run("call AudioListTest.RefreshWords", "call AudioListTest.RefreshSentences");

		string folder = Path.Combine(dataPath, "MissingFiles");
		string[] words = File.ReadAllLines(Path.Combine(folder, "Words.csv"));
		// The 49 includes the word added above; the label and the 49 rows under wordParent agree
		// with the file.
		Assert.Equal(49, words.Length);
		Assert.Equal(new[] { "fēijīchǎng,missing" }, words.Where(l => l.EndsWith(",missing")));
		Assert.Contains("Xiǎo Míng,found", words);
		Assert.Contains("\"a,\"\"b\",found", words);
		string[] sentences = File.ReadAllLines(Path.Combine(folder, "Sentences.csv"));
		Assert.Equal(24, sentences.Length);
		Assert.Equal(new[] { "13,missing" }, sentences.Where(l => l.EndsWith(",missing")));
		Assert.Contains("1,found", sentences);
		Assert.Equal("Words 49/49 - 1 missing", TextAt("AudioListTest/wordText"));
		Assert.Equal("Sentences 24/24 - 1 missing", TextAt("AudioListTest/sentenceText"));
		Assert.Equal(49, Player.FindPath("AudioListTest/wordParent").transform.childCount);
		Assert.Empty(errors);
	}

	/// <summary>Each other diagnostic scene, built by the start, shows its own result.</summary>
	[Theory]
	[InlineData("CacheTest")]
	[InlineData("ClickTest")]
	[InlineData("BoundsTest")]
	[InlineData("DebugImageTest")]
	[InlineData("AlternatePinyinTest")]
	[InlineData("AudioSourceTest")]
	[InlineData("AudioAccentTest")]
	[InlineData("AudioFromS3Test")]
	[InlineData("AudioConnectionTest")]
	[InlineData("AudioTest")]
	[InlineData("DatabaseTest")]
	public void SceneShowsItsResult(string scene)
	{
		var logs = new List<string>();
		// Gathers every logged message; only the AudioTest case reads it.
		Application.LogCallback log = (message, stack, type) => logs.Add(message);
		Application.logMessageReceived += log;
		AppStart.BuildDiagnostic(scene);
		Player.RunUntilIdle();
		switch (scene) {
			case "CacheTest":
				Assert.Equal("[Empty]", TextAt("CacheTest/output"));
				// Up, Left, Up shows two entries, left before up, not three.
				Run("key UpArrow", "key LeftArrow", "key UpArrow");
				Assert.Equal("<, ^", TextAt("CacheTest/output"));
				break;
			case "ClickTest":
				PointerSimulator.Click(Player.FindPath("ClickTest"));
				Assert.Equal("Clicked", TextAt("ClickTest/text"));
				Assert.Equal(Color.green, Player.FindPath("ClickTest/image").GetComponent<Image>().color);
				// Running until idle returns the clicked green state to Idle and white.
				Player.RunUntilIdle();
				Assert.Equal("Idle", TextAt("ClickTest/text"));
				Assert.Equal(Color.white, Player.FindPath("ClickTest/image").GetComponent<Image>().color);
				break;
			case "BoundsTest":
				new GameObject("target").transform.position = new Vector3(30, 40, 0);
				Vector3 start = Player.FindPath("BoundsTest").transform.position;
				// The drag logs its three events, each after a number, yet the object ends back
				// where it started.
				Run("drag BoundsTest target");
				Assert.Matches(@"^[\d.,]+: BeginDrag\n[\d.,]+: Drag\n[\d.,]+: EndDrag\n$", TextAt("BoundsTest/outputText"));
				Assert.Equal(start, Player.FindPath("BoundsTest").transform.position);
				break;
			case "DebugImageTest":
				Run("key Keypad2");
				Assert.Equal("2", TextAt("DebugImageTest/output"));
				break;
			case "AlternatePinyinTest":
				// Seeding makes the run repeatable; the alternate must match nǐhǎo with tones
				// ignored yet differ at both marked vowels, indexes 1 and 3.
				UnityEngine.Random.InitState(3);
				Run("call AlternatePinyinTest.AlternatePinyin nǐhǎo");
				Assert.Equal("n ǐ h ǎo", TextAt("AlternatePinyinTest/spacedText"));
				Assert.Equal("n i h ao", TextAt("AlternatePinyinTest/strippedText"));
				string alternate = TextAt("AlternatePinyinTest/alternateText");
				Assert.True(PinyinComparer.ComparePinyin(alternate, "nǐhǎo", true));
				Assert.NotEqual('ǐ', alternate[1]);
				Assert.NotEqual('ǎ', alternate[3]);
				break;
			case "AudioSourceTest":
				Run("call AudioSourceTest.AWSMP3");
				Assert.EndsWith("/bucket/Pinyin/MP3/nǐ.mp3\n1d. Clip Found, Playing\n", TextAt("AudioSourceTest/output"));
				break;
			case "AudioAccentTest":
				var accent = Get<AudioAccentTest>();
				var cache = Field<Dictionary<string, AudioClip>>(accent, "cache");
				Assert.Equal(new[] { "test" }, cache.Keys);
				Assert.Equal(1.25f, cache["test"].length, 3);
				Assert.Equal(1, Field<CacheQueue<string>>(accent, "cacheQueue").Count);
				break;
			case "AudioFromS3Test":
				Assert.Equal("Retrieved", TextAt("AudioFromS3Test/output"));
				break;
			case "AudioConnectionTest":
				Run("call AudioConnectionTest.Check");
				// An empty input writes nothing; after typing nǐ, Check reports the clip found.
				Assert.Equal("", TextAt("AudioStreamer/output"));
				Run("type AudioConnectionTest.inputField nǐ", "call AudioConnectionTest.Check");
				Assert.EndsWith("2e. Clip found for Key in Bucket\n", TextAt("AudioStreamer/output"));
				break;
			case "AudioTest":
				// The server stub answers audio/get with /bucket/folder/id.wav, so this address
				// means folder test, id 0.
				Assert.Contains("http://127.0.0.1:" + server.Port + "/bucket/test/0.wav", logs);
				break;
			case "DatabaseTest":
				// forceMemorised ranks words as Memorised when forced or at status 2, Learned at
				// status 1, else Learning, and marks user 16's first word as forced.
				Assert.Equal("1: Memorised\n2: Memorised\n4: Learned\n3: Learning\n", TextAt("DatabaseTest/output"));
				Assert.Equal(1, (int)ServerUser(16)["words"][0]["force_memorised"]);
				break;
		}
		Application.logMessageReceived -= log;
		Assert.Empty(errors);
	}
}
