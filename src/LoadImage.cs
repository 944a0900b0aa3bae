/*
 * Loops a loading indicator through two stages. Stage 0 drains the image's fill from 1 to 0 over
 * fillRate seconds at alpha fadeMax. Stage 1 holds a full fill and ramps alpha from fadeMin to
 * fadeMax over fadeRate seconds, then the cycle restarts.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadImage : MonoBehaviour {

    [SerializeField]
    private Image target;

    [SerializeField]
    private float fillRate = 1, fadeRate = 0.5f, fadeMin, fadeMax = 0.5f;

    private float t;
    private int stage = 0;

    private float fade{
        set{
            target.color = new Color(1,1,1, Mathf.Clamp01(value));
        }
    }

    private float fill{
        set{
            target.fillAmount = Mathf.Clamp01(value);
        }
    }

    void Update(){
        
        if(stage == 0){   

            fade = fadeMax;

            // With fillRate 1, at t = 0.25 the fill is 0.75; the setter clamps, so a t slightly
            // past fillRate still gives 0.
            fill = 1 - t / fillRate;
        
            if(t >= fillRate){
                stage = 1;
                t = 0;
            }

        }else if(stage == 1){

            fill = 1;

            fade = Mathf.Lerp (fadeMin, fadeMax, t / fadeRate);

            if(t >= fadeRate){
                stage = 0;
                t = 0;
            }

        }

        // Runs after the stage checks, so a reset to 0 is followed by this frame's deltaTime.
        t += Time.deltaTime;
    }
}
