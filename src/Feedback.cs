/*
 * Collects free-text feedback: opening the panel clears the field, and the submit button is only
 * usable while the field has text. Submitting builds a JSON object holding the current user's UID
 * and the text passed through Util.EscapeForJson, hands it to DataManager.FeedbackData, and closes
 * the panel at once without waiting for the callback.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using JSONSharp;
using JSONSharp.Values;
using JSONSharp.Collections;

public class Feedback : MonoBehaviour {

    [SerializeField]
    private InputField feedbackField;

    [SerializeField]
    private Button submitButton;

    public void Open(){

        gameObject.SetActive(true);

        feedbackField.text = string.Empty;
    }

    void Update(){
        // Checked every frame, so the button follows each edit; a field holding only spaces still
        // counts as non-empty.
        submitButton.interactable = feedbackField.text.Length > 0;
    }

    public void Submit(){

        var obj = new Dictionary<JSONStringValue, JSONValue>();
        obj.Add(new JSONStringValue("u_id"), new JSONNumberValue(Controller.currentUser.UID));
        obj.Add(new JSONStringValue("feedback"), new JSONStringValue(Util.EscapeForJson(feedbackField.text)));

        JSONObjectCollection joc = new JSONObjectCollection(obj);

        DataManager.FeedbackData(joc, () => {

        });

        Close ();
    }

    public void Close(){
        gameObject.SetActive (false);
    }
}
