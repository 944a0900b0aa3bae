/*
 * Runs the login and session lifecycle and the main tab navigation from one scene instance reached
 * through statics. Awake selects the mobile tabs and layout, then resets state. Start refreshes
 * DataManager, stores the server's verify reply, and waits for WebLink login. LoginRoutine loads
 * the user, checks past sessions to flag a first lesson, opens a new session, then shows either
 * skill selection or the dashboard. Once ready, Update enables or disables the quiz and test tabs
 * based on lesson progress and calls UpdateEnd every 15 seconds.
 */
using ChiLibrary.Network;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable CS0414

public class Controller : MonoBehaviour {

	[SerializeField] private GameObject webTabs;
	[SerializeField]private GameObject mobileTabs;
	[SerializeField] private Toggle dashboardToggle;
	[SerializeField] private Toggle learnToggleWeb;
	[SerializeField] private Toggle quizToggleWeb;
	[SerializeField] private Toggle testToggleWeb;
	[SerializeField] private Toggle learnToggleMob;
	[SerializeField] private Toggle quizToggleMob;
	[SerializeField] private Toggle testToggleMob;
	[SerializeField] private float webLeftSize;
	[SerializeField] private float mobLeftSize;
	[SerializeField] private RectTransform window;
	[SerializeField] private RectTransform body;
	[SerializeField] private MobileHelpScreen mobileHelpScreen;
	[SerializeField] private SkillLevelSelect skillLevelSelect;
	[SerializeField] private FirstTimeTest firstTimeTest;
	[SerializeField] private SettingsController settingsController;
	[SerializeField] private GameObject mainScreen;
	[SerializeField] private WPLogin wpLogin;
	[SerializeField] private Dashboard dashboard;
	[SerializeField] private LessonScreen lessonScreen;

	/// <summary>
	/// Awake points these at the mobile toggles, and the GoTo methods and Update act only through
	/// them.
	/// </summary>
	private Toggle learnToggle;
	private Toggle quizToggle;
	private Toggle testToggle;

	/// <summary>
	/// False until OpenMainScreen sets it and cleared again by ResetSpeedy, so Update does nothing
	/// between logout and the next main screen.
	/// </summary>
	private bool ready = false;

	private float lastTick;

	private static Controller instance;
	public static User currentUser { get; private set; }
	public static Session currentSession { get; private set; }
	/// <summary>
	/// Reads through currentSession, so it is null whenever no session is open.
	/// </summary>
	public static Lesson currentLesson {
		get {
			if (currentSession == null) {
				return null;
			}
			return currentSession.currentLesson;
		}
	}
	public static bool newUser { get; set; }
	public static bool verified { get; private set; }

	public static void GoToDashboard() {
		instance.dashboardToggle.isOn = true;
	}
	public static void GoToLearn() {
		instance.learnToggle.isOn = true;
	}
	public static void GoToQuiz() {
		instance.quizToggle.isOn = true;
	}
	public static void GoToTest() {
		instance.testToggle.isOn = true;
	}

	private void Awake() {
		instance = this;
		learnToggle = learnToggleMob;
		quizToggle = quizToggleMob;
		testToggle = testToggleMob;
		// Zero offsets stretch the window over its parent, and the body keeps mobLeftSize free on
		// the left.
		window.offsetMax = new Vector2(0, 0);
		window.offsetMin = new Vector2(0, 0);
		body.offsetMin = new Vector2(mobLeftSize, 0);
		webTabs.SetActive(false);
		mobileTabs.SetActive(true);
		ResetSpeedy();
	}

	private IEnumerator Start() {
		bool finished = false;
		DataManager.Refresh(() => {
			finished = true;
		});
		yield return new WaitUntil(() => finished);
		// A reply whose result is 0 sets verified false and any other number sets it true; an
		// error reply also sets it true.
		yield return APIInterface.RequestRoutine(APIInterface.CreateRequest("verify", "data"), (SimpleJSON.JSONNode data) => {
			verified = data["result"].AsInt != 0;
		}, (string err) => {
			verified = true;
		});
		// Reached only after both the data refresh and the verify reply have come back.
		StartCoroutine(ReadyRoutine());
	}

	private void Update() {
		if (ready) {
			quizToggle.interactable = LessonScreen.lessonInProgress;
			testToggle.interactable = LessonScreen.lessonInProgress;

			// lastTick starts at 0, so the first tick fires once Time.time reaches 15 and then
			// every 15 seconds after that.
			if (Time.time - lastTick >= 15) {
				lastTick = Time.time;

				if (currentLesson != null) {
					currentLesson.UpdateEnd();
				}
				if (currentSession != null) {
					currentSession.UpdateEnd();
				}
			}
		}
	}

	public void Logout() {
		ResetSpeedy();
		StartCoroutine(ReadyRoutine());
	}

	/// <summary>
	/// The lesson is ended before currentSession is nulled, because currentLesson reads through
	/// currentSession and would already be null afterwards.
	/// </summary>
	private void ResetSpeedy() {
		WebLink.SetUID(-1);
		if (wpLogin.loggedIn) {
			wpLogin.LogOut();
		}
		if (currentLesson != null) {
			lessonScreen.EndLesson();
		}
		if (currentSession != null) {
			// EndSession gets an empty callback, so the references are cleared without waiting for
			// the server.
			DataManager.EndSession(currentSession.sessID, () => { });
		}
		currentUser = null;
		currentSession = null;
		CloseScreens();
		ready = false;
		// The login popup is opened only when WebLink is not already ready.
		if (!WebLink.LoginReady()) {
			wpLogin.Open();
		}
	}

	private IEnumerator ReadyRoutine() {
		yield return new WaitUntil(WebLink.LoginReady);
		StartCoroutine(LoginRoutine());
		if (mobileHelpScreen) {
			mobileHelpScreen.OpenLoad();
		}
	}

	private void CloseScreens() {
		skillLevelSelect.gameObject.SetActive(false);
		firstTimeTest.gameObject.SetActive(false);
		mainScreen.SetActive(false);
	}

	private IEnumerator LoginRoutine() {
		WaitScreen.AddWaitWithScreen("Login");
		int uid = WebLink.RequestUID();
		// -1 means no user id; the wait is removed before throwing, and the exception ends this
		// coroutine.
		if (uid == -1) {
			WaitScreen.RemoveWait("Login");
			throw new UnityException("Unable to retrieve user info");
		}
		WaitScreen.Refesh();
		bool finished = false;
		bool firstLesson = false;
		DataManager.GetUser(uid, (User u) => {
			currentUser = u;
			finished = true;
		});
		yield return new WaitUntil(() => finished);
		// A null user calls Logout, which resets state and starts another ReadyRoutine that waits
		// for login again.
		if (currentUser == null) {
			Logout();
			WaitScreen.RemoveWait("Login");
			yield break;
		}
		finished = false;
		DataManager.PreviousSessions(currentUser, (List<Session> s) => {
			// An empty session list marks this as the user's first lesson.
			firstLesson = (s.Count == 0);
			finished = true;
		});
		yield return new WaitUntil(() => finished);
		finished = false;
		DataManager.NewSession(currentUser.UID, firstLesson, (Session s) => {
			currentSession = s;
			finished = true;
		});
		yield return new WaitUntil(() => finished);
		currentUser.session = currentSession;
		// A first-time user who has not yet seen skill selection goes there; everyone else lands
		// on the dashboard.
		if (currentUser.firstTime && !currentUser.hasSeenSkillSelect) {
			OpenSkillLevel();
		} else {
			newUser = false;
			OpenMainScreen();
			GoToDashboard();
			dashboard.Open(true);
		}
		WaitScreen.RemoveWait("Login");
	}

	/// <summary>
	/// The user is captured now so that the reply can be checked against whoever is signed in when
	/// it arrives.
	/// </summary>
	public void RefreshUserData(System.Action callback) {
		User user = currentUser;
		DataManager.GetUserWords(currentUser.UID, stats => {
			// An answer that arrives after its user has signed out is dropped.
			if (user != currentUser) {
				return;
			}
			currentUser.RefreshData(stats);
			callback.Invoke();
		});
	}

	private void OpenSkillLevel() {
		CloseScreens();
		skillLevelSelect.gameObject.SetActive(true);
		skillLevelSelect.Init();
	}

	public void NewUser() {
		newUser = true;
		OpenMainScreen();
		GoToLearn();
		// The beginner flag is saved without waiting for it to finish.
		DataManager.SetBeginner(currentUser, true, () => { });
	}

	public void ExperiencedUser() {
		newUser = false;
		OpenFirstTimeTest();
		DataManager.SetBeginner(currentUser, false, () => { });
	}
	private void OpenFirstTimeTest() {
		CloseScreens();
		firstTimeTest.gameObject.SetActive(true);
		firstTimeTest.Open();
	}

	public void FirstTimeTestFinished(int level) {
		WaitScreen.AddWaitWithScreen("ft");
		// After the level skip completes, GoToLearn and then GoToDashboard run, so the dashboard
		// tab ends up selected.
		currentUser.SkipToLevel(level, () => {
			WaitScreen.RemoveWait("ft");
			OpenMainScreen();
			GoToLearn();
			GoToDashboard();
		});
	}

	private void OpenMainScreen() {
		CloseScreens();
		settingsController.Init(currentUser);
		mainScreen.SetActive(true);
		// Setting ready lets Update manage the tabs and start the 15-second ticks.
		ready = true;
	}
}
