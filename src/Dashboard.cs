using UnityEngine;

/// <summary>
/// The dashboard tab: level cards, overall progress, the revision badge and the graph, refreshed
/// from the server each time the tab opens; lessons are started from here through the learn tab.
/// </summary>
public class Dashboard : MonoBehaviour {
	[SerializeField] private Controller controller;
	[SerializeField] private LevelProgress levelProgress;
	[SerializeField] private Graph graph;
	[SerializeField] private Revision revision;
	[SerializeField] private ProgressBar progressBar;
	[SerializeField] private LearnScreen learnScreen;

	/// <summary>
	/// Passing false changes nothing. The user's word stats are reloaded before the widgets read
	/// them.
	/// </summary>
	public void Open(bool open) {
		if (open) {
			controller.RefreshUserData(() => {
				levelProgress.Refresh();
				graph.Refresh();
				revision.Refresh();
				progressBar.Refresh();
			});
		}
	}

	/// <summary>
	/// -1 opens a revision lesson.
	/// </summary>
	public void StartLesson(int level) {
		learnScreen.Open(level);
	}
}
