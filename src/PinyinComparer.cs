/*
 * Compares and rewrites pinyin by its tone marks. Three tables describe each lower-case vowel:
 * vowelTypes gives its base vowel column, accentTypes its mark row, and vowelsByAccentType
 * rebuilds a character from row and column. ComparePinyin walks two strings side by side,
 * requiring consonants to match exactly and each run of vowels to match in base vowels and in its
 * single mark. AlternateTones uses SplitString to cut a string into alternating separators and
 * vowel runs. It gives up to a requested number of runs a different random mark and then joins the
 * pieces back together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class that handles any comparisons of characters with accent marks.
/// </summary>
public static class PinyinComparer
{
    #region Expose Variables

    /// <summary>
    /// Columns are 0 a, 1 e, 2 i, 3 o, 4 u, 5 ü; membership in this table is what counts as a vowel
    /// everywhere in the class.
    /// </summary>
    private static Dictionary<char, int> vowelTypes = new Dictionary<char, int>
        {{'a', 0}, {'e', 1}, {'i', 2}, {'o', 3}, {'u', 4}, {'ü', 5},
         {'ā', 0}, {'ē', 1}, {'ī', 2}, {'ō', 3}, {'ū', 4}, {'ǖ', 5},
         {'á', 0}, {'é', 1}, {'í', 2}, {'ó', 3}, {'ú', 4}, {'ǘ', 5},
         {'ǎ', 0}, {'ě', 1}, {'ǐ', 2}, {'ǒ', 3}, {'ǔ', 4}, {'ǚ', 5},
         {'à', 0}, {'è', 1}, {'ì', 2}, {'ò', 3}, {'ù', 4}, {'ǜ', 5}};
    /// <summary>
    /// Row 0 is unmarked and rows 1 to 4 are the four tone marks.
    /// </summary>
    private static Dictionary<char, int> accentTypes = new Dictionary<char, int>
        {{'a', 0}, {'e', 0}, {'i', 0}, {'o', 0}, {'u', 0}, {'ü', 0},
         {'ā', 1}, {'ē', 1}, {'ī', 1}, {'ō', 1}, {'ū', 1}, {'ǖ', 1},
         {'á', 2}, {'é', 2}, {'í', 2}, {'ó', 2}, {'ú', 2}, {'ǘ', 2},
         {'ǎ', 3}, {'ě', 3}, {'ǐ', 3}, {'ǒ', 3}, {'ǔ', 3}, {'ǚ', 3},
         {'à', 4}, {'è', 4}, {'ì', 4}, {'ò', 4}, {'ù', 4}, {'ǜ', 4}};

    /// <summary>
    /// Indexed [mark row, base column], so vowelsByAccentType[accentTypes[c], vowelTypes[c]] gives
    /// back c itself.
    /// </summary>
    private static char[,] vowelsByAccentType = new char [,]
        {{'a', 'e', 'i', 'o', 'u', 'ü'},
         {'ā', 'ē', 'ī', 'ō', 'ū', 'ǖ'},
         {'á', 'é', 'í', 'ó', 'ú', 'ǘ'},
         {'ǎ', 'ě', 'ǐ', 'ǒ', 'ǔ', 'ǚ'},
         {'à', 'è', 'ì', 'ò', 'ù', 'ǜ'}};
    #endregion

    #region Initialize Variables

    /// <summary>
    /// Converts a vowel to a certain tone.
    /// Tone is: 1-4 for accents, 0 or 5 for "no accent". Any tone above 5 is reported as an error.
    /// </summary>
    /// <param name="c">Character to shift.</param>
    /// <param name="t">Tone</param>
    /// <param name="err">Error signal</param>
    public static char AddTone(char c, int t, out bool err)
    {
        err = false;
        if (t > 5)
        {
            Debug.LogError("Invalid tone: " + t);
            err = true;
            return c;
        }

        if (t == 5) { t = 0; } //5 corresponds to mapping of 0

        if (!vowelTypes.ContainsKey(c))
        {
            err = true;
            return c;
        }

        // AddTone('o', 3) gives ǒ, and AddTone('á', 0) strips the mark and gives a; a negative t
        // is not caught above and throws here.
        return vowelsByAccentType[t, vowelTypes[c]];
    }

    #endregion

    #region Compare

    public static bool ComparePinyin(string stringA, string stringB, bool ignoreTone = false, Action<string> error = null)
    {
        // Case and spaces are ignored, so "Ni Hao" and "nihao" compare as the same letters;
        // lengths are checked only after spaces are removed.
        var lowerA = stringA.ToLowerInvariant().Replace(" ", string.Empty);
        var lowerB = stringB.ToLowerInvariant().Replace(" ", string.Empty);
        if (lowerA.Length != lowerB.Length)
        {
            if (error != null) { error("Non-matching lengths"); }
            return false;
        }

        int i = 0;
        int n = lowerA.Length;
        while (i < n)
        {
            char currentA = lowerA[i];
            char currentB = lowerB[i];
            var isVowelA = vowelTypes.ContainsKey(currentA);
            var isVowelB = vowelTypes.ContainsKey(currentB);

            if (isVowelA != isVowelB)
            {
                if (error != null) { error("Non-matching character type"); }
                return false;
            }
            else if (!isVowelA)
            {
                if (currentA != currentB)
                {
                    if (error != null) { error("Non-matching character"); }
                    return false;
                }
                i++;
            }
            else
            {
                List<char> vowelsA = new List<char>();
                List<char> vowelsB = new List<char>();

                var j = i;
                for (; j < n && vowelTypes.ContainsKey(lowerA[j]); j++)
                {
                    vowelsA.Add(lowerA[j]);
                }

                // Both runs start at i, so different end positions mean different run lengths;
                // once they match, both lists have equal counts, which the next loop relies on.
                var k = i;
                for (; k < n && vowelTypes.ContainsKey(lowerB[k]); k++)
                {
                    vowelsB.Add(lowerB[k]);
                }

                if (j != k)
                {
                    if (error != null) { error("Vowel blocks of differing length"); }
                    return false;
                }

                for (int l = 0; l < vowelsA.Count; l++)
                {
                    if (vowelTypes[vowelsA[l]] != vowelTypes[vowelsB[l]])
                    {
                        if (error != null) { error("Non-matching vowels"); }
                        return false;
                    }
                }

                // Aggregate with no seed starts from the first vowel's mark, which works because a
                // run holds at least one vowel. Example: hǎo against hao gives ǎo with marks 3,0 →
                // 3 and ao → 0, so they differ unless ignoreTone is set.
                int accentA = vowelsA.Select(c => accentTypes[c]).Aggregate(AggregateAccent);
                int accentB = vowelsB.Select(c => accentTypes[c]).Aggregate(AggregateAccent);

                bool tonesMatch = ignoreTone ? true : accentA == accentB;

                // A run with two or more marks yields -1 and fails even when ignoreTone is true.
                if (accentA == -1 || accentB == -1 || !tonesMatch)
                {
                    if (error != null) { error("Non-matching accents"); }
                    return false;
                }

                i = j;
            }
        }

        return true;
    }

    //aggregate function that errs if more than one vowel is accented
    private static int AggregateAccent(int accentSoFar, int nextAccent)
    {
        // Once any pair clashes, -1 stays; otherwise the result is the only nonzero mark, e.g.
        // (0,3) → 3 and (3,0) → 3, while (2,4) and even (3,3) → -1.
        if (accentSoFar == -1 || nextAccent == -1) { return -1; }
        if (accentSoFar == 0 && nextAccent == 0) { return 0; }
        if (accentSoFar == 0 && nextAccent > 0) { return nextAccent; }
        if (nextAccent == 0 && accentSoFar > 0) { return accentSoFar; }
        return -1;
    }

    #endregion

    #region Logic

    //shift all tone marks in the range (entire input)
    public static string AlternateTones(string pinyin, int targetChanges)
    {
        bool firstGroupVowel;
        List<string> seps;
        List<List<int>> vowelGroups;
        List<int> vowelAccents;

        // pinyin must not be empty, since SplitString reads its first character; upper-case vowels
        // are not in the tables and pass through as separators.
        SplitString(pinyin, out firstGroupVowel, out seps, out vowelGroups, out vowelAccents);

        //if a test will have n changes, we need to shift at most n of these tone groups to a new value (accent)
        var accentsToShift = new List<int>(vowelAccents); //initial template
        // At most targetChanges runs change; the first scope entries of the index list after
        // Util.Shuffle choose which ones.
        var scope = Mathf.Min(targetChanges, vowelAccents.Count);
        var idToShuffle = Enumerable.Range(0, vowelAccents.Count).ToList();
        Util.Shuffle(idToShuffle);

        for (int i = 0; i < scope; i++)
        {
            var currIndex = idToShuffle[i];
            // Draws repeat until the tone differs from the original; Random.Range with ints
            // returns 0 to 4, so a run may lose its mark or get a different one.
            while (accentsToShift[currIndex] == vowelAccents[currIndex])
            {
                accentsToShift[currIndex] = UnityEngine.Random.Range(0, 5);
            }
        }	

        var resultGroups = new List<string>();

        for (int i = 0; i < vowelGroups.Count; i++)
        {
            var currGroup = vowelGroups[i];
            int accentIndex = 0;
            // The mark goes on the only vowel, or else the first a, first e or first o, or else
            // the last vowel. The other vowels in the run are written unmarked.
            if (currGroup.Count == 1) { accentIndex = 0; }
            else if (currGroup.Contains(0)) { accentIndex = currGroup.IndexOf(0); }
            else if (currGroup.Contains(1)) { accentIndex = currGroup.IndexOf(1); }			
            else if (currGroup.Contains(3)) { accentIndex = currGroup.IndexOf(3); }			
            else { accentIndex = currGroup.Count - 1; }

            var sb = new StringBuilder();
            for (int j = 0; j < vowelGroups[i].Count; j++)
            {
                // Only the chosen position gets the new mark, and other vowels in the run are
                // written plain; index i fits both lists because SplitString adds to vowelGroups
                // and vowelAccents together.
                int newTone = j == accentIndex ? accentsToShift[i] : 0;
                int pos = vowelGroups[i][j];
                sb.Append(vowelsByAccentType[newTone, pos]);
            }

            resultGroups.Add(sb.ToString());
        }

        var final = new StringBuilder();
        // Runs and separators alternate, and the kind that starts the string has as many items as
        // the other or one more. So walking the first list and appending second[i] when present
        // restores the order. Example: hǎo ma gives separators h and " m" and runs ǎo and a,
        // joined as h, ǎo, " m", a.
        var first = firstGroupVowel ? resultGroups : seps;
        var second = firstGroupVowel ? seps : resultGroups;
        for (int i = 0; i < first.Count; i++)
        {
            final.Append(first[i]);
            if (i < second.Count)
            {
                final.Append(second[i]);
            }
        }

        // Trailing spaces in the last separator are removed.
        return final.ToString().TrimEnd(' ');
    }

    //Needed to parse syllables correctly, with multiple vowels.
    private static void SplitString(string input, out bool firstGroupVowel, out List<string> separators, out List<List<int>> vowelGroups, out List<int> vowelAccents)
    {
        int index = 0;
        firstGroupVowel = IsVowel(input[index]);
        separators = new List<string>();
        vowelGroups = new List<List<int>>();
        vowelAccents = new List<int>();

        while (index < input.Length)
        {
            if (IsVowel(input[index]))
            {
                var group = new List<int>();
                // acc keeps the last nonzero mark in the run, or 0 if there is none.
                int acc = 0;
                for (; index < input.Length && IsVowel(input[index]); index++)
                {
                    char c = input[index];
                    group.Add(vowelTypes[c]);
                    if (accentTypes[c] != 0) { acc = accentTypes[c]; }
                }
                vowelGroups.Add(group);
                vowelAccents.Add(acc);
            }
            else
            {
                int j = 0;
                // Consonants, spaces and any other characters up to the next vowel or the end
                // become one separator.
                for (; index + j < input.Length && !IsVowel(input[index + j]); j++) {}
                separators.Add(input.Substring(index, j));
                index += j;
            }
        }
    }

    #endregion

    private static bool IsVowel(char c) { return vowelTypes.ContainsKey(c); }
}
