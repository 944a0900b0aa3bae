/*
 * Fills in pinyin and English text and colours both with the serialized colour for the given
 * MeanType; red stays only for a value outside the enum.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardWord : MonoBehaviour {
	[SerializeField] private Text pinyin;
	[SerializeField] private Text english;
	[SerializeField] private Color past;
	[SerializeField] private Color current;
	[SerializeField] private Color future;
	public enum MeanType { Past, Current, Future }
	public void Init(Word word, MeanType type) {
		pinyin.text = word.pinyin;
		english.text = word.english;
		Color c = Color.red;
		switch (type) {
			case MeanType.Past:
				c = past; break;
			case MeanType.Current:
				c = current; break;
			case MeanType.Future:
				c = future; break;
		}
		pinyin.color = c;
		english.color = c;
	}
}
