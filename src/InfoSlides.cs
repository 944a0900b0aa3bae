/*
 * Steps an Image through a sprite list; Open shows the first slide, and stepping past the last one
 * hides the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoSlides : MonoBehaviour
{
    [SerializeField]
    private Sprite[] slides;
    [SerializeField]
    private Image image;
    [SerializeField]
    private Button prev;
    [SerializeField]
    private Button next;

    private int _i;

    int index {
        get => _i;
        set { 
            // Clamping at 0 keeps Prev on the first slide at index 0.
            _i = Mathf.Clamp(value, 0, slides.Length + 1);
            // With three slides, Next from index 2 sets 3, which closes the panel instead of
            // showing a sprite.
            if (index == slides.Length)
                Close();
            else {
                image.sprite = slides[index];
                prev.interactable = index > 0;
            }
        } 
    }

    public void Open() {
        gameObject.SetActive(true);
        index = 0;
    }

    public void Next() {
        index++;
    }

    public void Prev() {
        index--;
    }

    public void Close() {
        gameObject.SetActive(false);
    }
}
