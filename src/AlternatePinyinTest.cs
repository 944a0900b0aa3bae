using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class AlternatePinyinTest : MonoBehaviour {

    /// <summary>
    /// The keys of this table also define what IsVowel accepts; any other character, including a
    /// capital or a digit, counts as part of a consonant group.
    /// </summary>
    private static Dictionary<char, int> vowelTypes = new Dictionary<char, int>()
            {
                //dictionary of plain vowels: 0 = a, 1 = e, 2 = i, 3 = o, 4 = u, 5 = ü
                { 'a', 0 }, { 'e', 1 }, { 'i', 2 }, { 'o', 3 }, { 'u', 4 }, { 'ü', 5 },
                //accented vowels
                { 'ā', 0 }, { 'ē', 1 }, { 'ī', 2 }, { 'ō', 3 }, { 'ū', 4 }, { 'ǖ', 5 },
                { 'á', 0 }, { 'é', 1 }, { 'í', 2 }, { 'ó', 3 }, { 'ú', 4 }, { 'ǘ', 5 },
                { 'ǎ', 0 }, { 'ě', 1 }, { 'ǐ', 2 }, { 'ǒ', 3 }, { 'ǔ', 4 }, { 'ǚ', 5 },
                { 'à', 0 }, { 'è', 1 }, { 'ì', 2 }, { 'ò', 3 }, { 'ù', 4 }, { 'ǜ', 5 }
            };
    private static Dictionary<char, int> accentTypes = new Dictionary<char, int>()
            {
                //dictionary of accent types on vowels: 0 = none, 1 = macron, 2 = acute (á), 3 = caron (ǎ), 4 = grave (à)
                { 'a', 0 }, { 'e', 0 }, { 'i', 0 }, { 'o', 0 }, { 'u', 0 }, { 'ü', 0 },
                { 'ā', 1 }, { 'ē', 1 }, { 'ī', 1 }, { 'ō', 1 }, { 'ū', 1 }, { 'ǖ', 1 },
                { 'á', 2 }, { 'é', 2 }, { 'í', 2 }, { 'ó', 2 }, { 'ú', 2 }, { 'ǘ', 2 },
                { 'ǎ', 3 }, { 'ě', 3 }, { 'ǐ', 3 }, { 'ǒ', 3 }, { 'ǔ', 3 }, { 'ǚ', 3 },
                { 'à', 4 }, { 'è', 4 }, { 'ì', 4 }, { 'ò', 4 }, { 'ù', 4 }, { 'ǜ', 4 },
            };
    /// <summary>
    /// Indexed [accent, vowel] with the values from accentTypes and vowelTypes, so rows follow the
    /// accent order 0 to 4 and columns the vowel order 0 to 5.
    /// </summary>
    private static char[,] vowelsByAccentType = new char[5, 6]
        {
                            //   A    E    I    O    U    Ü
            /* PLAIN */    { 'a', 'e', 'i', 'o', 'u', 'ü' },
            /* MACRON */   { 'ā', 'ē', 'ī', 'ō', 'ū', 'ǖ' },
            /* ACUTE */    { 'á', 'é', 'í', 'ó', 'ú', 'ǘ' },
            /* CARON */    { 'ǎ', 'ě', 'ǐ', 'ǒ', 'ǔ', 'ǚ' },
            /* GRAVE */    { 'à', 'è', 'ì', 'ò', 'ù', 'ǜ' }
        };

    [SerializeField]
    InputField input;
    [SerializeField]
    Text spacedText;
    [SerializeField]
    Text strippedText;
    [SerializeField]
    Text alternateText;

    /// <summary>
    /// Given an input romanization, automatically generates two wrong alternates
    /// </summary>
    /// <param name="pinyin"></param>
    public void AlternatePinyin(string pinyin)
    {
        if (!string.IsNullOrEmpty(pinyin))
        {
            bool firstGroupVowel;
            List<string> separators;
            List<List<int>> vowelGroups;
            List<int> vowelAccents;

            //break the input romanization into its constituent components
            // firstGroupVowel = determine whether or not the first letter is a vowel
            // separators = list of consonant groups
            // vowelGroups = list containing lists of vowel groups: e.g. ao would appear as list[list[0, 3]]
            // vowelAccents = list containing one accent type for each block of vowels: e.g. éo would have a single entry, the accent of the 'é'
            SplitString(pinyin, out firstGroupVowel, out separators, out vowelGroups, out vowelAccents);

            //With all information in order, re-assemble string from components (with spaces between consonants)
            PrintSpaced(firstGroupVowel, separators, vowelGroups, vowelAccents);

            //Print the input string without the accents
            PrintStripped(firstGroupVowel, separators, vowelGroups, vowelAccents);

            //Print the alternate string, with correct segmentation but a few incorrect accents
            List<int> falseVowelAccents = new List<int>(vowelAccents);// copy into a new list, so we don't overrwrite the original
            // Input with a single vowel group gets only one altered accent, and input with no
            // vowels gets none.
            int accentsToChange = Mathf.Min(2, vowelAccents.Count); //number of times to change vowels (at most twice)

            //determine list of group indices
            List<int> indices = Enumerable.Range(0, vowelAccents.Count).ToList();
            //randomly shuffle the list of indices
            Util.Shuffle(indices);

            // The indices are shuffled and distinct, so no vowel group is changed twice.
            for (int i = 0; i < accentsToChange; i++)
            {
                //we pick two different syllable groups at random
                int index = indices[i];

                //and we randomly reset the accent type for that syllable until it differs from the original
                while (falseVowelAccents[index] == vowelAccents[index])
                {
                    // The range is exclusive at the top, so the new accent is 0 to 4, which can
                    // include the plain, unaccented form; the loop repeats until the value differs
                    // from the original accent.
                    falseVowelAccents[index] = UnityEngine.Random.Range(0, 5);
                }
            }

            PrintAlternate(firstGroupVowel, separators, vowelGroups, falseVowelAccents);

        }
        else
        {
            spacedText.text = string.Empty;
            strippedText.text = string.Empty;
            alternateText.text = string.Empty;
        }
    }

    /// <summary>
    /// Groups alternate vowel and consonant, and firstGroupVowel records which kind comes first;
    /// "hao" gives separators ["h"], vowelGroups [[0,3]], vowelAccents [0]. The input must not be
    /// empty, since input[0] is read directly.
    /// </summary>
    private void SplitString(string input, out bool firstGroupVowel, out List<string> separators, out List<List<int>> vowelGroups, out List<int> vowelAccents)
    {
        int head = 0;

        firstGroupVowel = IsVowel(input[head]);
        separators = new List<string>();
        vowelGroups = new List<List<int>>();
        vowelAccents = new List<int>();

        while (head < input.Length)
        {
            //if we read in a vowel:
            if (IsVowel(input[head]))
            {
                List<int> vowelsInGroup = new List<int>();
                int accent = 0;
                //read until we reach the end of the string, or until we get a consonant
                while (head < input.Length && IsVowel(input[head]))
                {
                    //add the current vowel's type to the vowel list
                    char thisLetter = input[head];
                    vowelsInGroup.Add(vowelTypes[thisLetter]);
                    //only update type for accented syllables
                    if (accentTypes[thisLetter] != 0)
                    {
                        // If a group has several accented vowels, the last one wins, and when the
                        // group is rebuilt the accent is always placed on its first vowel.
                        accent = accentTypes[thisLetter];
                    }
                    head++;
                }

                vowelGroups.Add(vowelsInGroup);
                vowelAccents.Add(accent);
            }//if we read in a consonant
            else
            {
                //read until we reach the end of the string, or until we get a vowel
                int offset = 0;
                while (head + offset < input.Length && !IsVowel(input[head + offset]))
                {
                    offset++;
                }

                separators.Add(input.Substring(head, offset));
                head += offset;
            }
        }
    }

    private bool IsVowel(char c)
    {
        return vowelTypes.ContainsKey(c);

    }

    //string input read as follows:
    //If firstGroupVowel is true, print vowels first, then consonants
    //else, print consonants first, then vowels
    private void PrintSpaced(bool firstGroupVowel, List<string> consonantGroups, List<List<int>> vowelLists, List<int> vowelAccents)
    {
        //process the vowel groups first: convert their list elements into indices for an accent type
        //and their corresponding vowel
        List<string> vowelGroups = new List<string>();
        for (int i = 0; i < vowelLists.Count; i++)
        {
            StringBuilder suffix = new StringBuilder();
            for(int j = 0; j < vowelLists[i].Count; j++)
            {
                // Only the first vowel of a group carries the accent, so "ǎo" becomes "ǎo" but
                // "aǒ" is rebuilt as "ǎo".
                int accentIndex = (j == 0 ? vowelAccents[i] : 0);
                int vowelIndex = vowelLists[i][j];
                suffix.Append(vowelsByAccentType[accentIndex, vowelIndex]);
            }
            vowelGroups.Add(suffix.ToString());
        }

        //using the vowel and consonant groups, put the string back together
        StringBuilder output = new StringBuilder();
        // Groups are interleaved by index; the leading kind can have one more entry than the
        // other, which the bounds check below allows for.
        List<string> firstGroup = (firstGroupVowel ? vowelGroups : consonantGroups);
        List<string> lastGroup = (!firstGroupVowel ? vowelGroups : consonantGroups);
        for(int i = 0; i < firstGroup.Count; i++)
        {
            output.Append(firstGroup[i]);
            output.Append(' ');
            if(i < lastGroup.Count)
            {
                output.Append(lastGroup[i]);
                output.Append(' ');
            }
        }

        spacedText.text = output.ToString().TrimEnd(' ');
    }

    //Essentially, same as PrintSpaced, but all vowels are printed without accents
    private void PrintStripped(bool firstGroupVowel, List<string> consonantGroups, List<List<int>> vowelLists, List<int> vowelAccents)
    {
        //process the vowel groups first: convert their list elements into indices for an accent type
        //and their corresponding vowel
        List<string> vowelGroups = new List<string>();
        for (int i = 0; i < vowelLists.Count; i++)
        {
            StringBuilder suffix = new StringBuilder();
            for (int j = 0; j < vowelLists[i].Count; j++)
            {
                int accentIndex = 0;
                int vowelIndex = vowelLists[i][j];
                suffix.Append(vowelsByAccentType[accentIndex, vowelIndex]);
            }
            vowelGroups.Add(suffix.ToString());
        }

        //using the vowel and consonant groups, put the string back together
        StringBuilder output = new StringBuilder();
        List<string> firstGroup = (firstGroupVowel ? vowelGroups : consonantGroups);
        List<string> lastGroup = (!firstGroupVowel ? vowelGroups : consonantGroups);
        for (int i = 0; i < firstGroup.Count; i++)
        {
            output.Append(firstGroup[i]);
            output.Append(' ');
            if (i < lastGroup.Count)
            {
                output.Append(lastGroup[i]);
                output.Append(' ');
            }
        }

        strippedText.text = output.ToString().TrimEnd(' ');
    }

    private void PrintAlternate(bool firstGroupVowel, List<string> consonantGroups, List<List<int>> vowelLists, List<int> vowelAccents)
    {
        //process the vowel groups first: convert their list elements into indices for an accent type
        //and their corresponding vowel
        List<string> vowelGroups = new List<string>();
        for (int i = 0; i < vowelLists.Count; i++)
        {
            StringBuilder suffix = new StringBuilder();
            for (int j = 0; j < vowelLists[i].Count; j++)
            {
                int accentIndex = (j == 0 ? vowelAccents[i] : 0);
                int vowelIndex = vowelLists[i][j];
                suffix.Append(vowelsByAccentType[accentIndex, vowelIndex]);
            }
            vowelGroups.Add(suffix.ToString());
        }

        //using the vowel and consonant groups, put the string back together
        StringBuilder output = new StringBuilder();
        List<string> firstGroup = (firstGroupVowel ? vowelGroups : consonantGroups);
        List<string> lastGroup = (!firstGroupVowel ? vowelGroups : consonantGroups);
        // Unlike the other two outputs, no spaces are added here, so the result reads as one word.
        for (int i = 0; i < firstGroup.Count; i++)
        {
            output.Append(firstGroup[i]);
            if (i < lastGroup.Count)
            {
                output.Append(lastGroup[i]);
            }
        }

        alternateText.text = output.ToString().TrimEnd(' ');
    }
}
