/*
 * Shows and hides a popup body, and remembers whether Open has run since the last Refresh, which
 * Awake also calls.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class GoToSentencesPopup : MonoBehaviour
{
    [SerializeField] GameObject body;
    public bool hasBeenOpened { get; private set; }

    private void Awake()
    {
        Refresh();
    }

    public void Refresh()
    {
        hasBeenOpened = false;
    }

    public void Open()
    {
        body.SetActive(true);
        hasBeenOpened = true;
    }

    /// <summary>
    /// Only a false argument hides the body; true leaves it as it is, so showing always goes
    /// through Open and its flag.
    /// </summary>
    public void Close(bool open)
    {
        if (!open)
        {
            body.SetActive(false);
        }
    }
}
