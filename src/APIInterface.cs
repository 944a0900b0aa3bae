/*
 * Sends JSON requests to one configured address as coroutines on the scene's single instance. Each
 * request first probes the address in a loop. If the probe fails, it shows the no-connection popup
 * and blocks until RetryConnection is called. It then posts the request text as UTF-8 with fixed
 * JSON headers and hands the caller's callback either the parsed reply or the error string. The
 * static entry points need Awake to have stored the instance, and the CreateRequest overloads
 * build the type/category objects that callers send.
 */
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using JSONSharp;
using JSONSharp.Collections;
using JSONSharp.Values;
using ChiLibrary.Network;

public class APIInterface : MonoBehaviour {

	/// <summary>
	/// Holds one request and its callbacks; finished becomes true only after APIRequest has called
	/// either the error or the result callback.
	/// </summary>
	class APIRequestInfo {
		public bool finished { get; private set; }
		public JSONValue request { get; private set; }
		public Action<JSONNode> callback { get; private set; }
		public Action<string> error { get; private set; }
		public bool debug { get; private set; }

		public void MarkFinished() {
			finished = true;
		}

		public APIRequestInfo(JSONValue request, Action<JSONNode> callback, Action<string> error, bool debug) {
			this.request = request;
			this.callback = callback;
			this.error = error;
			this.debug = debug;
			this.finished = false;
		}
	}

	/// <summary>
	/// Set in Awake; every static entry point dereferences it, so calling one before Awake has run
	/// throws.
	/// </summary>
	private static APIInterface instance;
	[SerializeField] private string address;
	/// <summary>
	/// When true, every backslash in the serialised request is doubled before sending, so a\b
	/// becomes a\\b.
	/// </summary>
	[SerializeField] private bool escapeData = true;
	[SerializeField] private GameObject noConnectionPopup;
	[SerializeField] private bool debugOutput;

	/// <summary>
	/// Increments once per request and is used only to tag debug prints, so a request line can be
	/// matched with its result line.
	/// </summary>
	private int nextCallId;

	/// <summary>
	/// CheckConnection sets this after a failed probe and waits while it is true; RetryConnection
	/// clears it.
	/// </summary>
	private bool waitingForRetry;

	private Dictionary<string, string> _h = null;
	/// <summary>
	/// Built on first read and reused for every post.
	/// </summary>
	private Dictionary<string, string> headers {
		get {
			if (_h == null) {
				var headers = new Dictionary<string, string>();
				headers.Add("Accept", "application/json");
				headers.Add("Content-Type", "application/json; charset=utf-8");
				headers.Add("Method", "POST");
				_h = headers;
			}
			return _h;
		}
	}

	private void Awake() {
		instance = this;
		waitingForRetry = false;
		// The popup starts hidden; only CheckConnection shows it again.
		noConnectionPopup.SetActive(false);
	}

	/// <summary>
	/// Drains the queue and passes each pending request's error callback the message "Request Queue
	/// Cleared".
	/// </summary>
	private void ClearQueue() {
		while (requestQueue.Count > 0) {
			var next = requestQueue.Dequeue();
			next.error("Request Queue Cleared");
		}
		requestQueue.Clear();
	}

	private void Update() {
		
	}

	static bool busy = false;
	static Queue<APIRequestInfo> requestQueue = new Queue<APIRequestInfo>();

	/// <summary>
	/// Returns the coroutine so a caller can yield on it until its callback has run, as
	/// Controller.Start does.
	/// </summary>
	public static Coroutine RequestRoutine(JSONValue request, Action<JSONNode> result, Action<string> error, bool debug = false) {
		var requestInfo = new APIRequestInfo(request, result, error, debug);
		return instance.StartCoroutine(instance.APIRequest(requestInfo));
	}

	static IEnumerator WaitForRequestFinished(APIRequestInfo requestInfo) {
		yield return new WaitUntil(() => requestInfo.finished);
	}

	/// <summary>
	/// Same as RequestRoutine, but the coroutine is not returned, so callers cannot wait on it.
	/// </summary>
	public static void MakeAPIRequest(JSONValue request, Action<JSONNode> callback, Action<string> error) {
		var requestInfo = new APIRequestInfo(request, callback, error, false);
		instance.StartCoroutine(instance.APIRequest(requestInfo));
	}

	IEnumerator APIRequest(APIRequestInfo requestInfo) {
		busy = true;
		var request = requestInfo.request;
		var callback = requestInfo.callback;
		var error = requestInfo.error;
		var debug = requestInfo.debug;

		// Can wait without limit while the no-connection popup is up.
		yield return StartCoroutine(CheckConnection());

		string data = request.ToString();
		if (escapeData) {
			data = data.Replace("\\", "\\\\");
		}

		int callId = nextCallId;
		nextCallId++;
		if (debugOutput) {
			print("Call ID: " + callId + ", Request: " + data);
		}

		using WWW www = new WWW(address, Encoding.UTF8.GetBytes(data), headers);
		// Suspends until the post completes; a non-empty error picks the error branch, otherwise
		// the body is parsed.
		yield return www;
		if (!string.IsNullOrEmpty(www.error)) {
			if (debugOutput) {
				print("Call ID: " + callId + ", Error: " + www.error);
			}
			// The error callback runs 1 second after the failure, while a success waits 1 + 1 = 2
			// seconds before its callback.
			yield return new WaitForSeconds(1);
			error(www.error);
		} else {
			yield return new WaitForSeconds(1);
			var result = default(JSONNode);
			// An empty body leaves result null, and the callback receives null.
			if (!string.IsNullOrEmpty(www.text)) {
				result = JSON.Parse(www.text);
			}
			if (debugOutput) {
				print("Call ID: " + callId + ", Result: " + (result == null ? "null" : result.ToString()));
			}
			yield return new WaitForSeconds(1);
			callback(result);
		}
		requestInfo.MarkFinished();
		busy = false;
	}

	/// <summary>
	/// Each pass sends a plain GET to the address. A failure shows the popup and waits for
	/// RetryConnection, then probes again.
	/// </summary>
	IEnumerator CheckConnection() {
		bool hasConnection = false;
		while (!hasConnection) {
			using WWW www = new WWW(address);
			yield return www;
			if (!string.IsNullOrEmpty(www.error)) {
				waitingForRetry = true;
				noConnectionPopup.SetActive(true);
				yield return new WaitWhile(() => waitingForRetry);
			} else {
				hasConnection = true;
			}
		}
	}

	/// <summary>
	/// Releases the wait in CheckConnection and hides the popup; the next probe starts at once.
	/// </summary>
	public void RetryConnection() {
		waitingForRetry = false;
		noConnectionPopup.SetActive(false);
	}

	public static JSONValue CreateRequest(string type, string category) {
		return new JSONObjectCollection(new Dictionary<JSONStringValue, JSONValue>() {
			{ new JSONStringValue("type"), new JSONStringValue(type) },
			{ new JSONStringValue("category"), new JSONStringValue(category) }
		});
	}

	public static JSONValue CreateRequest(string type, string category, JSONValue data) {
		return new JSONObjectCollection(new Dictionary<JSONStringValue, JSONValue>() {
			{ new JSONStringValue("type"), new JSONStringValue(type) },
			{ new JSONStringValue("category"), new JSONStringValue(category) },
			{ new JSONStringValue("data"), data }
		});
	}

	/// <summary>
	/// Tag entries are added after type and category, so a tag named "type" or "category" makes
	/// Dictionary.Add throw ArgumentException.
	/// </summary>
	public static JSONValue CreateRequest(string type, string category, Dictionary<string, JSONValue> tags) {
		var dict = new Dictionary<JSONStringValue, JSONValue>() {
			{ new JSONStringValue("type"), new JSONStringValue(type) },
			{ new JSONStringValue("category"), new JSONStringValue(category) }
		};
		foreach (var kvp in tags) {
			dict.Add(new JSONStringValue(kvp.Key), kvp.Value);
		}
		return new JSONObjectCollection(dict);
	}

}
