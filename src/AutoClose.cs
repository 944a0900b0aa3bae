/*
 * Hides its own GameObject once closeTime seconds pass after it was last enabled, or when the
 * primary mouse button is released.
 */
using UnityEngine;

public class AutoClose : MonoBehaviour
{
    [SerializeField]
    private float closeTime;
    private float t;

    private void OnEnable()
    {
        t = 0f;
    }

    private void Update()
    {
        t += Time.deltaTime;
        if(Input.GetMouseButtonUp(0) || t >= closeTime)
        {
            gameObject.SetActive(false);
        }

    }
}
