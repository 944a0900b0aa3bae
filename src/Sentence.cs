/*
 * Builds a sentence and its chunks from a JSON node, then joins chunk texts into display strings
 * each time one is read. The Chinese and pinyin strings follow chineseIndex, the English string
 * follows englishIndex, and a chunk whose index is -1 is left out of that string. The group is
 * looked up through DataManager by id.
 */
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

public class Sentence {

    private List<Chunk> _chunks;

    public Sentence(JSONNode data)
    {
        id = data["s_id"].AsInt;
        level = data["level"].AsInt;
        groupId = data["g_id"].AsInt;
        _chunks = new List<Chunk>();
        
        // Chunks stay in JSON array order, but the index fields, not this order, decide how each
        // string reads.
        foreach (JSONNode n in data["chunks"].Childs)
        {
            Chunk c = new Chunk(n);
            _chunks.Add(c);
        }
    }

    public int id { get; private set; }
    public int level { get; private set; }
    public int groupId { get; private set; }
    public Group group
    {
        get
        {
            return DataManager.GetGroup(groupId);
        }
    }
    public IEnumerable<Chunk> chunks
    {
        get
        {
            return _chunks.AsReadOnly();
        }
    }
    public string chinese
    {
        get
        {
            // Aggregate without a seed needs at least one element, so an empty chunk list returns
            // a marker.
            if(_chunks.Count == 0)
            {
                return "[Empty]";
            }
            // For example, chunks with chineseIndex 2, 0 and -1 and texts B, A and C give "A B".
            return _chunks
                .Where(c=>c.chineseIndex != -1)
                .OrderBy(c=>c.chineseIndex)
                .Select(c=>c.chinese)
                .Aggregate((a, b) => a + " " + b);
        }
    }
    public string pinyin
    {
        get
        {
            if (_chunks.Count == 0)
            {
                return "[Empty]";
            }
            return _chunks
                .Where(c => c.chineseIndex != -1)
                .OrderBy(c => c.chineseIndex)
                .Select(c => c.pinyin)
                .Aggregate((a, b) => a + " " + b);
        }
    }
    public string english
    {
        get
        {
            if (_chunks.Count == 0)
            {
                return "[Empty]";
            }
            return _chunks
                .Where(c => c.englishIndex != -1)
                .OrderBy(c => c.englishIndex)
                .Select(c => c.english)
                .Aggregate((a, b) => a + " " + b);
        }
    }
    /// <summary>
    /// Uses the same rule as Chunk.testable: the word must resolve with a level above -1, and chunk
    /// order is kept.
    /// </summary>
    public List<Chunk> GetTestableChunks()
    {
        List<Chunk> chunks = new List<Chunk>();
        foreach(Chunk chunk in this.chunks)
        {
            if(chunk.word != null && chunk.word.level > -1)
            {
                chunks.Add(chunk);
            }
        }

        return chunks;
    }
}
