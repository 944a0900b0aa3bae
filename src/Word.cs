/*
 * Turns one word record from JSON into a read-only Word and orders words by their order field.
 * Every string field, data1 to data10 included, passes through Util.AddQuotes, and particle is
 * true for any non-zero value.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class Word {
	public Word(JSONNode data) {
        id = data["id"].AsInt;
        chinese = Util.AddQuotes(data["chinese"].Value);
        english = Util.AddQuotes(data["english"].Value);
        pinyin = Util.AddQuotes(data["pinyin"].Value);
        level = data["level"].AsInt;
        order = data["order"].AsInt;
        particle = (data["particle"].AsInt != 0);

        data1 =  Util.AddQuotes(data["data1"].Value);
        data2 =  Util.AddQuotes(data["data2"].Value);
        data3 =  Util.AddQuotes(data["data3"].Value);
        data4 =  Util.AddQuotes(data["data4"].Value);
        data5 =  Util.AddQuotes(data["data5"].Value);
        data6 =  Util.AddQuotes(data["data6"].Value);
        data7 =  Util.AddQuotes(data["data7"].Value);
        data8 =  Util.AddQuotes(data["data8"].Value);
        data9 =  Util.AddQuotes(data["data9"].Value);
        data10 =  Util.AddQuotes(data["data10"].Value);
    }

    // member variables
    public int id { get; private set; }
    public string chinese { get; private set; }
    public string english { get; private set; }
    public string pinyin  { get; private set; }
    public bool particle  { get; private set; }
    public int level { get; private set; }
    public int order { get; private set; }
    public string data1 { get; private set; }
    public string data2 { get; private set; }
    public string data3 { get; private set; }
    public string data4 { get; private set; }
    public string data5 { get; private set; }
    public string data6 { get; private set; }
    public string data7 { get; private set; }
    public string data8 { get; private set; }
    public string data9 { get; private set; }
    public string data10 { get; private set; }

    /// <summary>
    /// Length of chinese in UTF-16 code units, measured on the value stored after Util.AddQuotes.
    /// </summary>
    public int numChars {
        get { return this.chinese.Length; }
    }
    
    /// <summary>
    /// Returns the first non-empty ';'-separated part of english, e.g. "to go;to walk" gives "to
    /// go"; empty parts such as a leading ';' are skipped.
    /// </summary>
    public string firstEnglish {
        get { return this.english.Split(new[]{';'}, StringSplitOptions.RemoveEmptyEntries)[0]; }
    }
}

/// <summary>
/// Sorts ascending by order; equal orders compare as 0, so their relative position depends on the
/// sort algorithm used.
/// </summary>
public class WordOrderComparer : IComparer<Word> {
    public int Compare(Word x, Word y) {
        if (x.order == y.order) {
           return 0;
        } else {
            return (x.order < y.order) ? -1 : 1;
        }
    }
}
