using ChiLibrary.Network;
using System.Collections.Generic;
using JSONSharp;
using JSONSharp.Collections;
using JSONSharp.Values;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The sign-in form, shown while the hosting page has no signed-in user. A right username and
/// password hand the user's uid to the page, and Controller's ReadyRoutine then logs the user in.
/// </summary>
public class WPLogin : MonoBehaviour {
	[SerializeField] private InputField username;
	[SerializeField] private InputField password;
	[SerializeField] private Text message;

	public bool loggedIn { get; private set; }

	public void Open() {
		// Activated first, so the fields are set up before they are cleared.
		gameObject.SetActive(true);
		password.text = "";
		message.text = "";
	}

	public void Login() {
		if (string.IsNullOrEmpty(username.text) || string.IsNullOrEmpty(password.text)) {
			message.text = "Enter your username and password.";
			return;
		}
		message.text = "";
		var data = new JSONObjectCollection(new Dictionary<JSONStringValue, JSONValue>() {
			{ new JSONStringValue("username"), new JSONStringValue(username.text) },
			{ new JSONStringValue("password"), new JSONStringValue(password.text) }
		});
		APIInterface.MakeAPIRequest(APIInterface.CreateRequest("user", "login", data), result => {
			// The answer holds either the uid or an error to show.
			if (result["uid"] != null) {
				WebLink.SetUID(result["uid"].AsInt);
				loggedIn = true;
				gameObject.SetActive(false);
			} else {
				message.text = result["error"].Value;
			}
		}, error => {
			message.text = error;
		});
	}

	public void LogOut() {
		loggedIn = false;
		WebLink.SetUID(-1);
	}
}
