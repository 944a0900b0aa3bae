/*
 * Records lesson and session statistics. Lesson counts learnt words, shuffles and quizzes, and
 * each counter method also reports the event to DataManager under the lesson id. Session holds its
 * lessons and the current lesson, and NewLesson ends the previous lesson before switching. A
 * duration is measured up to the present until its end time is set.
 */
using System;

/// <summary>
/// Class for the recording of stats for a lesson
/// </summary>
public class Lesson
{
    public int lessID;
    public int lessonLevel;
    public int wordCount;
    public int revisionWordCount;
    public int wordsLearnt;
    public int numShuffles;
    public int numQuizzes;

    /// <summary>
    /// A new lesson being constructed
    /// </summary>
    public Lesson(int lessID, int level, int wordCount, int revisionWordCount)
    {
        this.lessID = lessID;
        this.lessonLevel = level;
        this.wordCount = wordCount;
        this.revisionWordCount = revisionWordCount;
        // A live lesson starts now with no end time, so lessonLength keeps growing until
        // EndLesson.
        startTime = DateTime.Now;
        endTime = null;
        wordsLearnt = 0;
        numShuffles = 0;
        numQuizzes = 0;
        firstLesson = false;
    }

    /// <summary>
    /// A lesson being built from historic data
    /// </summary>
    public Lesson(int lessID, DateTime start, DateTime? end, int level, int wordCount, int revisionWordCount, int wordsLearnt, int numShuffles, int numQuizzes)
    {
        this.lessID = lessID;
        this.startTime = start;
        this.endTime = end;
        this.lessonLevel = level;
        this.wordCount = wordCount;
        this.revisionWordCount = revisionWordCount;
        this.wordsLearnt = wordsLearnt;
        this.numShuffles = numShuffles;
        this.numQuizzes = numQuizzes;
        // A lesson rebuilt from history starts with firstLesson false, and only FirstLesson sets
        // it to true.
        firstLesson = false;
    }

    public DateTime startTime { get; private set; }
    public DateTime? endTime { get; private set; }
    /// <summary>
    /// With no end time, length runs to now; a lesson started 25 minutes ago and still open reports
    /// 25 minutes.
    /// </summary>
    public TimeSpan lessonLength { get { return (endTime ?? DateTime.Now) - startTime; } }

    public bool firstLesson { get; private set; }
    public void FirstLesson()
    {
        firstLesson = true;
    }

    /// <summary>
    /// Each counter method increments locally and then notifies DataManager; the empty callback
    /// ignores completion.
    /// </summary>
    public void WordLearnt()
    {
        wordsLearnt++;
        DataManager.WordLearnt(lessID, () => { });
    }
    public void Shuffle()
    {
        numShuffles++;
        DataManager.Shuffle(lessID, () => { });
    }
    public void Quiz()
    {
        numQuizzes++;
        DataManager.Quiz(lessID, () => { });
    }

    public void EndLesson()
    {
        // Setting the end time fixes lessonLength before the end is reported.
        endTime = DateTime.Now;
        DataManager.EndLesson(lessID, () => { });
    }

    public void UpdateEnd()
    {
        // Reports the end without changing endTime locally.
        DataManager.UpdateLessonEnd(lessID, () => { });
    }
}

/// <summary>
/// Plain counters for a sentence's test results; the parameterless constructor starts all four at
/// zero.
/// </summary>
public class SentenceStats
{
    public int timesTested;
    public int timesCorrect;
    public int timesIncorrect;
    public int timesPartial;

    public SentenceStats() : this(0, 0, 0, 0)
    {

    }

    public SentenceStats(int timesTested, int timesCorrect, int timesIncorrect, int timesPartial)
    {
        this.timesTested = timesTested;
        this.timesCorrect = timesCorrect;
        this.timesIncorrect = timesIncorrect;
        this.timesPartial = timesPartial;
    }
}

/// <summary>
/// Class for the recording of stats for a session
/// </summary>
public class Session
{
    public DateTime startTime;
    public DateTime? endTime;
    /// <summary>
    /// Only the live-session constructor sets this, so a session rebuilt from history leaves it
    /// false.
    /// </summary>
    private bool firstSession;
    

    /// <summary>
    /// Constructs a new session
    /// </summary>
    public Session(int sessID, bool firstSession)
    {
        this.sessID = sessID;
        startTime = DateTime.Now;
        currentLesson = null;
        this.firstSession = firstSession;
    }

    public Session(int sessID, DateTime start, DateTime? end)
    {
        this.sessID = sessID;
        this.startTime = start;
        this.endTime = end;
        this.currentLesson = null;
    }
    
    public Lesson currentLesson { get; private set; }

    public int sessID { get; private set; }
    

    public TimeSpan sessionDuration { get { return (endTime ?? DateTime.Now) - startTime; } }
    public System.Collections.Generic.List<Lesson> lessons = new System.Collections.Generic.List<Lesson>();

    public void NewLesson(Lesson lesson)
    {
        if(currentLesson != null)
        {
            currentLesson.EndLesson();
        }

        // The count is checked before adding, so in a first session only the first lesson added
        // here is flagged.
        if(firstSession && lessons.Count == 0)
        {
            lesson.FirstLesson();
        }

        currentLesson = lesson;
        lessons.Add(lesson);
    }

    public void AddLesson(Lesson lesson)
    {
        // Appends a lesson without ending or replacing currentLesson.
        this.lessons.Add(lesson);
    }

    public void UpdateEnd()
    {
        DataManager.UpdateSessionEnd(sessID, () => { });
    }
}
