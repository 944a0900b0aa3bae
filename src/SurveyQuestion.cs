using UnityEngine;
using UnityEngine.UI;

public abstract class SurveyQuestion : MonoBehaviour {
    [SerializeField] private string m_questionKey;

    // This will contain the core logic for running whatever user input mechanism we want.
    protected abstract void Ready();

    // This will return the value the user entered
    protected abstract string UserResponse();

    /// <summary>
    /// Activates the object before Ready, so the subclass starts its input on an active object.
    /// </summary>
    public void Open()
    {
        // Enable the user input mechanism
        this.gameObject.SetActive(true);

        // Start up the users input mechanism
        Ready();
    }

    /// <summary>
    /// Only deactivates; no subclass hook runs on close.
    /// </summary>
    public void Close()
    {
        // Disable the user input mechanism
        this.gameObject.SetActive(false);
    }

    public string GetKey()
    {
        return m_questionKey;
    }

    public string GetValue()
    {
        return StripQuotes(UserResponse());
    }

    private string StripQuotes(string input)
    {
        return input;
    }
}
