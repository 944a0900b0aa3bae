/*
 * Init adds one active copy of the Text prefab under this object for each string, showing that
 * string; earlier copies are left in place.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiTextDisplay : MonoBehaviour
{

    [SerializeField]
    private Text prefab;

    public void Init(params string[] text)
    {
        foreach (string t in text)
        {
            Text newText = Instantiate(prefab);
            newText.transform.SetParent(transform, false);
            newText.gameObject.SetActive(true);
            newText.text = t;
        }
    }
    
}
