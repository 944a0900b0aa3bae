/*
 * Shows a chunk's pinyin in its serialized Text when initialised.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnswerFiller : MonoBehaviour
{
    [SerializeField]
    private Text text;

    public void Init(Chunk chunk)
    {
        text.text = chunk.pinyin;
    }
}
