// Stand-in for the app's JSON API: the requests it answers, each read and written as its caller in src/ does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

public partial class ApiServer
{
	static readonly HashSet<string> UserRequests = new HashSet<string> {
		"user/data", "user/getWordStats", "user/getSentenceStats", "user/previousSessions", "user/seenWord", "user/putWordStats",
		"user/putSentenceStats", "user/updateSettings", "user/wordsRemaining", "user/completedSurvey", "user/surveyData",
		"user/feedbackData", "user/skipToLevel", "user/setBeginner", "user/lessonInProgress", "session/newSession",
		"lesson/newLesson", "database/forceMemorised"
	};

	/// <summary>
	/// A request is {"type", "category"} with its fields either beside them (DataManager's tag
	/// requests) or in "data" (requests built from a JSON value); both are read as one set.
	/// </summary>
	JsonNode Api(string body, ref int status)
	{
		JsonObject request;
		try {
			// APIInterface doubles every backslash before sending.
			request = ParseObject(body.Replace("\\\\", "\\")) ?? ParseObject(body);
		} catch (JsonException) {
			request = null;
		}
		if (request == null) {
			status = 400;
			return Error("The request is not a JSON object.");
		}
		var fields = new Dictionary<string, JsonNode>();
		foreach (var field in request) {
			fields[field.Key] = field.Value;
		}
		if (request["data"] is JsonObject data) {
			foreach (var field in data) {
				fields[field.Key] = field.Value;
			}
		}
		string name = Str(request["type"]) + "/" + Str(request["category"]);
		JsonNode answer = Answer(name, fields);
		if (answer == null) {
			status = 400;
			return Error("Unknown request: " + name);
		}
		return answer;
	}

	static JsonObject ParseObject(string text)
	{
		try {
			return JsonNode.Parse(text) as JsonObject;
		} catch (JsonException) {
			return null;
		}
	}

	JsonNode Answer(string name, Dictionary<string, JsonNode> f)
	{
		Func<string, int> I = key => Int(f.GetValueOrDefault(key));
		Func<string, string> S = key => Str(f.GetValueOrDefault(key));
		switch (name) {
			case "get/timestamp":
				return new JsonObject { ["timestamp"] = Str(State["timestamp"]) };
			case "get/wordIds":
				return new JsonArray(Items("words").Select(w => (JsonNode)new JsonObject {
					["id"] = Int(w["id"]), ["level"] = Int(w["level"]), ["order"] = Order(w), ["numChars"] = Str(w["chinese"]).Length
				}).ToArray());
			case "get/sentenceIds":
				return new JsonArray(Items("sentences").Select(s => (JsonNode)new JsonObject {
					["id"] = Int(s["id"]), ["level"] = Int(s["level"]),
					["wordIds"] = new JsonArray(s["chunks"].AsArray().Select(c => Int(c[1])).Where(id => id != -1).Distinct().Select(id => (JsonNode)id).ToArray())
				}).ToArray());
			case "get/word":
				return new JsonArray(Ids(f).Select(id => Items("words").FirstOrDefault(w => Int(w["id"]) == id)).Where(w => w != null).Select(WordJson).ToArray());
			case "get/sentence":
				return new JsonArray(Ids(f).Select(id => Items("sentences").FirstOrDefault(s => Int(s["id"]) == id)).Where(s => s != null).Select(SentenceJson).ToArray());
			case "get/group": {
				var group = Items("groups").FirstOrDefault(g => Int(g["g_id"]) == I("id"));
				return group == null ? Error("No such group.") : group.DeepClone();
			}
			case "verify/data":
				return new JsonObject { ["result"] = 1 };
			case "debug/words":
				return new JsonArray(Items("words").Select(WordJson).ToArray());
			case "debug/sentences":
				return new JsonArray(Items("sentences").Select(SentenceJson).ToArray());
			case "audio/get": {
				// Speaks the text into the bucket under folder/id and answers the clip's address.
				string key = S("folder") + "/" + S("id");
				storedClips[key] = Wav(SpeechSeconds(S("text") ?? ""));
				return JsonValue.Create("http://127.0.0.1:" + Port + "/bucket/" + key + ".wav");
			}
			case "user/login": {
				var match = Items("users").FirstOrDefault(u => Str(u["username"]) == S("username") && Str(u["password"]) == S("password"));
				return match == null ? Error("Wrong username or password.") : new JsonObject { ["uid"] = Int(match["uid"]) };
			}
			case "session/updateSessionEnd": {
				var session = Items("users").SelectMany(u => u["sessions"].AsArray()).FirstOrDefault(s => Int(s["sess_id"]) == I("sessID"));
				if (session == null) {
					return Error("No such session.");
				}
				session["end_time"] = Time(DateTime.Now);
				return Done();
			}
		}
		if (name.StartsWith("lesson/") && name != "lesson/newLesson") {
			return LessonRequest(name.Substring(7), I("lessID"));
		}

		if (!UserRequests.Contains(name)) {
			return null;
		}
		JsonObject user = FindUser(f.ContainsKey("uid") ? I("uid") : I("u_id"));
		if (user == null) {
			return Error("No such user.");
		}
		switch (name) {
			case "user/data": {
				// Sessions opened from now on belong to this sign-in, not to its previous sessions.
				user["signed_in_from"] = nextSession;
				var answer = new JsonObject();
				foreach (var key in new[] { "username", "firstname", "lastname", "display_name", "user_type", "trial_words_remaining",
					"has_completed_survey", "first_run", "default_level", "last_level", "lesson_in_progress",
					"autoplay", "mute", "volume", "skip_tutorial", "tutorials_seen" }) {
					if (user[key] != null) {
						answer[key] = user[key].DeepClone();
					}
				}
				return answer;
			}
			case "user/getWordStats":
				return new JsonArray(user["words"].AsArray().Select(StatsJson).ToArray());
			case "user/getSentenceStats":
				return user["sentences"].DeepClone();
			case "user/previousSessions": {
				int before = user["signed_in_from"] != null ? Int(user["signed_in_from"]) : int.MaxValue;
				return new JsonArray(user["sessions"].AsArray().Where(s => Int(s["sess_id"]) < before).Select(s => s.DeepClone()).ToArray());
			}
			case "user/seenWord":
				if (FindWord(I("mid")) == null) {
					return Error("No such word.");
				}
				WordStats(user, I("mid"));
				return Done();
			case "user/putWordStats": {
				if (FindWord(I("m_id")) == null) {
					return Error("No such word.");
				}
				var stats = WordStats(user, I("m_id"));
				DateTime next;
				stats["status"] = I("status");
				stats["next_revision"] = DateTime.TryParse(S("next_revision"), CultureInfo.InvariantCulture, DateTimeStyles.None, out next)
					? next.ToString(RevisionFormat, CultureInfo.InvariantCulture) : "null";
				stats["revision_step"] = I("revision_step");
				foreach (var key in new[] { "translation", "tone", "pinyin", "listening" }) {
					stats[key] = S(key) ?? "";
				}
				return Done();
			}
			case "user/putSentenceStats": {
				var sentences = user["sentences"].AsArray();
				var stats = sentences.FirstOrDefault(s => Int(s["s_id"]) == I("sid"));
				if (stats == null) {
					stats = new JsonObject { ["s_id"] = I("sid") };
					sentences.Add(stats);
				}
				stats["times_tested"] = I("timesTested");
				stats["times_correct"] = I("timesCorrect");
				stats["times_incorrect"] = I("timesIncorrect");
				stats["times_partial"] = I("timesPartial");
				return Done();
			}
			case "user/updateSettings":
				user["mute"] = I("mute");
				user["autoplay"] = I("autoplay");
				user["volume"] = I("volume");
				user["skip_tutorial"] = I("skip_tutorial");
				user["tutorials_seen"] = S("tutorials_seen") ?? "";
				return Done();
			case "user/wordsRemaining":
				user["trial_words_remaining"] = I("remaining");
				return Done();
			case "user/completedSurvey":
				user["has_completed_survey"] = 1;
				return Done();
			case "user/surveyData":
			case "user/feedbackData": {
				var entry = new JsonObject();
				foreach (var field in f.Where(kv => kv.Key != "type" && kv.Key != "category" && kv.Key != "data")) {
					entry[field.Key] = field.Value?.DeepClone();
				}
				State[name == "user/surveyData" ? "surveys" : "feedback"].AsArray().Add(entry);
				return Done();
			}
			case "user/skipToLevel":
				user["default_level"] = I("level");
				user["last_level"] = I("level");
				return Done();
			case "user/setBeginner":
				// The skill select has been seen, whichever way the user chose.
				user["first_run"] = 1;
				user["beginner"] = I("value");
				return Done();
			case "user/lessonInProgress":
				user["lesson_in_progress"] = S("lesson") ?? "";
				return Done();
			case "session/newSession": {
				int id = nextSession++;
				user["sessions"].AsArray().Add(new JsonObject {
					["sess_id"] = id, ["start_time"] = Time(DateTime.Now), ["end_time"] = null, ["lessons"] = new JsonArray()
				});
				return new JsonObject { ["id"] = id };
			}
			case "lesson/newLesson": {
				var session = user["sessions"].AsArray().FirstOrDefault(s => Int(s["sess_id"]) == I("sessid"));
				if (session == null) {
					return Error("No such session.");
				}
				int id = nextLesson++;
				session["lessons"].AsArray().Add(new JsonObject {
					["less_id"] = id, ["start_time"] = Time(DateTime.Now), ["end_time"] = null, ["level"] = I("level"),
					["lesson_size"] = I("wordCount"), ["revision_size"] = I("revisionWordCount"),
					["words_learnt"] = 0, ["num_shuffles"] = 0, ["num_quizzes"] = 0
				});
				// A revision lesson (level -1) leaves the last level as it was.
				if (I("level") >= 0) {
					user["last_level"] = I("level");
				}
				return new JsonObject { ["id"] = id };
			}
			case "database/forceMemorised": {
				WordStats(user, I("mid"))["force_memorised"] = 1;
				return new JsonArray(user["words"].AsArray().Select(s => (JsonNode)new JsonObject {
					["m_id"] = Int(s["m_id"]),
					["rank"] = Int(s["force_memorised"]) != 0 || Int(s["status"]) == 2 ? "Memorised" : Int(s["status"]) == 1 ? "Learned" : "Learning"
				}).ToArray());
			}
		}
		return null;
	}

	/// <summary>shuffle, wordLearnt and quiz count up; endLesson and updateLessonEnd set the end time.</summary>
	JsonNode LessonRequest(string category, int lessID)
	{
		foreach (var user in Items("users")) {
			foreach (var session in user["sessions"].AsArray()) {
				var lesson = session["lessons"].AsArray().FirstOrDefault(l => Int(l["less_id"]) == lessID);
				if (lesson == null) {
					continue;
				}
				string counter = category == "shuffle" ? "num_shuffles" : category == "wordLearnt" ? "words_learnt" : category == "quiz" ? "num_quizzes" : null;
				if (counter != null) {
					lesson[counter] = Int(lesson[counter]) + 1;
				} else if (category == "endLesson" || category == "updateLessonEnd") {
					lesson["end_time"] = Time(DateTime.Now);
					if (category == "endLesson") {
						user["lesson_in_progress"] = "";
					}
				} else {
					return null;
				}
				return Done();
			}
		}
		return Error("No such lesson.");
	}

	static JsonObject Error(string message)
	{
		return new JsonObject { ["error"] = message };
	}

	static JsonObject Done()
	{
		return new JsonObject { ["result"] = 1 };
	}

	static IEnumerable<int> Ids(Dictionary<string, JsonNode> f)
	{
		return f.GetValueOrDefault("ids") is JsonArray ids ? ids.Select(Int) : Enumerable.Empty<int>();
	}

	JsonObject FindUser(int uid)
	{
		return Items("users").FirstOrDefault(u => Int(u["uid"]) == uid) as JsonObject;
	}

	JsonNode FindWord(int id)
	{
		return Items("words").FirstOrDefault(w => Int(w["id"]) == id);
	}

	static int Order(JsonNode word)
	{
		return word["order"] != null ? Int(word["order"]) : Int(word["id"]);
	}

	/// <summary>The user's stats for a word, made (seen, not yet learned) when there are none.</summary>
	static JsonNode WordStats(JsonObject user, int wordId)
	{
		var words = user["words"].AsArray();
		var stats = words.FirstOrDefault(s => Int(s["m_id"]) == wordId);
		if (stats == null) {
			stats = new JsonObject { ["m_id"] = wordId, ["status"] = 0, ["next_revision"] = "null", ["revision_step"] = 0 };
			words.Add(stats);
		}
		return stats;
	}

	JsonNode StatsJson(JsonNode stats)
	{
		var word = FindWord(Int(stats["m_id"]));
		var answer = new JsonObject {
			["m_id"] = Int(stats["m_id"]), ["status"] = Int(stats["status"]), ["next_revision"] = Str(stats["next_revision"]) ?? "null",
			["revision_step"] = Int(stats["revision_step"]), ["particle"] = word != null ? Int(word["particle"]) : 0,
			["force_memorised"] = Int(stats["force_memorised"])
		};
		foreach (var key in new[] { "translation", "tone", "pinyin", "listening" }) {
			answer[key] = Str(stats[key]) ?? "";
		}
		return answer;
	}

	static JsonNode WordJson(JsonNode word)
	{
		var answer = new JsonObject {
			["id"] = Int(word["id"]), ["chinese"] = Str(word["chinese"]), ["pinyin"] = Str(word["pinyin"]), ["english"] = Str(word["english"]),
			["level"] = Int(word["level"]), ["order"] = Order(word), ["particle"] = Int(word["particle"])
		};
		for (int i = 1; i <= 10; i++) {
			answer["data" + i] = Str(word["data" + i]) ?? "";
		}
		return answer;
	}

	/// <summary>Seed chunks are [chinese, word id or -1, pinyin, english, english index or -1], in Chinese order.</summary>
	static JsonNode SentenceJson(JsonNode sentence)
	{
		int id = Int(sentence["id"]);
		var chunks = sentence["chunks"].AsArray();
		return new JsonObject {
			["s_id"] = id, ["level"] = Int(sentence["level"]), ["g_id"] = sentence["group"] != null ? Int(sentence["group"]) : -1,
			["chunks"] = new JsonArray(chunks.Select((c, i) => (JsonNode)new JsonObject {
				["sw_id"] = id * 100 + i, ["s_id"] = id, ["m_id"] = Int(c[1]), ["chinese"] = Str(c[0]), ["pinyin"] = Str(c[2]),
				["english"] = Str(c[3]), ["chinese_index"] = i, ["english_index"] = Int(c[4])
			}).ToArray())
		};
	}
}
