/*
 * Fetches an audio clip from one of six serialized addresses, each paired with a format, plays it,
 * and writes a numbered step log to a UI text. Each public button method calls TestKeyRoutine,
 * which starts GetClip. GetClip hands its callback either a clip or null.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class AudioSourceTest : MonoBehaviour
{
	#region Fields
	[SerializeField] private Text output = default;
	[SerializeField] private AudioSource source = default;

	[SerializeField] private string awsmp3 = default;
	[SerializeField] private string awsogg = default;
	[SerializeField] private string awswav = default;

	[SerializeField] private string sgmp3 = default;
	[SerializeField] private string sgogg = default;
	[SerializeField] private string sgwav = default;
	#endregion

	#region AWS
	public void AWSMP3()
	{
		TestKeyRoutine("AWS MP3", awsmp3, AudioType.MPEG);
	}

	public void AWSOGG()
	{
		TestKeyRoutine("AWS OGG", awsogg, AudioType.OGGVORBIS);
	}

	public void AWSWAV()
	{
		TestKeyRoutine("AWS WAV", awswav, AudioType.WAV);
	}
	#endregion

	#region SG
	public void SGMP3()
	{
		TestKeyRoutine("SG MP3", sgmp3, AudioType.MPEG);
	}

	public void SGOGG()
	{
		TestKeyRoutine("SG OGG", sgogg, AudioType.OGGVORBIS);
	}

	public void SGWAV()
	{
		TestKeyRoutine("SG WAV", sgwav, AudioType.WAV);
	}
	#endregion

	#region Private
	/// <summary>
	/// Only starts the coroutine, so the found or missing message appears after the request
	/// finishes.
	/// </summary>
	private void TestKeyRoutine(string name, string address, AudioType format)
	{
		LogGap();
		Log("1a. Getting Test Clip from " + name);
		Log("1b. Address: " + address);
		StartCoroutine(GetClip(address, format, delegate (AudioClip c)
		{
			if (c == null)
			{
				LogError("1c. No Clip Found");
			}
			else
			{
				Log("1d. Clip Found, Playing");
				source.PlayOneShot(c);
			}
		}));
	}

	IEnumerator GetClip(string address, AudioType format, System.Action<AudioClip> OnFinished)
	{
		using UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(address, format);
		yield return www.SendWebRequest();

		long httpResponseCategory = www.responseCode / 100;

		// A transport error is checked first. A completed request then still has to pass the 2xx
		// check.
		if (!string.IsNullOrEmpty(www.error))
		{
			LogError("2a. Message: " + www.error);
			LogError("2b. Response Code: " + www.responseCode);
			OnFinished(null);
		}
		else if (httpResponseCategory != 2)
		{
			LogError("2c. Response Code: " + www.responseCode);
			OnFinished(null);
		}
		else
		{
			// For the duration of GetContent, Unity error logs are copied into the output. The
			// handler removes itself after the first error, and it is removed again afterwards on
			// both success and exception.
			Application.LogCallback callback = null;
			try
			{
				callback = delegate (string message, string stack, LogType type)
				{
					if (type == LogType.Error)
					{
						LogError("2d. Message: " + message);
						Application.logMessageReceived -= callback;
					}
				};
				Application.logMessageReceived += callback;

				AudioClip clip = DownloadHandlerAudioClip.GetContent(www);
				OnFinished(clip);
				Application.logMessageReceived -= callback;
			}
			catch
			{
				Application.logMessageReceived -= callback;
				LogError("2e. Error on GetContent");
				OnFinished(null);
			}
		}
	}

	private void LogError(string s) { if (output) output.text += "<color=#FF0000>" + s + "</color>\n"; }
	private void Log(string s) { if (output) output.text += s + "\n"; }
	private void LogGap() { if (output) output.text += '\n'; }
	#endregion
}
