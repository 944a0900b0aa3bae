/*
 * Stores a sentence id, a level and word ids, copying the ids at construction and exposing them
 * only as read-only.
 */
using System.Collections.Generic;

public class SentenceData
{
    private List<int> _words;

    public SentenceData(int id, int level, IEnumerable<int> words)
    {
        this.id = id;
        this.level = level;
        _words = new List<int>(words);
    }

    public int id { get; private set; }
    public int level { get; private set; }
    public IEnumerable<int> words { get {
            return _words.AsReadOnly();
        } }
}
