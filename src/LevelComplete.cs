/*
 * Shows a level-complete panel titled from a fixed table of level names.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelComplete : MonoBehaviour
{
    [SerializeField] private Text levelText;

    private string[] names = new string[]
    {
          "Basic Intro Level"
        , "Level 1 – Basic level"
        , "Level 2 – Basic level"
        , "Level 3 – Intermediate level"
        , "Level 4 – Intermediate level"
        , "Level 5 – Advanced level"
        , "Level 6 - Advanced level"
    };

    public void Open(int level)
    {
        gameObject.SetActive(true);
        // level indexes the table directly, so only 0 to 6 are valid and any other value throws
        // IndexOutOfRangeException.
        levelText.text = names[level];
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
