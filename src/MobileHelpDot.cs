/*
 * Grows or shrinks a dot's uniform scale toward 0 or 1 at fillSpeed units per second. SetOpen only
 * sets the goal, and Update steps toward it. The setter's clamp stops the value exactly on the
 * goal, which ends the stepping.
 */
using UnityEngine;

public class MobileHelpDot : MonoBehaviour {

    [SerializeField]
    private Transform fillTransform;

    [SerializeField]
    private float fillSpeed;

    private float target;

    private float value{
        get{
            return _v;
        }
        set{
            _v = Mathf.Clamp01(value);
            fillTransform.localScale = Vector3.one * _v;
        }
    }
    private float _v;

    void Awake(){
        target = 0;
        value = 0;
    }

    public void SetOpen(bool value){
        target = value ? 1 : 0;
    }

    void Update(){
        if(value != target){
            // An overshoot past 1 or below 0 is clamped onto the target, so the inequality check
            // stops further steps.
            value += Mathf.Sign(target - value) * fillSpeed * Time.deltaTime;
        }
    }
}
