/*
 * Holds one user's profile, settings and learning progress, built from a JSON record plus
 * dictionaries of per-word and per-sentence stats. Queries such as WordsLearned, RevisionWords and
 * IsSentenceTestable read the in-memory stats, while mutators change those stats first and then
 * pass the changed entry to a DataManager call with an empty callback. UserSettings keeps mute,
 * volume and auto-play, calls back into User.UpdateSettings after each change and converts itself
 * to JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using JSONSharp;
using JSONSharp.Collections;
using JSONSharp.Values;

public class User {
    private Dictionary<int,WordStats> seenWords;
    private Dictionary<int,SentenceStats> seenSentences;
    public Session session;

    /// <summary>
    /// Integer flags count as true when non-zero, except first_run, which must equal 1. Volume
    /// arrives as a percentage and is scaled to 0..1, e.g. 75 becomes 0.75.
    /// </summary>
    public User(int uid, JSONNode userData, Dictionary<int,WordStats> seenWords, Dictionary<int,SentenceStats> seenSentences) {
        this.UID = uid;

        this.username = userData["username"].Value;
        this.firstName = userData["firstname"].Value;
        this.lastName = userData["lastname"].Value;
        this.displayname = userData["display_name"].Value;
        
        this.settings = new UserSettings(this,
                              (userData["autoplay"].AsInt != 0),
                              (userData["mute"].AsInt != 0),
                              (userData["skip_tutorial"].AsInt != 0),
                              userData["volume"].AsFloat * 0.01f,
                              userData["tutorials_seen"].Value);

        this.seenWords = seenWords;
        this.seenSentences = seenSentences;

        // user_type goes through int.Parse, so a non-numeric value throws FormatException here
        // instead of defaulting.
        this.isTrialUser = int.Parse(userData["user_type"].Value) == 1; // "1"=Trial user
        this.trialWordsRemaining = userData["trial_words_remaining"].AsInt;
        
        this.hasCompletedSurvey = userData["has_completed_survey"].AsInt != 0;
        
        this.hasSeenSkillSelect = userData["first_run"].AsInt == 1;
        
        this.defaultLevel = userData["default_level"].AsInt;
        
        this.lastLevel = userData["last_level"].AsInt;
        
        // Empty means no lesson; otherwise the value is a comma-separated id list such as
        // "12,7,30", each id looked up through DataManager.GetWordData with null results dropped.
        // The query is deferred, so the lookups run again on each enumeration.
        if (string.IsNullOrEmpty(userData["lesson_in_progress"].Value)) {
            this.lessonInProgress = null;
        } else {
            this.lessonInProgress = (from s in userData["lesson_in_progress"].Value.Split(',') select DataManager.GetWordData(int.Parse(s))).Where(w => w != null);
        }
    }

    public int UID { get; private set; }
    
    public string displayname { get; private set; }
    
    public string username { get; private set; }
    
    public string firstName { get; private set; }
    
    public string lastName { get; private set; }
    
    /// <summary>
    /// Falls back in order: first and last name only when both are non-empty, then displayname,
    /// then username, then "User"; e.g. firstName "Ann" with an empty lastName yields displayname.
    /// </summary>
    public string fullName {
        get {
            if (!string.IsNullOrEmpty(firstName) && !string.IsNullOrEmpty(lastName)) {
                return firstName + " " + lastName;
            } else if (!string.IsNullOrEmpty(displayname)) {
                return displayname;
            } else if (!string.IsNullOrEmpty(username)) {
                return username;
            }
            return "User";
        }
    }

    public bool isTrialUser { get; private set; }
    
    public int trialWordsRemaining { get; private set; }

    public bool hasCompletedSurvey { get; private set; }

    /// <summary>
    /// True until the first word is added to seenWords.
    /// </summary>
    public bool firstTime {
        get { return seenWords.Count == 0; }
    }
    
    public bool hasSeenSkillSelect { get; private set; }
    
    public int defaultLevel { get; private set; }
    
    public int lastLevel { get; private set; }
    
    public UserSettings settings { get; private set; }

    public IEnumerable<WordData> lessonInProgress { get; private set; }

    
    public void UpdateSettings() {
        DataManager.UpdateSettings(this, () => {});
    }

    public int WordsMemorised() {
        // Uses displayRank, so force-memorised words are counted too.
        return seenWords.Where(kv => (kv.Value.displayRank == WordStats.WordRank.Memorised)).Count();
    }
    
    public bool HasMemorisedWord(int wordId) {
        if (HasSeenWord(wordId)) {
            return (seenWords[wordId].displayRank == WordStats.WordRank.Memorised);
        }
        return false;
    }
    
    public int WordsLearned() {
        // Learned is 1 and Memorised is 2, so >= Learned counts both.
        return seenWords.Where(kv => (kv.Value.displayRank >= WordStats.WordRank.Learned)).Count();
    }
    
    public bool HasLearnedWord(int wordId) {
        if (HasSeenWord(wordId)) {
            return (seenWords[wordId].displayRank >= WordStats.WordRank.Learned);
        }
        return false;
    }
    
    public int WordsSeen() {
        return seenWords.Count;
    }

    public bool HasSeenWord(int wordId) {
        return seenWords.ContainsKey(wordId);
    }
    
    /// <summary>
    /// Words not in seenWords report Unlearned.
    /// </summary>
    public WordStats.WordRank WordRank(int wordId) {
        if (seenWords.ContainsKey(wordId)) {
            return seenWords[wordId].displayRank;
        }
        return WordStats.WordRank.Unlearned;
    }

    /// <summary>
    /// Only the first sighting adds stats and reports to DataManager; repeat calls do nothing.
    /// </summary>
    public void AddSeenWord(Word word) {
        if (!HasSeenWord(word.id)) {
            seenWords.Add(word.id, new WordStats(word.particle));
            DataManager.SeenWord(this, word, () => {});
        }
    }

    /// <summary>
    /// Yields ids whose displayRank is exactly Learned and whose revision date is today or earlier,
    /// so memorised words never appear; only dates are compared, so time of day is ignored.
    /// </summary>
    public IEnumerable<int> RevisionWords() {
        return seenWords.Where(kv => (kv.Value.displayRank == WordStats.WordRank.Learned) && (kv.Value.nextRevision.Date <= DateTime.Now.Date)).Select(kv => kv.Key);
    }
    
    /// <summary>
    /// Both level fields change locally before the DataManager call, without waiting for onSuccess.
    /// </summary>
    public void SkipToLevel(int level, Action onSuccess) {
        this.defaultLevel = level;
        this.lastLevel = level;
        DataManager.SkipTolevel(this, level, onSuccess);
    }
    
    /// <summary>
    /// Unseen words are ignored; otherwise the in-memory stats change first and the updated entry
    /// is then sent through DataManager.UpdateWord. SetWordRank and AdjustWordRepeatTimer follow
    /// the same pattern.
    /// </summary>
    public void QuestionAnswered(Word word, WordStats.Category category, bool correct) {
        if (HasSeenWord(word.id)) {
            this.seenWords[word.id].QuestionAnswered(category, correct);
            DataManager.UpdateWord(this, word, this.seenWords[word.id], () => {});
        }
    }

    public void SetWordRank(Word word, WordStats.WordRank rank) {
        if (HasSeenWord(word.id)) {
            this.seenWords[word.id].SetRank(rank);
            DataManager.UpdateWord(this, word, this.seenWords[word.id], () => {});
        }
    }
    
    /// <summary>
    /// Replaces only the word stats; seenSentences keeps its existing entries.
    /// </summary>
    public void RefreshData(Dictionary<int,WordStats> seenWords) {
        this.seenWords = seenWords;
    }
    
    public void AdjustWordRepeatTimer(Word word, int delta) {
        if (HasSeenWord(word.id)) {
            this.seenWords[word.id].AdjustRepeatTimer(delta);
            DataManager.UpdateWord(this, word, this.seenWords[word.id], () => {});
        }
    }

    /// <summary>
    /// The stored sequence is a deferred Select, so GetWordData runs each time lessonInProgress is
    /// enumerated.
    /// </summary>
    public void LessonInProgress(IEnumerable<Word> words) {
        lessonInProgress = words.Select(w => DataManager.GetWordData(w.id));
        DataManager.LessonInProgress(this, words, () => {});
    }

    /// <summary>
    /// Clears the local lesson and passes the id of Controller.currentLesson to
    /// DataManager.EndLesson.
    /// </summary>
    public void EndLesson() {
        lessonInProgress = null;
        DataManager.EndLesson(Controller.currentLesson.lessID, () => {});
    }

    /// <summary>
    /// Like SetSurveyCompleted, this changes only the local value and makes no DataManager call.
    /// </summary>
    public void SetWordsRemaining(int remaining) {
        trialWordsRemaining = remaining;
    }

    public void SetSurveyCompleted() {
        hasCompletedSurvey = true;
    }

    /// <summary>
    /// Testable when every word is either below the given level or already seen; e.g. at level 3,
    /// words at levels 1 and 2 pass and a level-3 word passes only if seen. A sentence with no
    /// words returns true.
    /// </summary>
    public bool IsSentenceTestable(SentenceData sentenceData, int level) {
        foreach (int wordID in sentenceData.words) {
            WordData wordData = DataManager.GetWordData(wordID);

            if ((wordData.level < level) || (seenWords.ContainsKey(wordID))) {
                continue;
            } else {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same test as IsSentenceTestable but tolerates one failing word: the first failure clears
    /// missAllowed and the second returns false.
    /// </summary>
    public bool IsSentenceNearTestable(SentenceData sentenceData, int level) {
        bool missAllowed = true;
        foreach (int wordID in sentenceData.words) {
            WordData wordData = DataManager.GetWordData(wordID);

            if ((wordData.level < level) || (seenWords.ContainsKey(wordID))) {
                continue;
            } else if (missAllowed) {
                missAllowed = false; // let's see what else we are missing before we consider this candidate
            } else {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Creates the sentence's stats on first use, increments one counter and sends the whole entry;
    /// SentenceCorrect, SentenceIncorrect and SentencePartial differ only in the counter.
    /// </summary>
    public void SentenceTested(Sentence sentence) {
        if (!seenSentences.ContainsKey(sentence.id)) {
            seenSentences.Add(sentence.id, new SentenceStats());
        }
        seenSentences[sentence.id].timesTested++;
        DataManager.UpdateSentence(this, sentence, seenSentences[sentence.id], () => {});
    }

    public void SentenceCorrect(Sentence sentence) {
        if (!seenSentences.ContainsKey(sentence.id)) {
            seenSentences.Add(sentence.id, new SentenceStats());
        }
        seenSentences[sentence.id].timesCorrect++;
        DataManager.UpdateSentence(this, sentence, seenSentences[sentence.id], () => {});
    }
    
    public void SentenceIncorrect(Sentence sentence) {
        if (!seenSentences.ContainsKey(sentence.id)) {
            seenSentences.Add(sentence.id, new SentenceStats());
        }
        seenSentences[sentence.id].timesIncorrect++;
        DataManager.UpdateSentence(this, sentence, seenSentences[sentence.id], () => {});
    }

    public void SentencePartial(Sentence sentence) {
        if (!seenSentences.ContainsKey(sentence.id)) {
            seenSentences.Add(sentence.id, new SentenceStats());
        }
        seenSentences[sentence.id].timesPartial++;
        DataManager.UpdateSentence(this, sentence, seenSentences[sentence.id], () => {});
    }
}

/// <summary>
/// Holds the settings a user can change; each setter stores the value and then calls
/// user.UpdateSettings, which passes the user to DataManager.UpdateSettings.
/// </summary>
public class UserSettings {
    private User user;

    public UserSettings(User user, bool autoPlay, bool mute, bool skipTutorial, float volume, string tutorialsSeenString) {
        this.user = user;
        
        this.autoPlay = autoPlay;
        this.mute = mute;
        this.volume = volume;
    }

    public float volume { get; private set; }
    public bool mute { get; private set; }
    public bool autoPlay { get; private set; }

    public void SetVolume(float value) {
        volume = value;
        user.UpdateSettings();
    }
    public void SetMute(bool value) {
        mute = value;
        user.UpdateSettings();
    }
    public void SetAutoPlay(bool value) {
        autoPlay = value;
        user.UpdateSettings();
    }
    
    /// <summary>
    /// Volume returns to a whole percentage, truncated, so 0.756 becomes 75; booleans become 1 or 0
    /// and u_id comes from the owning user.
    /// </summary>
    public JSONValue ToJSON() {
        return new JSONObjectCollection(new Dictionary<JSONStringValue, JSONValue> {
            { new JSONStringValue("u_id"), new JSONNumberValue(user.UID) },
            { new JSONStringValue("mute"), new JSONNumberValue(this.mute ? 1 : 0) },
            { new JSONStringValue("autoplay"), new JSONNumberValue(this.autoPlay ? 1 : 0) },
            { new JSONStringValue("volume"), new JSONNumberValue((int)(this.volume * 100.0f)) },
            { new JSONStringValue("skip_tutorial"), new JSONNumberValue(1) },
            { new JSONStringValue("tutorials_seen"), new JSONStringValue(string.Empty) }
        });
    }
}
