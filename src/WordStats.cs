/*
 * Tracks one user's progress on one word: a rank, a spaced-revision schedule and four fixed-length
 * answer histories. Both constructors funnel into Init, which sizes every history to
 * historyLength, so later methods can assume ten entries. QuestionAnswered pushes results into a
 * history, SetRank and AdjustRepeatTimer move the schedule, and ToJSON writes the state back out
 * with user and word ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using SimpleJSON;
using JSONSharp;
using JSONSharp.Collections;
using JSONSharp.Values;

public class WordStats {
    public enum WordRank : int {
        Memorised = 2,
        Learned = 1,
        Unlearned = 0
    }
    
    public enum Category {
        Translation,
        Tone,
        Pinyin,
        Listening
    }

    /// <summary>
    /// Fresh stats for a newly seen word: Unlearned, step 0, revision due today and all-false
    /// histories.
    /// </summary>
    public WordStats(bool wordIsParticle) {
        Init(0, DateTime.Now.Date, 0, new bool[0], new bool[0], new bool[0], new bool[0], wordIsParticle, false);
    }

    public WordStats(JSONNode data) {
        string revisionString = data["next_revision"].Value;
        // The literal "null" falls back to today; any other value must match the millisecond UTC
        // format exactly or ParseExact throws. Each history character other than '0' counts as
        // correct, e.g. "1101" becomes true, true, false, true.
        DateTime next_revision = revisionString == "null" ? DateTime.Now.Date : DateTime.ParseExact(revisionString, "yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        Init(data["status"].AsInt, 
             next_revision,
             data["revision_step"].AsInt, 
             (from c in data["translation"].Value select (c != '0')).ToArray(),
             (from c in data["tone"].Value        select (c != '0')).ToArray(),
             (from c in data["pinyin"].Value      select (c != '0')).ToArray(),
             (from c in data["listening"].Value   select (c != '0')).ToArray(),
             (data["particle"].AsInt != 0),
             (data["force_memorised"].AsInt != 0));
    }

    public WordRank actualRank { get; private set; }
    /// <summary>
    /// forceMemorised overrides the rank for display and queries, but ToJSON saves actualRank.
    /// </summary>
    public WordRank displayRank { get { return forceMemorised ? WordRank.Memorised : actualRank; } }

    public DateTime nextRevision { get; private set; }
    private int revisionStep;

    /// <summary>
    /// Days until the next revision for step indexes 0 to 4; a new array is built on each access.
    /// </summary>
    private static int[] revisionRepeatRates {
        get { return new int[]{ 1, 3, 5, 7, 9 }; }
    }
    private static int historyLength = 10;

    private bool[] translation;
    private bool[] tone;
    private bool[] pinyin;
    private bool[] listening;

    private bool forceMemorised;

    private bool wordIsParticle;


    
    private void Init(int rank, DateTime nextRevision, int revisionStep, bool[] translation, bool[] tone, bool[] pinyin, bool[] listening, bool wordIsParticle, bool forceMemorised) {
        this.actualRank = (WordRank)rank;
        this.nextRevision = nextRevision;
        this.revisionStep = revisionStep;

        this.translation = ForceArrayLength(translation);
        this.tone        = ForceArrayLength(tone);
        this.pinyin      = ForceArrayLength(pinyin);
        this.listening   = ForceArrayLength(listening);

        this.wordIsParticle = wordIsParticle;
        this.forceMemorised = forceMemorised;
    }

    /// <summary>
    /// Shorter input is padded with false and longer input loses its tail, e.g. a 12-entry array
    /// keeps its first 10.
    /// </summary>
    private bool[] ForceArrayLength(bool[] inArray) {
        bool[] outArray = new bool[historyLength];
        for (var i=0; i < historyLength; ++i) {
            if (i < inArray.Length) {
                outArray[i] = inArray[i];
            } else {
                outArray[i] = false;
            }
        }
        return outArray;
    }

    public float ScoreForTranslation() {
        return ScoreForCategory(this.translation);
    }
    public float ScoreForTone() {
        return ScoreForCategory(this.tone);
    }
    public float ScoreForPinyin() {
        return ScoreForCategory(this.pinyin);
    }
    public float ScoreForListening() {
        return ScoreForCategory(this.listening);
    }

    /// <summary>
    /// Fraction of all ten slots that are correct, e.g. three true entries give 0.3; unfilled slots
    /// count as wrong.
    /// </summary>
    private float ScoreForCategory(bool[] category) {
        return (float)NumCorrect(category) / historyLength;
    }

    private int NumCorrect(bool[] category) {
        int n = 0;
        for (int i=0; i < category.Length; ++i) {
            if (category[i]) {
                n++;
            }
        }
        return n;
    }
    
    public void QuestionAnswered(Category category, bool correct) {
        switch (category) {
        case Category.Translation:
            this.InsertValue(this.translation, correct);
            break;
        case Category.Tone:
            this.InsertValue(this.tone, correct);
            break;
        case Category.Pinyin:
            this.InsertValue(this.pinyin, correct);
            break;
        case Category.Listening:
            this.InsertValue(this.listening, correct);
            break;
        }
    }

    /// <summary>
    /// Shifts every entry one place toward the end, dropping the last, then puts the newest result
    /// at index 0; looping from the end moves each value before it is overwritten.
    /// </summary>
    private void InsertValue(bool[] array, bool value) {
        for(int i = array.Length - 2; i >= 0; --i) {
            array[i+1] = array[i];
        }
        array[0] = value;
    }

    /// <summary>
    /// Only Learned restarts the schedule, at step 0 with revision due tomorrow; other ranks leave
    /// step and date unchanged.
    /// </summary>
    public void SetRank(WordRank rank) {
        actualRank = rank;
        if (actualRank == WordRank.Learned) {
            revisionStep = 0;
            nextRevision = DateTime.Now.Date.AddDays(revisionRepeatRates[0]);
        }
    }

    /// <summary>
    /// E.g. step 2 with delta 1 becomes step 3, due in 7 days; step 0 with delta -2 clamps to 0,
    /// due tomorrow. When step plus delta reaches 5, the rank becomes Memorised and step and date
    /// stay unchanged.
    /// </summary>
    public void AdjustRepeatTimer(int delta) {
        // if already at the top of the repeat stack and they answer correctly,
        // the word becomes "memorised"
        if (revisionStep + delta >= revisionRepeatRates.Length) {
            actualRank = WordRank.Memorised;
        } else {
            revisionStep = UnityEngine.Mathf.Clamp(revisionStep + delta, 0, revisionRepeatRates.Length - 1);
            nextRevision = DateTime.Now.Date.AddDays(revisionRepeatRates[revisionStep]);
        }
    }

    public JSONValue ToJSON(int userId, int wordId)
    {
        // Aggregate needs a non-empty sequence, which Init's fixed length of ten guarantees.
        string translationString = translation.Select(b => b ? "1" : "0").Aggregate((a, b) => a + b);
        string toneString = tone.Select((b) => b ? "1" : "0").Aggregate((a, b) => a + b);
        string pinyinString = pinyin.Select((b) => b ? "1" : "0").Aggregate((a, b) => a + b);
        string listeningString = listening.Select((b) => b ? "1" : "0").Aggregate((a, b) => a + b);

        // next_revision is written without the 'T', milliseconds or 'Z' expected when parsing.
        return new JSONObjectCollection(new Dictionary<JSONStringValue, JSONValue> {
            { new JSONStringValue("status"), new JSONNumberValue((int)actualRank) },
            { new JSONStringValue("next_revision"), new JSONStringValue(this.nextRevision.ToString("yyyy-MM-dd HH:mm:ss")) },
            { new JSONStringValue("revision_step"), new JSONNumberValue(this.revisionStep) },
            { new JSONStringValue("translation"), new JSONStringValue(translationString) },
            { new JSONStringValue("tone"), new JSONStringValue(toneString) },
            { new JSONStringValue("pinyin"), new JSONStringValue(pinyinString) },
            { new JSONStringValue("listening"), new JSONStringValue(listeningString) },
            { new JSONStringValue("u_id"), new JSONNumberValue(userId) },
            { new JSONStringValue("m_id"), new JSONNumberValue(wordId) }
        });
    }
}
