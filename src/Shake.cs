/*
 * Moves the object along axis from its starting local position while shaking is on, and puts it
 * back when shaking is off; shaking starts in Start.
 */
using UnityEngine;

public class Shake : MonoBehaviour
{
    [SerializeField]
    private Vector3 axis;
    [SerializeField]
    private float speed;
    [SerializeField]
    private float magnitude;
    [SerializeField]
    private float mod;

    private bool shaking = false;

    
    private Vector3 startPosition;

    private void Start()
    {
        startPosition = transform.localPosition;
        StartShaking();
    }

    public void StartShaking()
    {
        shaking = true;
    }

    public void StopShaking()
    {
        shaking = false;
    }

    private void Update()
    {
        if (shaking)
        {
            // The offset runs from mod to mod + magnitude and repeats every 1/speed seconds; with
            // speed 2 it returns to mod every 0.5 s.
            transform.localPosition = startPosition + (axis.normalized * (mod + Mathf.Abs(Mathf.Sin(speed * Time.time * Mathf.PI)) * magnitude));

        }
        else
        {
            transform.localPosition = startPosition;
        }
    }


}
