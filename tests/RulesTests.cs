/*
 * Checks PinyinComparer's comparing, tone marking and tone alternation, CML storage in PlayerPrefs
 * and resource files, and the JSON written by APIInterface requests and JSONReflector, without
 * building a scene. Written JSON is parsed with System.Text.Json, so it must be standard JSON.
 * Tests that change process-wide state, such as the current culture or RESOURCES_PATH, restore it
 * in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using JSONSharp;
using JSONSharp.Collections;
using JSONSharp.Values;
using MBS;
using Xunit;

public class RulesTests : AppTest
{
	/// <summary>ComparePinyin ignores case and spaces, compares each vowel run's vowels and tone, and says why it fails.</summary>
	[Theory]
	[InlineData("Nǐ hǎo", "nǐhǎo", false, null)]
	[InlineData("nǐhao", "nǐhǎo", true, null)]
	[InlineData("nǐhao", "nǐhǎo", false, "Non-matching accents")]
	[InlineData("hǎó", "hǎo", true, "Non-matching accents")]
	[InlineData("hǎoa", "hǎo", false, "Non-matching lengths")]
	[InlineData("nǐ", "ǐn", false, "Non-matching character type")]
	[InlineData("hǎo", "xǎo", false, "Non-matching character")]
	[InlineData("hǎon", "hǎno", false, "Vowel blocks of differing length")]
	[InlineData("hǎo", "hǎu", false, "Non-matching vowels")]
	public void ComparePinyinMatchesRunByRun(string a, string b, bool ignoreTone, string error)
	{
		// The rows show that case and spaces are ignored and that unmarked hao passes only with
		// ignoreTone. A run with two marks (ǎó) fails on accents even then. The rest fail on
		// length, consonant against vowel, consonant, run length (ǎo against ǎ) and vowel.
		string reported = null;
		// The callback fires only on failure, so a match leaves reported null.
		Assert.Equal(error == null, PinyinComparer.ComparePinyin(a, b, ignoreTone, e => reported = e));
		Assert.Equal(error, reported);
	}

	/// <summary>AddTone marks a vowel with tones 1-4, unmarks it for 0 and 5, and flags non-vowels and tones above 5.</summary>
	[Theory]
	[InlineData('o', 3, 'ǒ', false)]
	[InlineData('ǜ', 1, 'ǖ', false)]
	[InlineData('ó', 5, 'o', false)]
	[InlineData('n', 2, 'n', true)]
	[InlineData('a', 6, 'a', true)]
	public void AddToneShiftsVowels(char c, int tone, char expected, bool expectError)
	{
		// ǜ to ǖ shows a new tone replacing the old one; a non-vowel only sets err, while tone 6
		// also logs "Invalid tone: 6" to errors.
		Assert.Equal(expected, PinyinComparer.AddTone(c, tone, out bool err));
		Assert.Equal(expectError, err);
		Assert.Equal(tone > 5 ? new[] { "Invalid tone: 6" } : new string[0], errors);
	}

	/// <summary>AlternateTones changes the tone of min(changes, runs) vowel runs, marking the a, else e, else o, else the last vowel.</summary>
	[Theory]
	[InlineData("duō", 1, "2")]
	[InlineData("dōu", 1, "1")]
	[InlineData("guì", 1, "2")]
	[InlineData("xièxie", 2, "2,5")]
	[InlineData("nǐhǎo", 1, "1,3")]
	[InlineData("ài", 1, "0")]
	public void AlternateTonesMarksTheRightVowel(string pinyin, int changes, string markPositions)
	{
		// These are the allowed mark indexes, one per vowel run: duō's o (2) outranks u, guì takes
		// its last vowel (2), and xièxie the e of each run (2, 5).
		int[] marks = markPositions.Split(',').Select(int.Parse).ToArray();
		// Across ten seeds, each alternate must match with tones ignored and change exactly
		// min(changes, runs) characters, all at allowed indexes, so nǐhǎo with one change alters
		// index 1 or 3.
		for (int seed = 0; seed < 10; seed++) {
			UnityEngine.Random.InitState(seed);
			string alternate = PinyinComparer.AlternateTones(pinyin, changes);
			Assert.True(PinyinComparer.ComparePinyin(alternate, pinyin, true), alternate);
			int[] changed = Enumerable.Range(0, pinyin.Length).Where(i => alternate[i] != pinyin[i]).ToArray();
			Assert.Equal(Math.Min(changes, marks.Length), changed.Length);
			Assert.All(changed, i => Assert.Contains(i, marks));
		}
	}

	/// <summary>UnityCML round-trips its records through PlayerPrefs and reads a resource file.</summary>
	[Fact]
	public void UnityCmlSavesLoadsAndReadsResources()
	{
		var cml = new CML();
		// A value holding a semicolon and an equals sign must survive the save; the second node
		// added reads back with id 1.
		cml.AddNode()["word"] = "nǐ hǎo; a=b";
		cml.AddNode()["level"] = "2";
		Assert.True(cml.Save("settings"));
		var loaded = new CML();
		Assert.True(loaded.Load("settings"));
		Assert.Equal(cml.ToString(true), loaded.ToString(true));
		Assert.Equal("nǐ hǎo; a=b", loaded.Nodes[0]["word"]);
		Assert.Equal(1, loaded.Nodes[1].id);
		// Loading a key never saved returns false.
		Assert.False(new CML().Load("unsaved"));

		string folder = Path.Combine(dataPath, "Resources");
		Directory.CreateDirectory(Path.Combine(folder, "Config"));
		File.WriteAllText(Path.Combine(folder, "Config", "app.txt"), "id=4;name=demo\nid=7;name=other\n");
		// The resource folder is given through RESOURCES_PATH; each line becomes a node whose id
		// comes from its id field (4, 7), and a missing file gives no nodes.
		Environment.SetEnvironmentVariable("RESOURCES_PATH", folder);
		try {
			var fromFile = new UnityCML<CMLData>("Config/app");
			Assert.Equal(new[] { 4, 7 }, fromFile.Nodes.Select(n => n.id));
			Assert.Equal("other", fromFile.Nodes[1]["name"]);
			Assert.Empty(new UnityCML<CMLData>("Config/none").Nodes);
		} finally {
			Environment.SetEnvironmentVariable("RESOURCES_PATH", null);
		}
	}

	public enum Mood { Calm, Busy }

	/// <summary>
	/// The keys asserted below leave out Missing (a null string), Skipped (a long) and the public
	/// field, so those are not written; Unnamed (5, no Mood member) is written as "5".
	/// </summary>
	public class Sample
	{
		public int Count => -3;
		public float Ratio => 1.5f;
		public double Big => 1e21;
		public decimal Price => 2.50m;
		public byte Small => 7;
		public string Note => "say \"hi\" \\ a/b\n\t\u0001!";
		public bool Done => false;
		public Mood State => Mood.Busy;
		public Mood Unnamed => (Mood)5;
		public int[] Ids => new[] { 1, 2 };
		public object[] Mixed => new object[] { "a", null, 2.5 };
		public string Missing => null;
		public long Skipped => 5;
		public int field = 9;
	}

	/// <summary>A request built as the app builds it, with every value class, parses as the JSON it was given.</summary>
	[Fact]
	public void RequestValuesWriteValidJson()
	{
		// Fields sit at the top level beside type and category; the array's null must be written
		// as JSON null.
		JSONValue request = APIInterface.CreateRequest("user", "login", new Dictionary<string, JSONValue> {
			{ "username", new JSONStringValue("a\"b\\c/d\n") },
			{ "uid", new JSONNumberValue(16) },
			{ "score", new JSONNumberValue(0.25f) },
			{ "ok", new JSONBoolValue(true) },
			{ "ids", new JSONArrayCollection(new List<JSONValue> { new JSONNumberValue(1.5), null }) },
		});
		JsonNode json = JsonNode.Parse(request.ToString());
		Assert.Equal("login", (string)json["category"]);
		Assert.Equal("a\"b\\c/d\n", (string)json["username"]);
		Assert.Equal(16, (int)json["uid"]);
		Assert.Equal(0.25, (double)json["score"]);
		Assert.True((bool)json["ok"]);
		Assert.Equal("[1.5,null]", json["ids"].ToJsonString());
		Assert.True(JsonNode.DeepEquals(json, JsonNode.Parse(request.PrettyPrint())));
	}

	/// <summary>JSONReflector writes supported public properties (also under a comma-decimal culture) and leaves out the rest.</summary>
	[Fact]
	public void ReflectorWritesSupportedProperties()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// de-DE writes 1.5 as 1,5, so parsing Ratio back as 1.5 shows numbers are written
		// regardless of the current culture.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		string text, pretty;
		try {
			var reflector = new JSONReflector(new Sample());
			text = reflector.ToString();
			pretty = reflector.PrettyPrint();
		} finally {
			CultureInfo.CurrentCulture = culture;
		}
		JsonObject json = JsonNode.Parse(text).AsObject();
		Assert.Equal(new[] { "Count", "Ratio", "Big", "Price", "Small", "Note", "Done", "State", "Unnamed", "Ids", "Mixed" }, json.Select(p => p.Key));
		Assert.Equal(-3, (int)json["Count"]);
		Assert.Equal(1.5, (double)json["Ratio"]);
		Assert.Equal(1e21, (double)json["Big"]);
		Assert.Equal(2.5m, (decimal)json["Price"]);
		Assert.Equal(7, (int)json["Small"]);
		Assert.Equal("say \"hi\" \\ a/b\n\t!", (string)json["Note"]);
		Assert.False((bool)json["Done"]);
		Assert.Equal("Busy", (string)json["State"]);
		Assert.Equal("5", (string)json["Unnamed"]);
		Assert.Equal("[1,2]", json["Ids"].ToJsonString());
		Assert.Equal("[\"a\",null,2.5]", json["Mixed"].ToJsonString());
		Assert.True(JsonNode.DeepEquals(json, JsonNode.Parse(pretty)));
	}
}
