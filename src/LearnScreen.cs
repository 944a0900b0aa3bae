/*
 * Picks which learn view is shown: Open(true) shows the lesson screen if a lesson is in progress,
 * otherwise opens setup and hides it; Open(false) does nothing. Open(int) first navigates to the
 * learn screen, then opens setup at that level.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class LearnScreen : MonoBehaviour {
	[SerializeField] private LessonScreen lessonScreen;
	[SerializeField] private LessonSetup lessonSetup;

	public void Open(bool on) {
		if (on) {
			if (!LessonScreen.lessonInProgress) {
				lessonSetup.Open();
				lessonScreen.gameObject.SetActive(false);
			} else {
				lessonSetup.gameObject.SetActive(false);
				lessonScreen.gameObject.SetActive(true);
			}
		}
	}
	public void Open(int level) {
		Controller.GoToLearn();
		lessonSetup.Open(level);
	}

	public void DoTheThing() {
		List<int> ints = new List<int>() { 0, 1, 2, 3, 4, 5, 6 };
		IEnumerable<WordData> wd = ints.Select(i => (WordData)null);
		Dictionary<int, WordData> d = new Dictionary<int, WordData>() { { 0, null } };
		IEnumerable<WordData> o = d.Select(kv => kv.Value);
	}
}
