/*
 * Sends an "audio"/"get" request with folder, id and text fields when the object starts, then
 * prints the result's value. The error callback turns any failure into a thrown UnityException.
 */
using JSONSharp;
using JSONSharp.Values;
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioTest : MonoBehaviour
{
	IEnumerator Start()
	{
		Dictionary<string, JSONValue> info = new Dictionary<string, JSONValue>();
		info.Add("folder", new JSONStringValue("test"));
		info.Add("id", new JSONNumberValue(0));
		info.Add("text", new JSONStringValue("test audio"));
		JSONValue request = APIInterface.CreateRequest("audio", "get", info);
		yield return APIInterface.RequestRoutine(request,
			delegate (JSONNode result)
			{
				print(result.Value);
			}, Error);
	}

	private void Error(string error)
	{
		throw new UnityException(error);
	}
}
