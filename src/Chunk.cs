/*
 * Holds one sentence chunk read from JSON: its id, its positions in the Chinese and English
 * orderings, its texts passed through Util.AddQuotes, and the ids of a word and a sentence that
 * DataManager looks up on every access. When the word resolves, its Chinese text replaces the
 * chunk's own.
 */
using SimpleJSON;

public class Chunk
{
    private string _chinese = string.Empty;

    public Chunk(JSONNode data)
    {
        id = data["sw_id"].AsInt;
        chineseIndex = data["chinese_index"].AsInt;
        englishIndex = data["english_index"].AsInt;

        english = Util.AddQuotes(data["english"].Value);
        pinyin = Util.AddQuotes(data["pinyin"].Value);
        chinese = Util.AddQuotes(data["chinese"].Value);

        wordId = data["m_id"].AsInt;
        sentenceId = data["s_id"].AsInt;
    }

    public int id { get; private set; } 
    public int chineseIndex { get; private set; }
    public int englishIndex { get; private set; }
    public string pinyin { get; private set; }
    public string english { get; private set; }

    public string chinese {
        get
        {
            if(word != null)
            {
                return word.chinese;
            }
            return _chinese;
        }
        set
        {
            // Writes are dropped while a word resolves, because the getter would return the word's
            // text anyway.
            if(word != null)
            {
                // No-op
				return;
            }
            _chinese = value;
        }
    }

    public int wordId { get; private set; }

    public Word word
    {
        get
        {
            return DataManager.GetWord(wordId);
        }
    }

    public int sentenceId { get; private set; }

    public Sentence sentence
    {
        get
        {
            return DataManager.GetSentence(sentenceId);
        }
    }

    public bool testable
    {
        get
        {
            // A chunk is testable only if its word resolves with a level above -1.
            return word != null && word.level > -1;
        }
    }
}
