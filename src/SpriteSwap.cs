/*
 * Shows spriteA on the target image when the toggle value is true, and spriteB when it is false.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteSwap : MonoBehaviour
{

    [SerializeField]
    private Image target;
    [SerializeField]
    private Sprite spriteA;
    [SerializeField]
    private Sprite spriteB;

    public void OnToggle(bool value)
    {
        target.sprite = value ? spriteA : spriteB;
    }
}
