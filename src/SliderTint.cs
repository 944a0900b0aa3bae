/*
 * Each frame, paints every listed graphic baseColor while the slider is interactable and
 * disabledColor otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderTint : MonoBehaviour
{

    [SerializeField]
    private Slider slider;
    [SerializeField]
    private Graphic[] graphics;

    [SerializeField]
    private Color baseColor;
    [SerializeField]
    private Color disabledColor;

    void Update()
    {
        Color col = slider.IsInteractable() ? baseColor : disabledColor;

        foreach (Graphic g in graphics)
        {
            g.color = col;
        }
    }
}
