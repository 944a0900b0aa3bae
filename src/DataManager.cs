/*
 * Keeps static caches of vocabulary data fetched from a web API and wraps the API's user, session
 * and lesson calls in callback-style static methods. Refresh fills the per-level indexes of word
 * and sentence ids, either from JSON files in the persistent data folder or from the server when
 * the server's timestamp is newer than the saved one. Full sentences, words and groups are then
 * fetched on demand by coroutines and kept in dictionaries shared by all callers. Coroutines run
 * on the one component instance recorded in Awake, so that object must exist before any load
 * starts. Request failures go to Error, which throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JSONSharp;
using JSONSharp.Values;
using JSONSharp.Collections;
using SimpleJSON;
using UnityEngine;
using Random = UnityEngine.Random;

public class DataManager : MonoBehaviour {
	/// <summary>
	/// Holds the scene component only so the static methods can start coroutines on it; it is set
	/// in Awake.
	/// </summary>
	private static DataManager instance; //Singleton Class
	
	/// <summary>
	/// Fully built sentences by sentence id. An entry is added before its group and words finish
	/// loading, so presence here does not mean the sentence is ready.
	/// </summary>
	private static Dictionary<int, Sentence> sentences = new Dictionary<int, Sentence>();
	/// <summary>
	/// Ids of sentences whose group and words are still being fetched; other loads of the same id
	/// wait until the id leaves this set.
	/// </summary>
	private static HashSet<int> sentencesLoading = new HashSet<int>();
	private static Dictionary<int, Word> words = new Dictionary<int, Word>();
	private static Dictionary<int, Group> groups = new Dictionary<int, Group>();
	/// <summary>
	/// Lightweight word records grouped by level number, filled by Refresh.
	/// </summary>
	private static Dictionary<int, List<WordData>> wordIds = new Dictionary<int, List<WordData>>();
	/// <summary>
	/// Lightweight sentence records grouped by level number, filled by Refresh.
	/// </summary>
	private static Dictionary<int, List<SentenceData>> sentenceIds = new Dictionary<int, List<SentenceData>>();
	
	//Local Queries
	public static IEnumerable<WordData> WordsAtLevel(int level){
		// Returns a read-only wrapper over the level's list, or null when no word has that level.
		return wordIds.ContainsKey(level) ? wordIds[level].AsReadOnly() : null;
	}
	
	public static int TotalWords() {
		// Sums the list sizes across levels; Aggregate without a seed throws when no level is
		// loaded, so Refresh must have filled wordIds first.
		return wordIds.Select(kv => kv.Value.Count).Aggregate((a, b) => a + b);
	}
	
	public static IEnumerable<Word> LoadedWords() {
		// Filters out null entries, so only words with a built object are returned.
		return words.Where(kv => kv.Value != null).Select(kv => kv.Value);
	}

	public static IEnumerable<SentenceData> SentencesAtOrBelowLevel(int level) {
		// Every level key up to and including the given one counts, including level 0 and any
		// negative level keys.
		var lowerSentences = sentenceIds.Where(kv => kv.Key <= level);
		if(lowerSentences.Count() != 0)
			return 	lowerSentences.Select(kv => kv.Value.AsEnumerable()).Aggregate(Enumerable.Union);
		
		// Returns null rather than an empty sequence when no level qualifies.
		return null;
	}
	
	public static List<SentenceData> GetSentencesContainingWord(Word word, int level) {
		var sentences = new List<SentenceData>();
		// Level 0 is searched on its own; any higher level searches levels 1 up to that level and
		// skips level 0. For example, level 3 scans levels 1, 2 and 3. Each scanned level must be
		// present in sentenceIds or the indexer throws.
		if(level == 0) {
			foreach(var sentence in sentenceIds[0]){
				if(sentence.words.Contains(word.id))
					sentences.Add(sentence);
			}
		}
		else {
			for(var i = 1; i <= level; i++) {
				foreach(var sentence in sentenceIds[i]){
					if(sentence.words.Contains(word.id))
						sentences.Add(sentence);
				}
			}
		}
		
		return sentences;
	}

	private static string cachePath {
		get {
			// Ends with the path separator so file names can be appended directly.
			return Application.persistentDataPath + Path.DirectorySeparatorChar;
		}
	}
	
	
#region Sentences
	public static bool IsSentenceLoaded(int id) {
		return sentences.ContainsKey(id);
	}
	
	public static Sentence GetSentence(int id) {
		return sentences.ContainsKey(id) ? sentences[id] : null;
	}
	
	/// <summary>
	/// Fetches the given sentence ids and passes them to the callback when each has its group and
	/// words loaded.
	/// </summary>
	public static void LoadSentence(IEnumerable<int> ids, Action<IEnumerable<Sentence>> callback) {
		StartCoroutine(GetSentenceRoutine(ids, callback));
	}
	
	private static IEnumerator GetSentenceRoutine(IEnumerable<int> ids, Action<IEnumerable<Sentence>> callback) {
		// Empty input gives the callback null, not an empty sequence, and makes no request.
		if(ids.Count() == 0) {
			callback(null);
			yield break;
		}
		
		var idList = ids.Select(id => (JSONValue)new JSONNumberValue(id)).ToList();
		var info = new Dictionary<string, JSONValue>() {
			{"ids", new JSONArrayCollection(idList)}
		};
		var request = APIInterface.CreateRequest("get", "sentence", info);
		JSONNode data = null;
		yield return APIInterface.RequestRoutine(request, (d) => data = d, Error);
		
		var sentenceList = new List<Sentence>();
		// Results follow the order of the response, not of the requested ids.
		foreach (JSONNode sentenceData in data.Childs) {
			Sentence sentence = null;
			var id = sentenceData["s_id"].AsInt;
			if(!IsSentenceLoaded(id)) {
				sentence = new Sentence(sentenceData);
				
				// The sentence is cached and marked as loading before its dependencies are
				// fetched, so a second load of the same id sees it as loaded and waits on
				// sentencesLoading instead of building a duplicate.
				sentences.Add(id, sentence);
				sentencesLoading.Add(id);
				// A group id of -1 means the sentence has no group. The group is fetched before
				// the words, one after the other.
				if (sentence.groupId != -1 && !IsGroupLoaded(sentence.groupId)) {
					yield return StartCoroutine(GetGroupRoutine(sentence.groupId, (group) => { }));
				}
				// This local list shadows the static wordIds field; it holds the chunk word ids
				// that are not -1 and not yet cached.
				var wordIds = sentence.chunks.Select(c => c.wordId).Where(w => w != -1 && !IsWordLoaded(w));
				yield return StartCoroutine(GetWordRoutine(wordIds, (word) => { }));
				// Clearing the mark releases any other load waiting on this sentence.
				sentencesLoading.Remove(id);
			}
			else {
				sentence = sentences[id];
				// A sentence that another load is still resolving is waited for.
				yield return new WaitWhile(() => sentencesLoading.Contains(id));
			}
			
			sentenceList.Add(sentence);
		}
		callback(sentenceList);
	}
#endregion
	
#region Words
	public static bool IsWordLoaded(int id) {
		return words.ContainsKey(id);
	}
	
	public static Word GetWord(int id) {
		return words.ContainsKey(id) ? words[id] : null;
	}
	
	public static WordData GetWordData(int id) {
		foreach(var kv in wordIds) {
			foreach(var word in kv.Value) {
				if(word.id == id)
					return word;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Fetches the given word ids and hands the resulting Word objects to the callback.
	/// </summary>
	public static void LoadWords(IEnumerable<int> ids, Action<IEnumerable<Word>> callback) {
		StartCoroutine(GetWordRoutine(ids, callback));
	}
	
	private static IEnumerator GetWordRoutine(IEnumerable<int> ids, Action<IEnumerable<Word>> callback) {
		// Empty input gives the callback null and makes no request.
		if(ids.Count() == 0) {
			callback(null);
			yield break;
		}
		
		var idList = ids.Select(id => (JSONValue)new JSONNumberValue(id)).ToList();
		var info = new Dictionary<string, JSONValue>() {
			{"ids", new JSONArrayCollection(idList)}
		};
		var request = APIInterface.CreateRequest("get", "word", info);
		JSONNode data = null;
		yield return APIInterface.RequestRoutine(request, (d) => data = d, Error);
		
		var wordList = new List<Word>();
		foreach (JSONNode wordData in data.Childs) {
			Word word = null;
			var id = wordData["id"].AsInt;
			// The cache is checked again after the request, so an id added by another load during
			// the wait keeps its existing object and Add does not see a duplicate key.
			if(!IsWordLoaded(id)) {
				word = new Word(wordData);
				
				words.Add(id, word);
			}
			else {
				word = words[id];
			}
			
			wordList.Add(word);
		}
		callback(wordList);
	}
#endregion
#region Groups
	public static bool IsGroupLoaded(int id) {
		return groups.ContainsKey(id);
	}
	
	public static Group GetGroup(int id) {
		return groups.ContainsKey(id) ? groups[id] : null;
	}
	
	/// <summary>
	/// Answers at once from the cache, without starting a coroutine, when the group is already
	/// loaded.
	/// </summary>
	public static void LoadGroup(int id, Action<Group> callback) {
		if (groups.ContainsKey(id)) {
			callback(groups[id]);
			return;
		}
		
		StartCoroutine(GetGroupRoutine(id, callback));
	}
	
	private static IEnumerator GetGroupRoutine(int id, Action<Group> callback) {
		var info = new Dictionary<string, JSONValue>() {
			{"id", new JSONNumberValue(id)}
		};
		var request = APIInterface.CreateRequest("get", "group", info);
		JSONNode data = null;
		yield return APIInterface.RequestRoutine(request, (d) => data = d, Error);
		
		// Checked after the request because another load may have cached the same group meanwhile;
		// the callback then gets the cached object.
		if(!IsGroupLoaded(id)) {
			Group group = new Group(data);
			
			groups.Add(id, group);
			callback(group);
		}
		else {
			callback(groups[id]);
		}
	}
#endregion

	public static void GetUser(int uid, Action<User> callback) {
		StartCoroutine(GetUserRoutine(uid, callback));
	}
	
	public static void GetUserWords(int uid, Action<Dictionary<int, WordStats>> callback) {
		StartCoroutine(GetUserWordsRoutine(uid, callback));
	}
	
	/// <summary>
	/// Makes three requests one after another, for user data, then word stats, then sentence stats,
	/// and builds the User from all three.
	/// </summary>
	private static IEnumerator GetUserRoutine(int uid, Action<User> callback) {
		JSONNode userData = null;
		Dictionary<int, WordStats> seenWords = null;
		Dictionary<int, SentenceStats> seenSentences = null;
		
		var info = new Dictionary<string, JSONValue>() {
			{"uid", new JSONNumberValue(uid)}
		};
		
		yield return APIInterface.RequestRoutine(APIInterface.CreateRequest("user", "data", info), data => { userData = data; }, Error);
		// A response carrying an error field stops the sequence before the stats requests, and the
		// callback gets null.
		if(userData["error"] != null) {
			Debug.LogError("Error Getting User Data: " + userData["error"].Value);
			callback(null);
			yield break;
		}
		
		yield return APIInterface.RequestRoutine(APIInterface.CreateRequest("user", "getWordStats", info), 
			wordStats => { seenWords = ParseWordStats(wordStats); }, Error);
		
		yield return APIInterface.RequestRoutine(APIInterface.CreateRequest("user", "getSentenceStats", info), 
			sentenceStats => { seenSentences = ParseSentenceStats(sentenceStats); }, Error);
		
		var user = new User(uid, userData, seenWords, seenSentences);
		callback(user);
	}
	
	private static IEnumerator GetUserWordsRoutine(int uid, Action<Dictionary<int, WordStats>> callback) {
		var info = new Dictionary<string, JSONValue>() {
			{"uid", new JSONNumberValue(uid)}
		};
		
		yield return APIInterface.RequestRoutine(APIInterface.CreateRequest("user", "getWordStats", info), 
			wordStats => { callback(ParseWordStats(wordStats)); }, Error);
	}
									  
	/// <summary>
	/// Builds word stats keyed by the "m_id" field; Dictionary.Add throws if the same id appears
	/// twice.
	/// </summary>
	private static Dictionary<int, WordStats> ParseWordStats(JSONNode jsonData) {
		var seenWords = new Dictionary<int, WordStats>();
		for(var i = 0; i < jsonData.Count; i++) {
			var metaData = jsonData[i];
			var id = metaData["m_id"].AsInt;
			var wordStats = new WordStats(metaData);
			seenWords.Add(id, wordStats);
		}
		
		return seenWords;
	}
	
	/// <summary>
	/// Builds sentence stats keyed by "s_id" from the four counter fields; a repeated id makes Add
	/// throw.
	/// </summary>
	private static Dictionary<int, SentenceStats> ParseSentenceStats(JSONNode jsonData) {
		var seenSentences = new Dictionary<int, SentenceStats>();
		for(var i = 0; i < jsonData.Count; i++) {
			var dataPoint = jsonData[i];
			var id = dataPoint["s_id"].AsInt;
			var timesTested = dataPoint["times_tested"].AsInt;
			var timesCorrect = dataPoint["times_correct"].AsInt;
			var timesIncorrect = dataPoint["times_incorrect"].AsInt;
			var timesPartial = dataPoint["times_partial"].AsInt;
			var stats = new SentenceStats(timesTested, timesCorrect, timesIncorrect, timesPartial);
			seenSentences.Add(id, stats);
		}
		
		return seenSentences;
	}
	
	public static void UpdateTrialWords(User user, int remainingWords, Action callback) {
		var info = new Dictionary<string, JSONValue>() {
			{"uid", new JSONNumberValue(user.UID)},
			{"remaining", new JSONNumberValue(remainingWords)}
		};
		var request = APIInterface.CreateRequest("user", "wordsRemaining", info);
		APIInterface.MakeAPIRequest(request, result => {
			// The local user is changed only after the server answers, so both sides keep the same
			// count.
			user.SetWordsRemaining(remainingWords);
			callback();
		}, Error);
	}
	
	public static void HasCompletedSurvey(User user, Action callback) {
		var info = new Dictionary<string, JSONValue>() {
			{"uid", new JSONNumberValue(user.UID)}
		};
		var request = APIInterface.CreateRequest("user", "completedSurvey", info);
		APIInterface.MakeAPIRequest(request, result => {
			user.SetSurveyCompleted();
			callback();
		}, Error);
	}
	
	public static void PostSurveyData(JSONValue data, Action callback) {
		var request = APIInterface.CreateRequest("user", "surveyData", data);
		APIInterface.MakeAPIRequest(request, result => {
			callback();
		}, Error);
	}
	
	public static void FeedbackData(JSONValue data, Action callback) {
		var request = APIInterface.CreateRequest("user", "feedbackData", data);
		APIInterface.MakeAPIRequest(request, result => {
			callback();
		}, Error);
	}
	
	public static void SeenWord(User user, Word word, Action callback) {
		var info = new Dictionary<string, JSONValue>() {
			{"uid", new JSONNumberValue(user.UID)},
			{"mid", new JSONNumberValue(word.id)}
		};
		var request = APIInterface.CreateRequest("user", "seenWord", info);
		APIInterface.MakeAPIRequest(request, result => {
			callback();
		}, Error);
	}
	
	public static void UpdateWord(User user, Word word, WordStats stats, Action callback) {
		var info = stats.ToJSON(user.UID, word.id);
		var request = APIInterface.CreateRequest("user", "putWordStats", info);
		APIInterface.MakeAPIRequest(request, result => {
			callback();
		}, Error);
	}
	
	public static void UpdateSentence(User user, Sentence sentence, SentenceStats stats, Action callback) {
		// The stats are written field by field into a JSON object together with the user and
		// sentence ids.
		var infoList = new Dictionary<JSONStringValue, JSONValue>();
		infoList.Add(new JSONStringValue("timesTested"), new JSONNumberValue(stats.timesTested));
		infoList.Add(new JSONStringValue("timesCorrect"), new JSONNumberValue(stats.timesCorrect));
		infoList.Add(new JSONStringValue("timesIncorrect"), new JSONNumberValue(stats.timesIncorrect));
		infoList.Add(new JSONStringValue("timesPartial"), new JSONNumberValue(stats.timesPartial));
		
		infoList.Add(new JSONStringValue("uid"), new JSONNumberValue(user.UID));
		infoList.Add(new JSONStringValue("sid"), new JSONNumberValue(sentence.id));
		var request = APIInterface.CreateRequest("user", "putSentenceStats", new JSONObjectCollection(infoList));
		APIInterface.MakeAPIRequest(request, result => {
			callback();
		}, Error);
	}
	
	public static void UpdateSettings(User user, Action callback) {
		var request = APIInterface.CreateRequest("user", "updateSettings", user.settings.ToJSON());
		APIInterface.MakeAPIRequest(request, result => callback(), Error);
	}
	
	public static void PreviousSessions(User user, Action<List<Session>> callback) {
		var info = new Dictionary<string, JSONValue>() {
			{"uid", new JSONNumberValue(user.UID)}
		};
		var request = APIInterface.CreateRequest("user", "previousSessions", info);
		APIInterface.MakeAPIRequest(request, result => {
			var sessions = new List<Session>();
			foreach(var sessionData in result.Childs) {
				var sessionID = sessionData["sess_id"].AsInt;
				// Start times are parsed with DateTime.Parse, which throws on a value it cannot
				// read.
				var sessionStart = DateTime.Parse(sessionData["start_time"].Value);
				DateTime dt;
				// An end time that does not parse becomes null, so a session with no usable end
				// time keeps a null end.
				DateTime? sessionEnd = DateTime.TryParse(sessionData["end_time"].Value, out dt) ? dt : default(DateTime?);
				
				var session = new Session(sessionID, sessionStart, sessionEnd);
				
				foreach(var lessonData in sessionData["lessons"].Childs) {
					var lessonID = lessonData["less_id"].AsInt;
					var lessonStart = DateTime.Parse(lessonData["start_time"].Value);
					DateTime dt2;
					// Lesson end times follow the same rule: unparsable gives null.
					DateTime? lessonEnd = DateTime.TryParse(lessonData["end_time"].Value, out dt2) ? dt2 : default(DateTime?);
					
					var lessonSize = lessonData["lesson_size"].AsInt;
					var revisionSize = lessonData["revision_size"].AsInt;
					var wordsLearnt = lessonData["words_learnt"].AsInt;
					var numShuffles = lessonData["num_shuffles"].AsInt;
					var numQuizzes = lessonData["num_quizzes"].AsInt;
					var level = lessonData["level"].AsInt;
					
					var lesson = new Lesson(lessonID, lessonStart, lessonEnd, level, lessonSize, revisionSize, wordsLearnt, numShuffles, numQuizzes);
					session.AddLesson(lesson);
				}
				sessions.Add(session);
			}
			callback(sessions);
		}, Error);
	}
	
	public static void SkipTolevel(User user, int level, Action callback) {
		var info = new Dictionary<string, JSONValue>() {
			{"uid", new JSONNumberValue(user.UID)},
			{"level", new JSONNumberValue(level)}
		};
		var request = APIInterface.CreateRequest("user", "skipToLevel", info);
		APIInterface.MakeAPIRequest(request, result => {
			callback();
		}, Error);
	}
	
	public static void SetBeginner(User user, bool value, Action callback) {
		// The flag is sent as the number 1 or 0.
		var info = new Dictionary<string, JSONValue>() {
			{"uid", new JSONNumberValue(user.UID)},
			{"value", new JSONNumberValue(value ? 1 : 0)}
		};
		var request = APIInterface.CreateRequest("user", "setBeginner", info);
		APIInterface.MakeAPIRequest(request, data => { 
			callback();
		}, Error);
	}
	
	
	public static void NewSession(int UID, bool firstSession, Action<Session> callback) {
		var sessID = -1;
		var info = new Dictionary<string, JSONValue>() {
			{"uid", new JSONNumberValue(UID)}
		};
		var request = APIInterface.CreateRequest("session", "newSession", info);
		APIInterface.MakeAPIRequest(request, result => {
			// The server assigns the session id; the Session is built only after the response
			// arrives.
			sessID = result["id"].AsInt;
			var session = new Session(sessID, firstSession);
			callback(session);
		}, Error);
	}
	
	public static void EndSession(int sessID, Action callback) {
		var info = new Dictionary<string, JSONValue>() {
			{"sessID", new JSONNumberValue(sessID)}
		};
		var request = APIInterface.CreateRequest("session", "updateSessionEnd", info);
		APIInterface.RequestRoutine(request, result => {
			callback();
		}, Error);
	}
	
	
	public static void UpdateSessionEnd(int sessID, Action callback) {
		var info = new Dictionary<string, JSONValue>() {
			{"sessID", new JSONNumberValue(sessID)}
		};
		var request = APIInterface.CreateRequest("session", "updateSessionEnd", info);
		APIInterface.MakeAPIRequest(request, result => {
			callback();
		}, Error);
	}
	
	/// <summary>
	/// Creates a lesson and, for verified trial users, lowers the trial word count; the callback
	/// runs only once both steps are done.
	/// </summary>
	public static void NewLesson(User user, Session session, int level, int newWordCount, int revisionWordCount, Action callback) {
		var firstFinished = false;
		// Acts as a two-step join: the first call only sets the flag and the second runs the
		// callback. When no trial update is needed, the helper is called right away, so the lesson
		// response alone completes the pair.
		Action callbackHelper = () => {
			if(firstFinished)
				callback();
			else
				firstFinished = true;
		};
		NewLesson(user.UID, session.sessID, level, newWordCount, revisionWordCount, lesson => {
			session.NewLesson(lesson);
			callbackHelper();
		});
		
		if(Controller.verified && user.isTrialUser) {
			// For example, 50 remaining trial words and 10 new words send 40 to the server.
			var remaining = user.trialWordsRemaining - newWordCount;
			UpdateTrialWords(user, remaining, callbackHelper);
		}
		else
			callbackHelper();
	}
	
	/// <summary>
	/// Sends the lesson parameters and builds the Lesson from the id in the response plus the
	/// values passed in.
	/// </summary>
	private static void NewLesson(int UID, int sessID, int level, int newWordCount, int revisionWordCount, Action<Lesson> callback) {
		var lessID = -1;
		var info = new Dictionary<string, JSONValue>() {
			{"uid", new JSONNumberValue(UID)},
			{"sessid", new JSONNumberValue(sessID)},
			{"level", new JSONNumberValue(level)},
			{"wordCount", new JSONNumberValue(newWordCount)},
			{"revisionWordCount", new JSONNumberValue(revisionWordCount)}
		};
		var request = APIInterface.CreateRequest("lesson", "newLesson", info);
		APIInterface.MakeAPIRequest(request, result => {
			lessID = result["id"].AsInt;
			var lesson = new Lesson(lessID, level, newWordCount, revisionWordCount);
			callback(lesson);
		}, Error);
	}
	
	public static void LessonInProgress(User user, IEnumerable<Word> words, Action callback) {
		// Joins the word ids with commas, so ids 12, 7 and 30 give "12,7,30"; Aggregate without a
		// seed throws on an empty word sequence.
		var wordString = words.Select(m => m.id.ToString()).Aggregate((a,b) => a + "," + b);
		var info = new Dictionary<string, JSONValue>() {
			{"uid", new JSONNumberValue(user.UID)},
			{"lesson", new JSONStringValue(wordString)}
		};
		var request = APIInterface.CreateRequest("user", "lessonInProgress", info);
		APIInterface.RequestRoutine(request, result => {
			callback();
		}, Error);
	}
	
	public static void Shuffle(int lessID, Action callback) {
		var info = new Dictionary<string, JSONValue>() {
			{"lessID", new JSONNumberValue(lessID)}
		};
		var request = APIInterface.CreateRequest("lesson", "shuffle", info);
		APIInterface.MakeAPIRequest(request, result => {
			callback();
		}, Error);
	}
	
	public static void WordLearnt(int lessID, Action callback) {
		var info = new Dictionary<string, JSONValue>() {
			{"lessID", new JSONNumberValue(lessID)}
		};
		var request = APIInterface.CreateRequest("lesson", "wordLearnt", info);
		APIInterface.MakeAPIRequest(request, result => {
			callback();
		}, Error);
	}
	
	public static void Quiz(int lessID, Action callback) {
		var info = new Dictionary<string, JSONValue>() {
			{"lessID", new JSONNumberValue(lessID)}
		};
		var request = APIInterface.CreateRequest("lesson", "quiz", info);
		APIInterface.MakeAPIRequest(request, result => {
			callback();
		}, Error);
	}
	
	public static void EndLesson(int lessID, Action callback) {
		var info = new Dictionary<string, JSONValue>() {
			{"lessID", new JSONNumberValue(lessID)}
		};
		var request = APIInterface.CreateRequest("lesson", "endLesson", info);
		// The flag is cleared when the request is made, before and regardless of the server's
		// answer.
		Controller.newUser = false;
		APIInterface.MakeAPIRequest(request, result => {
			callback();
		}, Error);
	}
	
	public static void UpdateLessonEnd(int lessID, Action callback) {
		var info = new Dictionary<string, JSONValue>() {
			{"lessID", new JSONNumberValue(lessID)}
		};
		var request = APIInterface.CreateRequest("lesson", "updateLessonEnd", info);
		APIInterface.MakeAPIRequest(request, result => {
			callback();
		}, Error);
	}
	
	/// <summary>
	/// Empties the caches and reloads the id indexes; the callback runs once the indexes are
	/// filled.
	/// </summary>
	public static void Refresh(Action callback) {
		ClearData();
		StartCoroutine(LoadAllIds(callback));
	}
	
	private static void ClearData() {
		sentences.Clear();
		words.Clear();
		groups.Clear();
		wordIds.Clear();
		sentenceIds.Clear();
	}
	
	/// <summary>
	/// Shows a wait screen under the key "FirstLoad" for the whole load and removes it just before
	/// the callback.
	/// </summary>
	private static IEnumerator LoadAllIds(Action callback) {
		WaitScreen.AddWaitWithScreen("FirstLoad");
		
		var loadFromLocal = false;
		// Without a saved timestamp the data is always downloaded.
		if(PlayerPrefs.HasKey("localVersion")) {
			var request = APIInterface.CreateRequest("get", "timestamp");
			yield return APIInterface.RequestRoutine(request, (data) => {
				var localTimeStamp = DateTime.Parse(PlayerPrefs.GetString("localVersion"));
				var remoteTimeStamp = DateTime.Parse(data["timestamp"].Value);
				// Local files are used when the server's data is no newer than the saved
				// timestamp.
				loadFromLocal = remoteTimeStamp <= localTimeStamp;
			}, Error);
		
		}
		
		if(loadFromLocal) {
			WordsFromFile();
			SentencesFromFile();
		}
		else {
			var t = Time.time;
			yield return StartCoroutine(AllWordIds());
			Debug.Log("wordsTime: " + (Time.time - t));
			
			t = Time.time;
			yield return StartCoroutine(AllSentenceIds());
			Debug.Log("sentencesTime: " + (Time.time - t));
			
			// The timestamp is fetched and saved only after both downloads, so it marks the files
			// that were just written.
			var request = APIInterface.CreateRequest("get", "timestamp");
			yield return APIInterface.RequestRoutine(request, (data) => {
				PlayerPrefs.SetString("localVersion", data["timestamp"].Value);
			}, Error);
		}
		
		WaitScreen.RemoveWait("FirstLoad");
		callback();
	}
	
	/// <summary>
	/// Reads the words.json file written by AllWordIds and groups its records by level, the same
	/// way AllWordIds does.
	/// </summary>
	private static void WordsFromFile() {
		var data = JSONNode.LoadFromFile(cachePath + "words.json");
		foreach(var wordData in data.Childs) {
			var id = wordData["id"].AsInt;
			var level = wordData["level"].AsInt;
			var order = wordData["order"].AsInt;
			var numChars = wordData["numChars"].AsInt;
			
			if(!wordIds.ContainsKey(level))
				wordIds.Add(level, new List<WordData>());
			wordIds[level].Add(new WordData(id, level, order, numChars));
		}
	}
	
	//Grab all the Ids for the levels
	private static IEnumerator AllWordIds() {
		var request = APIInterface.CreateRequest("get", "wordIds");
		yield return APIInterface.RequestRoutine(request, (data) => {
			// The raw response is saved before parsing, so the file holds exactly what
			// WordsFromFile reads later.
			data.SaveToFile(cachePath + "words.json");
			foreach(var wordData in data.Childs) {
				var id = wordData["id"].AsInt;
				var level = wordData["level"].AsInt;
				var order = wordData["order"].AsInt;
				var numChars = wordData["numChars"].AsInt;
				
				if(!wordIds.ContainsKey(level))
					wordIds.Add(level, new List<WordData>());
				wordIds[level].Add(new WordData(id, level, order, numChars));
			}
		}, Error);
	}
	
	/// <summary>
	/// Reads sentences.json and groups the records by level; each record's word ids come from its
	/// "wordIds" array.
	/// </summary>
	private static void SentencesFromFile() {
		var data = JSONNode.LoadFromFile(cachePath + "sentences.json");
		foreach(var sentenceData in data.Childs) {
			var id = sentenceData["id"].AsInt;
			var level = sentenceData["level"].AsInt;
			var wordIds = sentenceData["wordIds"].Childs.Select(w => w.AsInt);
			var sentenceDataPoint = new SentenceData(id, level, wordIds);
			if(!sentenceIds.ContainsKey(level))
				sentenceIds.Add(level, new List<SentenceData>());
			sentenceIds[level].Add(sentenceDataPoint);
		}
	}
	
	private static IEnumerator AllSentenceIds() {
		var request = APIInterface.CreateRequest("get", "sentenceIds");
		yield return APIInterface.RequestRoutine(request, (data) => {
			// The raw response is saved so SentencesFromFile can rebuild the index without a
			// request.
			data.SaveToFile(cachePath + "sentences.json");
			foreach(var sentenceData in data.Childs) {
				var id = sentenceData["id"].AsInt;
				var level = sentenceData["level"].AsInt;
				var wordIds = sentenceData["wordIds"].Childs.Select(w => w.AsInt);
				var sentenceDataPoint = new SentenceData(id, level, wordIds);
				if(!sentenceIds.ContainsKey(level))
					sentenceIds.Add(level, new List<SentenceData>());
				sentenceIds[level].Add(sentenceDataPoint);
			}
		}, Error);
	}
	
	/// <summary>
	/// Hides MonoBehaviour.StartCoroutine with a static version that runs on the stored instance;
	/// it needs Awake to have set the instance.
	/// </summary>
	private static new Coroutine StartCoroutine(IEnumerator enumerator) {
		return ((MonoBehaviour)instance).StartCoroutine(enumerator);
	}
	
	/// <summary>
	/// Used as the failure callback for every request; it throws so the failure is not lost.
	/// </summary>
	private static void Error(string error) {
		throw new UnityException(error);
	}
	
	private void Awake() {
		// Records this component so the static members can start coroutines.
		instance = this;
	}
}
