/*
 * Each frame, mirrors Controller.verified on the optional verify object and turns the toggle off
 * when the left button is released outside area.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsWindow : MonoBehaviour
{

    [SerializeField]
    private Toggle toggle;
    [SerializeField]
    private RectTransform area;
    [SerializeField]
    private GameObject verifyObject;


    private void Update()
    {

        if(verifyObject != null)
        {
            verifyObject.SetActive(Controller.verified);
        }

        if (Input.GetMouseButtonUp(0) && !RectTransformUtility.RectangleContainsScreenPoint(area, Input.mousePosition))
        {
            toggle.isOn = false;
        }
    }
}
