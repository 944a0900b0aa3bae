/*
 * Keeps a serialized reference to a PinyinKeyboard and has an empty Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class KeyboardKicker : MonoBehaviour
{
    [SerializeField]
    private PinyinKeyboard keyboard;

    void Awake()
    {
    }
}
