/*
 * Each frame, raises the down event on the frame the target key is pressed, the held event while
 * it stays down, and the up event on release.
 */
using UnityEngine;
using UnityEngine.Events;

public class KeyListener : MonoBehaviour
{
    [System.Serializable] private class KeyEvent : UnityEvent { }

    [SerializeField]
    private KeyCode targetKey;

    [SerializeField]
    private KeyEvent OnKeyDown = new KeyEvent();
    [SerializeField]
    private KeyEvent OnKey = new KeyEvent();
    [SerializeField]
    private KeyEvent OnKeyUp = new KeyEvent();

    private void Update()
    {
        if (Input.GetKeyDown(targetKey)) OnKeyDown.Invoke();
        if (Input.GetKey(targetKey)) OnKey.Invoke();
        if (Input.GetKeyUp(targetKey)) OnKeyUp.Invoke();
    }
}
