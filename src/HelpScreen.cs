/*
 * Opens the serialized tutorial address in a new browser tab.
 */
using UnityEngine;

public class HelpScreen : MonoBehaviour {

    [SerializeField]
    private string address;

    public void OpenTutorial(){

        WebLink.OpenAddressNewTab (address);
    }
}
