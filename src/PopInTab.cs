/*
 * Slides a UI panel horizontally toward an open or a closed x offset, moving a fixed step each
 * frame until it arrives. Open, or writing the public open field directly, only changes the
 * target; Update does the movement.
 */
using UnityEngine;

public class PopInTab : MonoBehaviour
{
    private RectTransform _r;
    private RectTransform rect { get { if (_r == null) _r = GetComponent<RectTransform>(); return _r; } }

    [SerializeField] private float openDist;
    [SerializeField] private float closeDist;
    [SerializeField] private float openSpeed;
    public bool open = true;

    private float position {
        get { return rect.anchoredPosition.x; }
        // Every write resets the y offset to 0.
        set { rect.anchoredPosition = new Vector2(value, 0); }
    }

    public float targetPosition {
        get { return open ? openDist : closeDist; }
    }

    public void Open(bool value) {
        open = value;
    }

    private void Update() {
        if (position != targetPosition) {
            // Steps openSpeed toward the target and then clamps to the openDist–closeDist range,
            // so the last step lands exactly on the end. For example, with openDist 0, closeDist
            // 100 and speed 30, closing from 0 goes 30, 60, 90, 100.
            position = Mathf.Clamp(position + (Mathf.Sign(targetPosition - position) * openSpeed), openDist, closeDist);
        }
    }
}
