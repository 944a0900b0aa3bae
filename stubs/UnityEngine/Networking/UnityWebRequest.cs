// Stand-in for Unity's UnityEngine.Networking (UnityWebRequest, UnityWebRequestMultimedia, DownloadHandler, DownloadHandlerAudioClip) (engine not available here).
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	// A real HTTP request made on SendWebRequest; the frame loop waits for it (PendingWork), so a
	// coroutine yielding the operation resumes next frame with the answer. error is set only when no
	// answer came; an HTTP error status is read from responseCode.
	public class UnityWebRequest : IDisposable
	{
		private UnityWebRequestAsyncOperation m_Operation;

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
		}

		public string url { get; set; }
		public string method { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public long responseCode { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return m_Operation != null && m_Operation.isDone; } }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (m_Operation != null) return m_Operation;
			m_Operation = new UnityWebRequestAsyncOperation { webRequest = this };
			PendingWork.Add(Run());
			return m_Operation;
		}

		// The older name of SendWebRequest.
		public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

		private async Task Run()
		{
			try
			{
				using (var request = new HttpRequestMessage(new HttpMethod(method), url))
				using (HttpResponseMessage response = await WWW.client.SendAsync(request))
				{
					byte[] data = await response.Content.ReadAsByteArrayAsync();
					responseCode = (long)response.StatusCode;
					if (downloadHandler != null) downloadHandler.data = data;
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
			m_Operation.progress = 1f;
			m_Operation.isDone = true;
		}

		public void Dispose() { }
	}

	public static class UnityWebRequestMultimedia
	{
		public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
		{
			return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
		}
	}

	public class DownloadHandler
	{
		public byte[] data { get; internal set; }
		public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
	}

	public sealed class DownloadHandlerAudioClip : DownloadHandler
	{
		private AudioClip m_Clip;

		public DownloadHandlerAudioClip(string url, AudioType audioType) { }

		// Made from the downloaded bytes on first use; its length comes from a WAV header when present.
		public AudioClip audioClip
		{
			get
			{
				if (m_Clip == null && data != null)
				{
					// As Unity's decoder does, an error is logged for bytes that are plainly not audio.
					if (!IsAudio(data)) Debug.LogError("Unsupported file or audio format (" + data.Length + " bytes)");
					m_Clip = AudioClip.FromBytes(string.Empty, data);
				}
				return m_Clip;
			}
		}

		// A RIFF (WAV), OggS, ID3 or MPEG frame-sync header.
		private static bool IsAudio(byte[] b)
		{
			string head = Encoding.ASCII.GetString(b, 0, Math.Min(4, b.Length));
			return head == "RIFF" || head == "OggS" || head.StartsWith("ID3") || (b.Length > 1 && b[0] == 0xFF && (b[1] & 0xE0) == 0xE0);
		}

		public static AudioClip GetContent(UnityWebRequest www)
		{
			return www.downloadHandler is DownloadHandlerAudioClip handler ? handler.audioClip : null;
		}
	}
}
