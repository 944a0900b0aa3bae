/*
 * Checks which word and sentence audio clips exist in remote storage and writes the results to CSV
 * files on disk. Each refresh first pulls an id list through APIInterface, then requests one clip
 * per distinct id in turn and adds a result row to the UI for each. Counters in the header text
 * track progress and misses. When every check is done, a name-to-found table goes to a CSV under
 * dumpFolder and that folder is opened.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class AudioListTest : MonoBehaviour
{
	#region Fields
	[SerializeField] private AudioTestResult prefab = default;
	[SerializeField] private Transform wordParent = default;
	[SerializeField] private Transform sentenceParent = default;
	[SerializeField] private Text wordText = default;
	[SerializeField] private Text sentenceText = default;

	private List<AudioTestResult> wordResults = new List<AudioTestResult>();
	private List<AudioTestResult> sentenceResults = new List<AudioTestResult>();

	/// <summary>
	/// A clip address is bucketAddress + prefix + escaped text + ".mp3", so each prefix must end
	/// with a slash.
	/// </summary>
	[SerializeField] private string bucketAddress = "https://storage.example/audio-bucket/Audio/";
	private string wordPrefix = "Pinyin/MP3/";
	private string sentencePrefix = "Sentences/MP3/";
	#endregion

	#region Properties
	/// <summary>
	/// Ends with a separator so a file name can be appended directly, as OutputData does.
	/// </summary>
	private string dumpFolder { get { return Application.persistentDataPath + Path.DirectorySeparatorChar + "MissingFiles" + Path.DirectorySeparatorChar; } }
	#endregion

	#region MonoBehaviour
	private void Start()
	{
		Application.logMessageReceived += HandleLog;
	}

	private void OnDestroy()
	{
		Application.logMessageReceived -= HandleLog;
	}
	#endregion

	#region Publics

	public void RefreshWords()
	{
		StartCoroutine(RefreshWordsRoutine());
	}

	/// <summary>
	/// Old rows are cleared first, and the folder opens only after the CSV has been written,
	/// because the check is awaited to completion.
	/// </summary>
	private IEnumerator RefreshWordsRoutine()
	{
		ClearWords();
		yield return StartCoroutine(Words());
		Application.OpenURL("file:///" + dumpFolder);
	}

	private void ClearWords()
	{
		foreach (AudioTestResult result in wordResults)
		{
			Destroy(result.gameObject);
		}
		wordResults.Clear();
	}

	private IEnumerator Words()
	{
		List<string> words = new List<string>();
		// The success callback collects each child's "pinyin" value. Errors are only logged, so
		// the steps below run on whatever was collected.
		yield return APIInterface.RequestRoutine(APIInterface.CreateRequest("debug", "words"),
			d => { foreach (string w in d.Childs.Select(c => c["pinyin"].Value)) words.Add(w); },
			error => { Debug.LogError(error); });

		Dictionary<string, bool> table = new Dictionary<string, bool>();

		// The count uses distinct values, e.g. five entries with one repeat give "/4".
		string total = "/" + words.Distinct().Count().ToString();
		wordText.text = "Words 0" + total;
		int completed = 0;
		int missing = 0;
		foreach (string word in words.Distinct())
		{
			// Yielding on each check runs the requests one after another, so the counters and the
			// row order follow the word order.
			yield return StartCoroutine(ClipExists(wordPrefix, word, delegate (bool exists)
			{
				AudioTestResult result = Instantiate(prefab);
				result.gameObject.SetActive(true);
				result.transform.SetParent(wordParent, false);
				result.Init(word, exists);
				wordResults.Add(result);
				completed++;
				if (!exists) missing++;
				// After three of four checks with one miss, for example, this reads "Words 3/4 - 1
				// missing".
				wordText.text = "Words " + completed + total;
				if (missing > 0) wordText.text += " - " + missing + " missing";
				// The loop walks distinct words, so Add never meets a duplicate key.
				table.Add(word, exists);
			}));
		}

		OutputData("Words", table);
	}

	public void RefreshSentences()
	{
		StartCoroutine(RefreshSentencesRoutine());
	}

	private IEnumerator RefreshSentencesRoutine()
	{
		ClearSentences();
		yield return StartCoroutine(Sentences());
		Application.OpenURL("file:///" + dumpFolder);
	}

	private void ClearSentences()
	{
		foreach (AudioTestResult result in sentenceResults)
		{
			Destroy(result.gameObject);
		}
		sentenceResults.Clear();
	}

	private IEnumerator Sentences()
	{
		List<string> sentences = new List<string>();
		yield return APIInterface.RequestRoutine(APIInterface.CreateRequest("debug", "sentences"),
			d => { foreach (string w in d.Childs.Select(c => c["s_id"].Value)) sentences.Add(w); },
			error => { Debug.LogError(error); });

		Dictionary<string, bool> table = new Dictionary<string, bool>();

		string total = "/" + sentences.Distinct().Count().ToString();
		sentenceText.text = "Sentences 0" + total;
		int completed = 0;
		int missing = 0;
		foreach (string sentence in sentences.Distinct())
		{
			yield return StartCoroutine(ClipExists(sentencePrefix, sentence, delegate (bool exists)
			{
				AudioTestResult result = Instantiate(prefab);
				result.gameObject.SetActive(true);
				result.transform.SetParent(sentenceParent, false);
				result.Init(sentence, exists);
				sentenceResults.Add(result);
				completed++;
				if (!exists) missing++;
				sentenceText.text = "Sentences " + completed + total;
				if (missing > 0) sentenceText.text += " - " + missing + " missing";
				table.Add(sentence, exists);
			}));
		}

		OutputData("Sentences", table);
	}

	IEnumerator ClipExists(string prefix, string text, Action<bool> OnFinished)
	{
		// Escaping keeps spaces and other reserved characters in the text from breaking the path.
		string fullAddress = bucketAddress + prefix + WWW.EscapeURL(text) + ".mp3";
		using UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(fullAddress, AudioType.MPEG);
		yield return www.Send();

		// Integer division gives the status class, e.g. 404 / 100 = 4. Any class but 2 counts as
		// missing, 0 (no response arrived) among them.
		long httpResponseCategory = www.responseCode / 100;
		if (httpResponseCategory != 2)
		{
			OnFinished(false);
		}
		else
		{
			// If the callback throws while handling true, it is called again with false.
			try
			{
				OnFinished(true);
			}
			catch
			{
				OnFinished(false);
			}
		}
	}

	#endregion

	#region Private

	private void HandleLog(string message, string stackTrace, LogType type)
	{
		if (type == LogType.Error)
		{

		}
	}

	private void OutputData(string name, Dictionary<string, bool> data)
	{
		try
		{
			if (!Directory.Exists(dumpFolder))
			{
				Directory.CreateDirectory(dumpFolder);
			}
			// Any earlier file of the same name is deleted and replaced, and any IO error is
			// logged rather than thrown.
			string path = dumpFolder + name + ".csv";
			if (File.Exists(path))
			{
				File.Delete(path);
			}

			var sb = new System.Text.StringBuilder();
			foreach (KeyValuePair<string, bool> pair in data)
			{
				sb.Append(StringToCSVCell(pair.Key));
				sb.Append(",");
				// Each row is "key,found" or "key,missing".
				sb.Append(pair.Value ? "found" : "missing");
				sb.AppendLine();
			}

			using (StreamWriter writer = new StreamWriter(path))
			{
				writer.Write(sb.ToString());
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e.ToString());
		}
	}

	private static string StringToCSVCell(string str)
	{
		// A cell is quoted when it holds a comma, a quote or a line break, and inner quotes are
		// doubled, so a"b becomes "a""b".
		bool mustQuote = (str.Contains(",") || str.Contains("\"") || str.Contains("\r") || str.Contains("\n"));
		if (mustQuote)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("\"");
			foreach (char nextChar in str)
			{
				sb.Append(nextChar);
				if (nextChar == '"')
					sb.Append("\"");
			}
			sb.Append("\"");
			return sb.ToString();
		}

		return str;
	}
	#endregion
}
