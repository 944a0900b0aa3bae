/*
 * Displays one named result row; Init sets the label and activates exactly one of the found or
 * missing markers.
 */
using UnityEngine;
using UnityEngine.UI;

public class AudioTestResult : MonoBehaviour
{
    [SerializeField]
    private Text label;
    [SerializeField]
    private GameObject foundObj;
    [SerializeField]
    private GameObject missingObj;

    public void Init(string name, bool found)
    {
        label.text = name;
        foundObj.SetActive(found);
        missingObj.SetActive(!found);
    }
}
