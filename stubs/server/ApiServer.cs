// Stand-in for the app's JSON API, its audio bucket and its text-to-speech service (not reachable here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

/// <summary>
/// One HTTP listener on 127.0.0.1: POST /api answers the app's requests from an in-memory state
/// seeded from seed.json, GET /api answers the connection check, /bucket/&lt;path&gt;/&lt;key&gt;.&lt;ext&gt;
/// serves a blank WAV for a word's pinyin or a sentence id (save those that seed.json lists as
/// missing), and /tts?...&amp;src=text a blank WAV whose length grows with the text.
/// </summary>
public partial class ApiServer
{
	const string RevisionFormat = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";
	const string TimeFormat = "yyyy-MM-dd HH:mm:ss";
	static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	readonly HttpListener listener = new HttpListener();
	readonly object gate = new object();
	readonly Dictionary<string, byte[]> storedClips = new Dictionary<string, byte[]>();
	int nextSession, nextLesson;

	public int Port { get; private set; }

	/// <summary>The seed data as the requests have changed it (users, words, sentences, groups, feedback, surveys).</summary>
	public JsonObject State { get; private set; }

	static void Main(string[] args)
	{
		Console.OutputEncoding = Encoding.UTF8;
		var server = Start(args.Length > 0 ? int.Parse(args[0]) : 8085);
		Console.WriteLine("API stand-in listening on http://127.0.0.1:" + server.Port + "/");
		Thread.Sleep(Timeout.Infinite);
	}

	/// <summary>Starts a server with a fresh state; port 0 picks a free loopback port.</summary>
	public static ApiServer Start(int port, string seedPath = null)
	{
		var server = new ApiServer();
		server.Load(File.ReadAllText(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json")));
		if (port == 0) {
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		server.Port = port;
		server.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.listener.Start();
		new Thread(server.Serve) { IsBackground = true }.Start();
		return server;
	}

	public void Stop()
	{
		listener.Close();
	}

	void Serve()
	{
		while (true) {
			HttpListenerContext context;
			try {
				context = listener.GetContext();
			} catch (Exception) {
				return;
			}
			try {
				Handle(context);
			} catch (Exception e) {
				Console.Error.WriteLine(e);
				try {
					Send(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
				} catch (Exception) {
				}
			}
		}
	}

	void Handle(HttpListenerContext context)
	{
		string raw = context.Request.RawUrl ?? "/";
		string path = raw.Split('?')[0];
		if (path == "/api" || path == "/api/") {
			if (context.Request.HttpMethod != "POST") {
				Send(context, 200, "text/plain", Encoding.UTF8.GetBytes("OK"));
				return;
			}
			string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
			int status = 200;
			JsonNode answer;
			lock (gate) {
				answer = Api(body, ref status);
			}
			Send(context, status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(answer.ToJsonString(jsonOptions)));
		} else if (path.StartsWith("/bucket/")) {
			byte[] clip;
			lock (gate) {
				clip = Bucket(path.Substring("/bucket/".Length));
			}
			if (clip == null) {
				Send(context, 404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
			} else {
				Send(context, 200, "audio/wav", clip);
			}
		} else if (path.StartsWith("/tts")) {
			// The address may be "/tts?key=..&src=text" or "/tts&src=text": the text is the src parameter.
			string query = raw.Substring(4).TrimStart('?', '&', '/');
			string text = query.Split('&').Where(p => p.StartsWith("src=")).Select(p => Unescape(p.Substring(4))).FirstOrDefault();
			if (string.IsNullOrEmpty(text)) {
				Send(context, 400, "text/plain", Encoding.UTF8.GetBytes("No text (src) given"));
			} else {
				Send(context, 200, "audio/wav", Wav(SpeechSeconds(text)));
			}
		} else {
			Send(context, 404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
		}
	}

	static void Send(HttpListenerContext context, int status, string type, byte[] body)
	{
		context.Response.StatusCode = status;
		context.Response.ContentType = type;
		context.Response.ContentLength64 = body.Length;
		context.Response.OutputStream.Write(body, 0, body.Length);
		context.Response.Close();
	}

	/// <summary>
	/// A bucket object's key is the last part of its path, without the extension; the callers
	/// escape it with WWW.EscapeURL (spaces as '+') and AudioStreamer writes an apostrophe as '_'.
	/// </summary>
	byte[] Bucket(string relativePath)
	{
		string name = Unescape(relativePath);
		int dot = name.LastIndexOf('.');
		if (dot > name.LastIndexOf('/')) {
			name = name.Substring(0, dot);
		}
		if (storedClips.ContainsKey(name)) {
			return storedClips[name];
		}
		string key = name.Substring(name.LastIndexOf('/') + 1).Replace('_', '\'').Normalize();
		bool found = Items("words").Any(w => string.Equals(Str(w["pinyin"]).Normalize(), key, StringComparison.OrdinalIgnoreCase))
			|| Items("sentences").Any(s => Str(s["id"]) == key)
			|| Items("bucket_extra").Any(k => Str(k) == key);
		return found && !Items("bucket_missing").Any(k => Str(k).Normalize() == key) ? Wav(0.5) : null;
	}

	static string Unescape(string text)
	{
		return Uri.UnescapeDataString(text.Replace("+", " "));
	}

	/// <summary>About a quarter of a second a character (spaces aside), as a voice would take.</summary>
	static double SpeechSeconds(string text)
	{
		return 0.25 + 0.25 * text.Count(c => !char.IsWhiteSpace(c));
	}

	/// <summary>Silence as a WAV file: 8 kHz, 16-bit, mono.</summary>
	static byte[] Wav(double seconds)
	{
		int dataBytes = (int)(8000 * seconds) * 2;
		var stream = new MemoryStream();
		var writer = new BinaryWriter(stream);
		writer.Write("RIFF"u8);
		writer.Write(36 + dataBytes);
		writer.Write("WAVEfmt "u8);
		writer.Write(16);
		writer.Write((short)1);
		writer.Write((short)1);
		writer.Write(8000);
		writer.Write(16000);
		writer.Write((short)2);
		writer.Write((short)16);
		writer.Write("data"u8);
		writer.Write(dataBytes);
		writer.Write(new byte[dataBytes]);
		writer.Flush();
		return stream.ToArray();
	}

	/// <summary>
	/// Reads the seed and turns its relative dates into real ones: a number as a word's
	/// next_revision is days from today, a session's days_ago and minutes give its start and end.
	/// </summary>
	void Load(string seed)
	{
		State = JsonNode.Parse(seed).AsObject();
		State["feedback"] = new JsonArray();
		State["surveys"] = new JsonArray();
		var now = DateTime.Now;
		foreach (JsonObject user in Items("users")) {
			user["words"] ??= new JsonArray();
			user["sentences"] ??= new JsonArray();
			user["sessions"] ??= new JsonArray();
			foreach (JsonObject stats in user["words"].AsArray()) {
				JsonNode next = stats["next_revision"];
				stats["next_revision"] = next == null || next.GetValueKind() != JsonValueKind.Number ? Str(next) ?? "null"
					: DateTime.Today.AddDays(Num(next)).ToString(RevisionFormat, CultureInfo.InvariantCulture);
			}
			foreach (JsonObject session in user["sessions"].AsArray()) {
				var start = now.AddDays(-Num(session["days_ago"]));
				var end = start.AddMinutes(Num(session["minutes"]));
				session.Remove("days_ago");
				session.Remove("minutes");
				session["start_time"] = Time(start);
				session["end_time"] = Time(end);
				foreach (JsonObject lesson in session["lessons"].AsArray()) {
					lesson["start_time"] = Time(start);
					lesson["end_time"] = Time(end);
				}
				nextSession = Math.Max(nextSession, Int(session["sess_id"]));
				nextLesson = Math.Max(nextLesson, session["lessons"].AsArray().Select(l => Int(l["less_id"])).DefaultIfEmpty(0).Max());
			}
		}
		nextSession++;
		nextLesson++;
	}

	IEnumerable<JsonNode> Items(string name)
	{
		return State[name] is JsonArray array ? array : Enumerable.Empty<JsonNode>();
	}

	static string Time(DateTime time)
	{
		return time.ToString(TimeFormat, CultureInfo.InvariantCulture);
	}

	/// <summary>A number read leniently: JSON number, numeric string (also "1.500000E+000") or bool.</summary>
	static double Num(JsonNode node)
	{
		if (node is JsonValue value) {
			switch (value.GetValueKind()) {
				case JsonValueKind.Number:
					return double.Parse(value.ToJsonString(), NumberStyles.Float, CultureInfo.InvariantCulture);
				case JsonValueKind.String:
					double d;
					return double.TryParse(value.GetValue<string>().Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
				case JsonValueKind.True:
					return 1;
			}
		}
		return 0;
	}

	static int Int(JsonNode node)
	{
		return (int)Math.Round(Num(node));
	}

	static string Str(JsonNode node)
	{
		if (node == null) {
			return null;
		}
		return node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
	}
}
