// Stand-in for Unity's UnityEngine.WWW (engine not available here).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	// A real HTTP request, started at construction; the frame loop waits for it (PendingWork), so a
	// coroutine yielding it resumes next frame with the answer.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		internal static readonly HttpClient client = new HttpClient();

		private readonly Task m_Task;
		private byte[] m_Bytes = new byte[0];
		private string m_Error;

		public WWW(string url) : this(url, null, null) { }

		// POSTs the body; Content-Type goes on the body, other headers on the request, "Method" is ignored.
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) request.Content = new ByteArrayContent(postData);
			if (headers != null)
			{
				foreach (KeyValuePair<string, string> header in headers)
				{
					if (string.Equals(header.Key, "Method", StringComparison.OrdinalIgnoreCase)) continue;
					if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
					{
						if (request.Content != null) request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
					}
					else request.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}
			m_Task = Send(request);
			PendingWork.Add(m_Task);
		}

		private async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await client.SendAsync(request))
				{
					m_Bytes = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_Error = e.Message;
			}
		}

		public string url { get; private set; }
		public bool isDone { get { return m_Task.IsCompleted; } }
		public override bool keepWaiting { get { return !isDone; } }
		public string error { get { return isDone ? m_Error : null; } }
		public byte[] bytes { get { return isDone ? m_Bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		// The answer is already read and its response released; nothing more is held.
		public void Dispose() { }

		// Unity's form: letters, digits and -_. kept, space as '+', every other UTF-8 byte as %xx.
		public static string EscapeURL(string s)
		{
			if (s == null) return null;
			var sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.') sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}
}
